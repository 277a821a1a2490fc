// Stand-in for Xamarin.Forms: ListView with its cells and data templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>
    /// Xamarin.Forms also has MakeVisible, Center and End, which this enum lacks.
    /// </summary>
    public enum ScrollToPosition
    {
        Start
    }

    public class DataTemplate
    {
        readonly Func<object> load;

        internal DataTemplate()
        {
        }

        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            load = loadTemplate;
        }

        public object CreateContent() => load();
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public abstract class Cell : Element
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public static readonly BindableProperty ViewProperty = BindableProperty.Create(nameof(View), typeof(View), typeof(ViewCell), propertyChanged: Reparent);

        public View View { get => (View)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }

        internal override IEnumerable<Element> LogicalChildren => View == null ? Enumerable.Empty<Element>() : new[] { View };
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class ListView : View
    {
        // The rows a phone screen shows before the user scrolls.
        internal const int FirstScreenRows = 10;

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild(false));
        /// <summary>
        /// The default binding mode is OneWay here. In Xamarin.Forms, SelectedItem defaults to
        /// OneWayToSource.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n)));
        public static readonly BindableProperty IsGroupingEnabledProperty = BindableProperty.Create(nameof(IsGroupingEnabled), typeof(bool), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild(false));
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild(false));

        internal sealed class Row
        {
            public object Item;
            public Cell Cell;
            public bool IsHeader;
        }

        readonly List<Row> rows = new List<Row>();
        readonly List<INotifyCollectionChanged> watched = new List<INotifyCollectionChanged>();
        int appeared;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public bool HasUnevenRows { get; set; }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

        internal IReadOnlyList<Row> Rows => rows;

        internal List<Row> ItemRows => rows.Where(r => !r.IsHeader).ToList();

        // The item comes into sight: it and the rows above it have appeared.
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            var index = ItemRows.FindIndex(r => Equals(r.Item, item));
            if (index >= 0)
                Appear(index + 1);
        }

        // The user taps a row: it is selected, then tapped.
        internal void TapRow(Row row)
        {
            if (!IsEnabled)
                return;
            SelectedItem = row.Item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(row.Item));
        }

        // Items appear in order as the user scrolls down; `upTo` is how many have come into sight.
        internal void Appear(int upTo)
        {
            var items = ItemRows;
            while (appeared < Math.Min(upTo, items.Count))
            {
                var item = items[appeared++].Item;
                ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item));
            }
        }

        void OnItemsSourceChanged()
        {
            appeared = 0;
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A replaced item gets a fresh cell, as on the phone, even when the same object is put back.
            if (e.Action == NotifyCollectionChangedAction.Replace)
                foreach (var r in rows.Where(r => e.NewItems.Contains(r.Item)).ToList())
                {
                    rows.Remove(r);
                    Disown(r.Cell);
                }
            Rebuild();
        }

        void Rebuild(bool reuse = true)
        {
            var previous = rows.ToList();
            var old = reuse ? previous : new List<Row>();
            rows.Clear();
            foreach (var w in watched)
                w.CollectionChanged -= OnCollectionChanged;
            watched.Clear();
            Watch(ItemsSource);
            foreach (var entry in ItemsSource ?? new object[0])
            {
                if (!IsGroupingEnabled)
                {
                    rows.Add(MakeRow(old, entry, false));
                    continue;
                }
                rows.Add(MakeRow(old, entry, true));
                Watch(entry as IEnumerable);
                foreach (var item in (IEnumerable)entry)
                    rows.Add(MakeRow(old, item, false));
            }
            foreach (var r in previous.Where(r => !rows.Contains(r)))
                Disown(r.Cell);
            appeared = Math.Min(appeared, ItemRows.Count);
            // Ten rows always count as on screen at once, whatever the row heights or screen size.
            // On a device, the layout decides which items appear.
            Appear(FirstScreenRows);
        }

        void Watch(IEnumerable source)
        {
            if (source is INotifyCollectionChanged n)
            {
                n.CollectionChanged += OnCollectionChanged;
                watched.Add(n);
            }
        }

        Row MakeRow(List<Row> old, object item, bool header)
        {
            var reused = old.FirstOrDefault(r => r.IsHeader == header && ReferenceEquals(r.Item, item) && !rows.Contains(r));
            if (reused != null)
                return reused;
            var template = header ? GroupHeaderTemplate : ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            var cell = (Cell)template.CreateContent();
            cell.BindingContext = item;
            Adopt(cell);
            return new Row { Item = item, Cell = cell, IsHeader = header };
        }
    }
}
