// Stand-in for Xamarin.Forms: the element tree (parents, name scopes, inherited binding context), views, gestures, behaviors, layouts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    // A list whose items become children of its owner (or get attached to it) as they are added.
    sealed class OwnedList<T> : Collection<T>
    {
        readonly Action<T> added;

        public OwnedList(Action<T> added)
        {
            this.added = added;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added(item);
        }
    }

    public class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public string StyleId { get; set; }

        public Element Parent
        {
            get { return parent; }
            set
            {
                if (parent == value)
                    return;
                parent = value;
                if (value != null)
                    InheritContext(value.BindingContext);
            }
        }

        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        internal override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren.ToList())
                child?.InheritContext(BindingContext);
            base.OnBindingContextChanged();
        }

        // Names are looked up in the nearest name scope up the tree (the page's, or a list cell's own).
        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
                if (e.NameScope != null)
                    return e.NameScope.TryGetValue(name, out var found) ? found : null;
            return null;
        }

        public T FindByName<T>(string name) => (T)FindByName(name);

        internal void Adopt(object child)
        {
            if (child is Element e)
                e.Parent = this;
        }

        internal void Disown(object child)
        {
            if (child is Element e && e.Parent == this)
                e.Parent = null;
        }

        internal static void Reparent(BindableObject owner, object oldValue, object newValue)
        {
            ((Element)owner).Disown(oldValue);
            ((Element)owner).Adopt(newValue);
        }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);

        public VisualElement()
        {
            // Removing a behavior does nothing more here; Xamarin.Forms calls its OnDetachingFrom.
            Behaviors = new OwnedList<Behavior>(b => b.OnAttachedTo(this));
        }

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        /// <summary>
        /// BackgroundColor, HeightRequest and View's layout options are plain properties here, so
        /// bindings cannot target them. In Xamarin.Forms they are bindable properties.
        /// </summary>
        public Color BackgroundColor { get; set; } = Color.Default;
        public double HeightRequest { get; set; } = -1;

        public IList<Behavior> Behaviors { get; }

        public ResourceDictionary Resources { get; set; }
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;

        /// <summary>
        /// Only tap recognizers fit this list; Xamarin.Forms takes any IGestureRecognizer.
        /// </summary>
        public IList<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
    }

    public sealed class TapGestureRecognizer
    {
        public event EventHandler Tapped;

        // The sender of Tapped is the view the recognizer belongs to.
        internal void SendTapped(View sender) => Tapped?.Invoke(sender, EventArgs.Empty);
    }

    public abstract class Behavior
    {
        protected internal virtual void OnAttachedTo(BindableObject bindable)
        {
        }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public abstract class Layout : View
    {
        // The child views in the order a reader meets them on the screen.
        internal virtual IEnumerable<View> Views => Enumerable.Empty<View>();

        internal override IEnumerable<Element> LogicalChildren => Views;
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout()
        {
            // Removing a child leaves its Parent set here; Xamarin.Forms clears it.
            Children = new OwnedList<T>(Adopt);
        }

        public IList<T> Children { get; }

        internal override IEnumerable<View> Views => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.Create("Row", typeof(int), typeof(Grid));
        public static readonly BindableProperty ColumnProperty = BindableProperty.Create("Column", typeof(int), typeof(Grid));
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.Create("ColumnSpan", typeof(int), typeof(Grid), 1);

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();

        internal override IEnumerable<View> Views => Children.OrderBy(c => (int)c.GetValue(RowProperty)).ThenBy(c => (int)c.GetValue(ColumnProperty));
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView),
            propertyChanged: Reparent);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<View> Views => Content == null ? Enumerable.Empty<View>() : new[] { Content };
    }

    public class Frame : ContentView
    {
    }

    public class ScrollView : ContentView
    {
    }
}
