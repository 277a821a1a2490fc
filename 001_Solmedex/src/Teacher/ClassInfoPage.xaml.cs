/*
 * Hosts four tabs for one class: details, times, sessions and students, in that order. The order
 * matters because ClassDetailPage jumps to index 2. On Android the tab bar sits at the bottom, and
 * the page title follows the selected tab.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    public partial class ClassInfoPage : Xamarin.Forms.TabbedPage
    {
        private string ClassID = "0";

        public ClassInfoPage(string clsID, bool isOpen)
        {
            InitializeComponent();

            ClassID = clsID;

            this.Children.Add(new ClassDetailPage(clsID));
            this.Children.Add(new ClassTimePage(clsID));
            this.Children.Add(new ClassSessionPage(clsID, isOpen));
            this.Children.Add(new ClassStudentsPage(clsID));

            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
        }

        private void TabbedPage_CurrentPageChanged(object sender, System.EventArgs e)
        {
            this.Title = this.CurrentPage.Title;
        }
    }
}
