/*
 * Popup that asks for a text reason and returns it to the caller of Show. Show pushes the popup
 * and awaits a TaskCompletionSource. The confirm button requires non-empty text and a yes/no
 * confirmation, then pops the popup and completes the task with the text. The other button pops it
 * and completes the task with null. Payment_ID is only stored for the caller to read.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    public partial class GetDescPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private string ResultString;
        public long Payment_ID { get; private set; }

        /// <summary>
        /// Created by Show; if the popup was pushed another way it stays null, and the buttons just
        /// close the popup.
        /// </summary>
        TaskCompletionSource<string> _tcs = null;
        public GetDescPopup()
        {
            InitializeComponent();
        }
        public GetDescPopup(long ID)
        {
            InitializeComponent();
            Payment_ID = ID;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(entDesc.Text))
            {
                await DisplayAlert("خطا", "علت عدم تایید را وارد نمایید", "تایید");
                return;
            }
            bool result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
            if (result == false)
                return;

            ResultString = entDesc.Text;

            // The popup is popped before the task is completed, so the awaiting caller resumes
            // after it is gone.
            await PopupNavigation.Instance.PopAsync();
            
            _tcs?.SetResult(ResultString);
        }
        public async Task<string> Show()
        {
            _tcs = new TaskCompletionSource<string>();

            await PopupNavigation.Instance.PushAsync(this);

            return await _tcs.Task;
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs?.SetResult(null);
        }
    }
}
