/*
 * Code-behind for a page that only loads its XAML; Login shows it through the loading-page
 * service.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
	public partial class LoadingIndicatorPage1 : ContentPage
	{
		public LoadingIndicatorPage1 ()
		{
			InitializeComponent ();
		}

	}
}
