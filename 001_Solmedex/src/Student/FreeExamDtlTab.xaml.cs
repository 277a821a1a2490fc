/*
 * Tab host for one registration. The constructor adds the details tab and then the scores tab,
 * both built from the same feId, and puts the Android tab bar at the bottom.
 * Handle_CurrentPageChanged copies the selected tab's Title onto the host.
 */
using Solmedex.Model.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    public partial class FreeExamDtlTab : Xamarin.Forms.TabbedPage
    {

        public string FID { get; set; }
        public FreeExamDtlTab(string feId)
        {
            InitializeComponent();

            Children.Add(new FreeExamDtlPage(feId));
            Children.Add(new FreeExamScoresPage(feId));

            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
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
