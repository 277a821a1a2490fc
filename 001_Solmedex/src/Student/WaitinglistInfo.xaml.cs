/*
 * A tabbed container for one waiting-list entry, with a details tab and a payments tab built from
 * the same id and the tabs placed at the bottom on Android.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitinglistInfo : TabbedPage
    {
        private string WaitID = "0";

        public WaitinglistInfo()
        {
            InitializeComponent();
        }

        public WaitinglistInfo(string waitID, bool goPayment = false) : this()
        {
            WaitID = waitID;

            this.Children.Add(new WaitInfoPage(waitID));
            this.Children.Add(new WaitPaymentsPage(waitID));

            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement(this.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);

            if (goPayment)
            {
                // Children[1] is the WaitPaymentsPage added above, so goPayment opens the
                // container directly on payments.
                this.CurrentPage = this.Children[1];
            }
        }

        void Handle_CurrentPageChanged(object sender, System.EventArgs e)
        {
            // Keeps the container title equal to the selected tab's title.
            this.Title = this.CurrentPage.Title;
        }

    }
}
