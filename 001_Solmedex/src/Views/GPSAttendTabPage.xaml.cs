/*
 * Shows the GPS check-in page and the attendance list as two tabs, with the Android toolbar at the
 * bottom, and copies the selected tab's Title to this page's Title.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    public partial class GPSAttendTabPage : Xamarin.Forms.TabbedPage
    {
        public GPSAttendTabPage()
        {
            InitializeComponent();
            // Both tabs are built here, so GPSAttendPage's branch loading and location tracking
            // start when this tabbed page is constructed.
            Children.Add(new GPSAttendPage());
            Children.Add(new GPSAttendRecsPage());

            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
        }

        void Handle_CurrentPageChanged(object sender, System.EventArgs e)
        {
            if (CurrentPage != null)
            {
                Title = CurrentPage.Title;
            }
        }
    }
}
