// Stand-in for Xamarin.Forms: pages, navigation, the application, toolbar items, the page life cycle
// and the Android-specific tab placement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool IsEnabled { get; set; } = true;

        public event EventHandler Clicked;

        internal void Activate()
        {
            if (IsEnabled)
                Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum ToolbarItemOrder
    {
        Default,
        Primary,
        Secondary
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page)
        {
            Page = page;
        }

        public Page Page { get; }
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

        public IReadOnlyList<Page> NavigationStack => Nav?.Stack ?? new List<Page>();

        public IReadOnlyList<Page> ModalStack => App.Modals.ToList();

        public Task PushAsync(Page page) => Required.Push(page);

        public Task<Page> PopAsync() => Required.Pop();

        public Task PushModalAsync(Page page) => App.PushModal(page);

        public Task<Page> PopModalAsync() => App.PopModal();
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page));

        INavigation navigation;

        public Page()
        {
            ToolbarItems = new OwnedList<ToolbarItem>(Adopt, Disown);
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

        public IList<ToolbarItem> ToolbarItems { get; }

        public INavigation Navigation => navigation ?? (navigation = new NavigationProxy(this));

        internal bool IsShown { get; private set; }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        internal override IEnumerable<Element> LogicalChildren => ToolbarItems;

        internal void SendAppearing()
        {
            if (IsShown)
                return;
            IsShown = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        internal void SendDisappearing()
        {
            if (!IsShown)
                return;
            IsShown = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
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

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        // Android shows no dialog for a page that has left the screen (popped): the call waits for ever.
        Task<string> Alert(Prompt prompt)
        {
            Element root = this;
            while (root.Parent != null)
                root = root.Parent;
            return root is Application ? DeviceHost.Ask(prompt) : new TaskCompletionSource<string>().Task;
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Alert(new Prompt { Kind = "alert", Title = title, Message = message, Buttons = { cancel } });
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var answer = await Alert(new Prompt { Kind = "alert", Title = title, Message = message, Buttons = { accept, cancel } });
            return answer == accept;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var prompt = new Prompt { Kind = "sheet", Title = title };
            prompt.Buttons.AddRange(buttons.Concat(new[] { destruction, cancel }).Where(b => b != null));
            return DeviceHost.Ask(prompt);
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), propertyChanged: Reparent);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : base.LogicalChildren.Concat(new[] { Content });
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        readonly List<Page> stack = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            Push(root);
        }

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        public Page CurrentPage => stack.LastOrDefault();

        public Page RootPage => stack.FirstOrDefault();

        internal IReadOnlyList<Page> Stack => stack.ToList();

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(stack);

        internal Task Push(Page page)
        {
            if (stack.Contains(page))
                throw new InvalidOperationException("Page must not already have a parent.");
            stack.Add(page);
            page.Parent = this;
            OnPropertyChanged(nameof(CurrentPage));
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            PageTracker.Refresh();
            return Task.CompletedTask;
        }

        internal Task<Page> Pop()
        {
            if (stack.Count <= 1)
                return Task.FromResult<Page>(null);
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            OnPropertyChanged(nameof(CurrentPage));
            PageTracker.Refresh();
            page.Parent = null;
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            if (stack.Count > 1)
            {
                Pop();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }

    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(MasterDetailPage), false,
            propertyChanged: (b, o, n) =>
            {
                ((MasterDetailPage)b).IsPresentedChanged?.Invoke(b, EventArgs.Empty);
                PageTracker.Refresh();
            });

        Page master;
        Page detail;

        public Page Master
        {
            get => master;
            set => Replace(ref master, value);
        }

        public Page Detail
        {
            get => detail;
            set => Replace(ref detail, value);
        }

        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }

        public event EventHandler IsPresentedChanged;

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(new[] { master, detail }.Where(p => p != null));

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
            Children = new OwnedList<Page>(OnChildAdded, OnChildRemoved);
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
                OnPropertyChanged();
                OnCurrentPageChanged();
                PageTracker.Refresh();
            }
        }

        public event EventHandler CurrentPageChanged;

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children);

        public IPlatformElementConfiguration<T, TabbedPage> On<T>() where T : IConfigPlatform => new PlatformConfiguration<T, TabbedPage>(this);

        protected virtual void OnCurrentPageChanged() => CurrentPageChanged?.Invoke(this, EventArgs.Empty);

        void OnChildAdded(Page page)
        {
            Adopt(page);
            if (CurrentPage == null)
                CurrentPage = page;
        }

        void OnChildRemoved(Page page)
        {
            Disown(page);
            if (CurrentPage == page)
                CurrentPage = Children.FirstOrDefault();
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
        ResourceDictionary resources;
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
                OnPropertyChanged();
                PageTracker.Refresh();
            }
        }

        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set => resources = value;
        }

        internal override IEnumerable<Element> LogicalChildren => Modals.Concat(new[] { mainPage }).Where(p => p != null);

        protected virtual void OnStart()
        {
        }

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

    // Sends Appearing/Disappearing as pages come onto and leave the screen.
    static class PageTracker
    {
        static List<Page> shown = new List<Page>();

        // The pages showing from `page` down: a navigation page's top page, a tabbed page's current tab,
        // a master/detail page's detail and, while the drawer is open, its master.
        internal static List<Page> Chain(Page page)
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

        public static Page Pop()
        {
            var page = Pages.LastOrDefault();
            if (page != null)
                Remove(page);
            return page;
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
        Default,
        Top,
        Bottom
    }

    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty =
            BindableProperty.CreateAttached("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);

        public static ToolbarPlacement GetToolbarPlacement(BindableObject element) => (ToolbarPlacement)element.GetValue(ToolbarPlacementProperty);

        public static void SetToolbarPlacement(BindableObject element, ToolbarPlacement value) => element.SetValue(ToolbarPlacementProperty, value);

        public static IPlatformElementConfiguration<Android, FormsTabbedPage> SetToolbarPlacement(
            this IPlatformElementConfiguration<Android, FormsTabbedPage> config, ToolbarPlacement value)
        {
            SetToolbarPlacement(config.Element, value);
            return config;
        }
    }
}
