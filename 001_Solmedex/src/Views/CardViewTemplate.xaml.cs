/*
 * Reusable view whose whole layout is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CardViewTemplate : ContentView
	{
		public CardViewTemplate ()
		{
			InitializeComponent ();
		}
	}
}
