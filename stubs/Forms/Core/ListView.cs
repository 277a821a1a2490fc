// Stand-in for Xamarin.Forms: ListView with its cells and data templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public enum ScrollToPosition
    {
        MakeVisible,
        Start,
        Center,
        End
    }

    public enum SeparatorVisibility
    {
        Default,
        None
    }

    public class DataTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Type type)
        {
            LoadTemplate = () => Activator.CreateInstance(type);
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate;
        }

        public Func<object> LoadTemplate { get; set; }

        public object CreateContent() => LoadTemplate();
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public abstract class Cell : Element
    {
        public bool IsEnabled { get; set; } = true;

        public event EventHandler Tapped;

        internal void SendTapped() => Tapped?.Invoke(this, EventArgs.Empty);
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
        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(TextCell));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TextCell), Color.Default);
        public static readonly BindableProperty DetailColorProperty = BindableProperty.Create(nameof(DetailColor), typeof(Color), typeof(TextCell), Color.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color DetailColor { get => (Color)GetValue(DetailColorProperty); set => SetValue(DetailColorProperty, value); }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex)
        {
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ListView : View
    {
        // The rows a phone screen shows before the user scrolls.
        internal const int FirstScreenRows = 10;

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild(false));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(ListView));
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), propertyChanged: Reparent);
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(ListView), propertyChanged: Reparent);
        public static readonly BindableProperty IsGroupingEnabledProperty = BindableProperty.Create(nameof(IsGroupingEnabled), typeof(bool), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild(false));
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild(false));
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView));
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView));

        internal sealed class Row
        {
            public object Item;
            public object Group;
            public Cell Cell;
            public bool IsHeader;
        }

        readonly List<Row> rows = new List<Row>();
        readonly List<INotifyCollectionChanged> watched = new List<INotifyCollectionChanged>();
        BindingBase groupDisplayBinding;
        int appeared;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }

        public BindingBase GroupDisplayBinding
        {
            get => groupDisplayBinding;
            set
            {
                groupDisplayBinding = value;
                Rebuild(false);
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler Refreshing;

        internal IReadOnlyList<Row> Rows => rows;

        internal List<Row> ItemRows => rows.Where(r => !r.IsHeader).ToList();

        internal override IEnumerable<Element> LogicalChildren =>
            base.LogicalChildren.Concat(new[] { Header, Footer }.OfType<Element>());

        public void ScrollTo(object item, ScrollToPosition position, bool animated) => ScrollTo(item, null, position, animated);

        // The item comes into sight: it and the rows above it have appeared.
        public void ScrollTo(object item, object group, ScrollToPosition position, bool animated)
        {
            var index = ItemRows.FindIndex(r => Equals(r.Item, item) && (group == null || Equals(r.Group, group)));
            if (index >= 0)
                Appear(index + 1);
        }

        public void BeginRefresh()
        {
            if (!IsPullToRefreshEnabled || !IsEnabled)
                return;
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }

        public void EndRefresh() => IsRefreshing = false;

        // The user taps a row: it is selected, then tapped.
        internal void TapRow(Row row)
        {
            if (!IsEnabled || !row.Cell.IsEnabled)
                return;
            SelectedItem = row.Item;
            row.Cell.SendTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(row.Group, row.Item, ItemRows.IndexOf(row)));
        }

        // Items appear in order as the user scrolls down; `upTo` is how many have come into sight.
        internal void Appear(int upTo)
        {
            var items = ItemRows;
            while (appeared < Math.Min(upTo, items.Count))
            {
                var index = appeared++;
                ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(items[index].Item, index));
            }
        }

        void OnSelectedItemChanged(object item)
        {
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, ItemRows.FindIndex(r => Equals(r.Item, item))));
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
                    rows.Add(MakeRow(old, entry, null, false));
                    continue;
                }
                rows.Add(MakeRow(old, entry, entry, true));
                Watch(entry as IEnumerable);
                foreach (var item in (IEnumerable)entry)
                    rows.Add(MakeRow(old, item, entry, false));
            }
            foreach (var r in previous.Where(r => !rows.Contains(r)))
                Disown(r.Cell);
            appeared = Math.Min(appeared, ItemRows.Count);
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

        Row MakeRow(List<Row> old, object item, object group, bool header)
        {
            var reused = old.FirstOrDefault(r => r.IsHeader == header && ReferenceEquals(r.Item, item) && !rows.Contains(r));
            if (reused != null)
            {
                reused.Group = group;
                return reused;
            }
            var template = header ? GroupHeaderTemplate : ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            Cell cell;
            if (template != null)
            {
                var content = template.CreateContent();
                cell = content as Cell ?? new ViewCell { View = (View)content };
            }
            else
            {
                var text = header && groupDisplayBinding is Binding b && b.TryRead(item, out var v) ? v : item;
                cell = new TextCell { Text = text?.ToString() };
            }
            cell.BindingContext = item;
            Adopt(cell);
            return new Row { Item = item, Group = group, Cell = cell, IsHeader = header };
        }
    }
}
