/*
 * Tabbed container for one class that shows its detail, time and session pages, with the Android
 * tab bar placed at the bottom.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
	public partial class ClassInfoTab : TabbedPage
	{
        private string ClassID = "0";
		public ClassInfoTab (string clsID)
		{
			InitializeComponent ();
            ClassID = clsID;
            Children.Add(new ClassDetailPage(clsID));
            // Typ 1 makes ClassTimePage treat the ID as a class ID and load the times without a
            // token.
            Children.Add(new ClassTimePage(clsID, 1));
            Children.Add(new ClassSessionPage(clsID));
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement(
                On<Xamarin.Forms.PlatformConfiguration.Android>(),
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
		}

		void TabbedPage_CurrentPageChanged(System.Object sender, System.EventArgs e)
		{
            Title = CurrentPage.Title;
        }
	}
}
