// Stand-in for Xamarin.Forms: pages, navigation, the application, the page life cycle and the Android tab placement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    // A page's Navigation: pushes go to the NavigationPage it is in; modal pages go to the application.
    sealed class NavigationProxy : INavigation
    {
        readonly Page owner;

        public NavigationProxy(Page owner)
        {
            this.owner = owner;
        }

        NavigationPage Nav
        {
            get
            {
                for (Element e = owner; e != null; e = e.Parent)
                    if (e is NavigationPage n)
                        return n;
                return null;
            }
        }

        NavigationPage Required => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        static Application App => Application.Current ?? throw new InvalidOperationException("No application");

        public IReadOnlyList<Page> NavigationStack => Nav?.Stack.ToList() ?? new List<Page>();

        public Task PushAsync(Page page) => Required.Push(page);

        public Task<Page> PopAsync() => Required.Pop();

        public Task PushModalAsync(Page page) => App.PushModal(page);

        public Task<Page> PopModalAsync() => App.PopModal();
    }

    public class Page : VisualElement
    {
        INavigation navigation;

        public string Title { get; set; }
        public Thickness Padding { get; set; }

        public INavigation Navigation => navigation ?? (navigation = new NavigationProxy(this));

        // On the screen: OnAppearing is sent once each time the page comes onto it, OnDisappearing when it leaves.
        internal bool IsShown;

        internal void SendAppearing()
        {
            if (IsShown)
                return;
            IsShown = true;
            OnAppearing();
        }

        internal void SendDisappearing()
        {
            if (!IsShown)
                return;
            IsShown = false;
            OnDisappearing();
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        // Android's back button: a modal page closes; anything else is left to the platform.
        protected virtual bool OnBackButtonPressed()
        {
            var app = Application.Current;
            if (app == null || !app.Modals.Contains(this))
                return false;
            app.PopModal();
            return true;
        }

        internal bool SendBackButtonPressed() => OnBackButtonPressed();

        // Android shows no dialog for a page that has left the screen (popped): the call waits for ever.
        Task<string> Alert(string title, string message, params string[] buttons)
        {
            Element root = this;
            while (root.Parent != null)
                root = root.Parent;
            var prompt = new Prompt { Title = title, Message = message };
            prompt.Buttons.AddRange(buttons);
            return root is Application ? DeviceHost.Ask(prompt) : new TaskCompletionSource<string>().Task;
        }

        public Task DisplayAlert(string title, string message, string cancel) => Alert(title, message, cancel);

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await Alert(title, message, accept, cancel) == accept;
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), propertyChanged: Reparent);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new[] { Content };
    }

    public class NavigationPage : Page
    {
        static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Create("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage(Page root)
        {
            Push(root);
        }

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        public Page CurrentPage => Stack.LastOrDefault();

        internal override IEnumerable<Element> LogicalChildren => Stack;

        internal Task Push(Page page)
        {
            if (Stack.Contains(page))
                throw new InvalidOperationException("Page must not already have a parent.");
            Stack.Add(page);
            page.Parent = this;
            PageTracker.Refresh();
            return Task.CompletedTask;
        }

        internal Task<Page> Pop()
        {
            if (Stack.Count <= 1)
                return Task.FromResult<Page>(null);
            var page = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            PageTracker.Refresh();
            page.Parent = null;
            return Task.FromResult(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            if (Stack.Count > 1)
            {
                Pop();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }

    public class MasterDetailPage : Page
    {
        Page master;
        Page detail;
        bool presented;

        public Page Master
        {
            get => master;
            // Xamarin.Forms throws InvalidOperationException when a Master page with a null Title
            // is set; this stub's setter has no such check, so it accepts a master page with no
            // title.
            set => Replace(ref master, value);
        }

        public Page Detail
        {
            get => detail;
            set => Replace(ref detail, value);
        }

        public bool IsPresented
        {
            get => presented;
            set
            {
                presented = value;
                PageTracker.Refresh();
            }
        }

        internal override IEnumerable<Element> LogicalChildren => new[] { master, detail }.Where(p => p != null);

        void Replace(ref Page field, Page value)
        {
            if (field == value)
                return;
            Disown(field);
            field = value;
            Adopt(value);
            PageTracker.Refresh();
        }

        // Back closes the drawer when it is open, else goes to the detail.
        protected override bool OnBackButtonPressed()
        {
            if (IsPresented)
            {
                if (Master != null && Master.SendBackButtonPressed())
                    return true;
                IsPresented = false;
                return true;
            }
            if (Detail != null && Detail.SendBackButtonPressed())
                return true;
            return base.OnBackButtonPressed();
        }
    }

    public interface IConfigPlatform
    {
    }

    public interface IPlatformElementConfiguration<out TConsumer, out TElement> where TConsumer : IConfigPlatform where TElement : Element
    {
        TElement Element { get; }
    }

    sealed class PlatformConfiguration<TConsumer, TElement> : IPlatformElementConfiguration<TConsumer, TElement>
        where TConsumer : IConfigPlatform where TElement : Element
    {
        public PlatformConfiguration(TElement element)
        {
            Element = element;
        }

        public TElement Element { get; }
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        Page current;

        public TabbedPage()
        {
            Children = new OwnedList<Page>(OnChildAdded);
        }

        public IList<Page> Children { get; }

        public Page CurrentPage
        {
            get => current;
            set
            {
                if (current == value)
                    return;
                current = value;
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
                PageTracker.Refresh();
            }
        }

        public event EventHandler CurrentPageChanged;

        internal override IEnumerable<Element> LogicalChildren => Children;

        public IPlatformElementConfiguration<T, TabbedPage> On<T>() where T : IConfigPlatform => new PlatformConfiguration<T, TabbedPage>(this);

        void OnChildAdded(Page page)
        {
            Adopt(page);
            if (CurrentPage == null)
                CurrentPage = page;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            return base.OnBackButtonPressed();
        }
    }

    public class Application : Element
    {
        Page mainPage;
        internal readonly List<Page> Modals = new List<Page>();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        // A new main page replaces the whole screen, modal pages included.
        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value)
                    return;
                Modals.Clear();
                Disown(mainPage);
                mainPage = value;
                Adopt(value);
                PageTracker.Refresh();
            }
        }

        internal override IEnumerable<Element> LogicalChildren => Modals.Concat(new[] { mainPage }).Where(p => p != null);

        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// On Android, Xamarin.Forms calls OnSleep when the app leaves the foreground and OnResume
        /// when it returns. This stub has no internal sender for either method, so neither runs
        /// unless a subclass calls it.
        /// </summary>
        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        internal void SendStart() => OnStart();

        internal Task PushModal(Page page)
        {
            Modals.Add(page);
            page.Parent = this;
            PageTracker.Refresh();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModal()
        {
            var page = Modals.LastOrDefault();
            if (page == null)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            Modals.Remove(page);
            PageTracker.Refresh();
            page.Parent = null;
            return Task.FromResult(page);
        }
    }

    // Sends OnAppearing as pages come onto the screen, and OnDisappearing as they leave it.
    static class PageTracker
    {
        static List<Page> shown = new List<Page>();

        // The pages showing from `page` down: a navigation page's top page, a tabbed page's current tab,
        // a master/detail page's detail and, while the drawer is open, its master.
        static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                if (page is MasterDetailPage md)
                {
                    if (md.IsPresented && md.Master != null)
                        chain.Add(md.Master);
                    page = md.Detail;
                }
                else if (page is NavigationPage nav)
                    page = nav.CurrentPage;
                else if (page is TabbedPage tabs)
                    page = tabs.CurrentPage;
                else
                    page = null;
            }
            return chain;
        }

        internal static void Refresh()
        {
            var app = Application.Current;
            var now = app == null ? new List<Page>() : Chain(app.Modals.LastOrDefault() ?? app.MainPage);
            now.AddRange(PopupStack.Pages);
            var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
            var come = now.Where(p => !shown.Contains(p)).ToList();
            shown = now;
            foreach (var p in gone)
                p.SendDisappearing();
            foreach (var p in come)
                p.SendAppearing();
        }
    }
}

namespace Xamarin.Forms.Internals
{
    // The popups over the screen (Rg.Plugins.Popup keeps its stack here); the top one is what the phone shows.
    public static class PopupStack
    {
        public static readonly List<Page> Pages = new List<Page>();

        // Popups with something to fill in or tap (a loading indicator has nothing: it waits on the app).
        internal static int WaitingOnUser => Pages.Count(Phone.TakesInput);

        public static void Push(Page page)
        {
            Pages.Add(page);
            page.Parent = Application.Current?.MainPage;
            PageTracker.Refresh();
        }

        public static void Remove(Page page)
        {
            Pages.Remove(page);
            PageTracker.Refresh();
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android : IConfigPlatform
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    using FormsTabbedPage = Xamarin.Forms.TabbedPage;

    public enum ToolbarPlacement
    {
        Top,
        Bottom
    }

    public static class TabbedPage
    {
        static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.Create("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage));

        internal static ToolbarPlacement GetToolbarPlacement(BindableObject element) => (ToolbarPlacement)element.GetValue(ToolbarPlacementProperty);

        public static void SetToolbarPlacement(this IPlatformElementConfiguration<Android, FormsTabbedPage> config, ToolbarPlacement value)
        {
            config.Element.SetValue(ToolbarPlacementProperty, value);
        }
    }
}
