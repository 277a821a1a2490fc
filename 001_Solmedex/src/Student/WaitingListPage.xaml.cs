/*
 * Lists the student's waiting-list entries for the stored customer and branch and opens the
 * details of a tapped entry. On first appearance with internet, GetData loads the list into
 * WaitingListView and sets FooterIsVisible for an empty result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingListPage : ContentPage
    {

        /// <summary>
        /// متغیری که نمایش متن
        /// "موردی برای گفتن وجود ندارد
        /// را کنترل کند. اگر داده ای
        /// وجود داشته باشد
        /// عنوان مخفی می گردد
        /// و بالعکس
        /// </summary>
        public bool FooterIsVisible { get; private set; } = false;

        /// <summary>
        /// Cleared only once a fetch is started, so appearing again after a no-internet toast
        /// retries the load.
        /// </summary>
        private bool _firstAppearance = true;

        public WaitingListPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                var networkAccess = Connectivity.NetworkAccess;
                if (networkAccess == NetworkAccess.Internet)
                {
                    _firstAppearance = false; // fetched once, when the network is there

                    await GetData();
                }
                else
                {
                    var messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        private async Task GetData()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent apiStudent = new ApiStudent();

              var waitingLists = await apiStudent.SelectAllWaitingListAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
               
               WaitingListView.ItemsSource = waitingLists;
               // An empty list makes FooterIsVisible true; the binding context reset below pushes
               // that value to the XAML.
               FooterIsVisible = (waitingLists.Count == 0);

                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // A message containing 401 leads to the login page; any other failure shows a long
                // toast and leaves the list as it was.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }


        /// <summary>
        /// The tapped Frame's template holds a label named lblWaitingID. Its text is the entry id
        /// handed to WaitinglistInfo, which opens on the details tab because goPayment defaults to
        /// false.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Label WaitingID = (Label)(sender as Frame).FindByName("lblWaitingID");
            string wID = WaitingID.Text;

            await Navigation.PushAsync(new WaitinglistInfo(wID));
        }
    }
}
