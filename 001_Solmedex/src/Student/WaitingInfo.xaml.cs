/*
 * A tabbed page whose title follows the selected tab: each tab change copies the current child's
 * Title onto the container.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingInfo : TabbedPage
    {

        public WaitingInfo()
        {
            InitializeComponent();
        }

        void Handle_CurrentPageChanged(object sender, System.EventArgs e)
        {
            this.Title = this.CurrentPage.Title;
        }
    }
}
