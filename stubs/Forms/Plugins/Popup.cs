// Stand-in for Rg.Plugins.Popup: pages shown over the screen, on the phone's popup stack.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            PopupStack.Push(page);
            return Task.CompletedTask;
        }

        // Closes the top popup page (dialogs the platform shows over it are not popup pages).
        public Task PopAsync(bool animate = true)
        {
            var page = PopupStack.Pages.OfType<PopupPage>().LastOrDefault();
            if (page == null)
                throw new InvalidOperationException("No Page in PopupStack");
            PopupStack.Remove(page);
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) =>
            Services.PopupNavigation.Instance.PushAsync(page, animate);
    }
}
