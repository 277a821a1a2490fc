/*
 * A tabbed container that builds one tab per view of a registration, giving each tab the same
 * registration id.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Solmedex.Student
{
    public partial class RegistrationInfo : Xamarin.Forms.TabbedPage
    {
        string RegID = "0";
        /// <summary>
        /// Used alone, it only loads the XAML; the two-argument constructor chains to it before
        /// adding the tabs.
        /// </summary>
        public RegistrationInfo()
        {
            InitializeComponent();
        }
        public RegistrationInfo(string regID, string clsId) :this()
        {
            RegID = regID;
            Children.Add(new RegInfo(regID));
            Children.Add(new ClassTimePage(RegID, 0));
            Children.Add(new RegPayments(regID));
            Children.Add(new RegScores(regID));
            Children.Add(new RegAttend(regID));
            // for android it moves the bar to bottom
            this.On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
        }

       //for IOS in  order to show tab title

      
        private void TabbedPage_CurrentPageChanged(object sender, System.EventArgs e)
        {
            // CurrentPage can be null while pages change, so the title is copied only when a child
            // is selected.
            if (CurrentPage != null)
            {
                Title = CurrentPage.Title;
            }
        }
    }
}
