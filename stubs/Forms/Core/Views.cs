// Stand-in for Xamarin.Forms: the views (labels, entries, buttons, images, pickers, switches, web view).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Xamarin.Forms
{
    // The text look shared by labels and buttons (one base here instead of one copy per view).
    public abstract class FontView : View
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(FontView), Color.Default);

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string FontFamily { get; set; }
    }

    public class Label : FontView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    /// <summary>
    /// These arguments carry nothing in this stub, whereas Xamarin.Forms gives the old and new text
    /// as OldTextValue and NewTextValue.
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {
    }

    public abstract class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs()));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get; set; }
        public Keyboard Keyboard { get; set; } = Keyboard.Default;

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
    }

    public class Editor : InputView
    {
    }

    public class Button : FontView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Button));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Clicked;

        internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
    }

    public class Switch : View
    {
        public bool IsToggled { get; set; }
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox));

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }

    public abstract class WebViewSource
    {
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
    }

    public class WebView : View
    {
        public WebViewSource Source { get; set; }
    }

    public class Picker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(Picker),
            propertyChanged: (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1,
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedIndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Picker),
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));

        public string Title { get; set; }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<string> Items { get; } = new List<string>();
        public Binding ItemDisplayBinding { get; set; }

        public event EventHandler SelectedIndexChanged;

        void OnItemsSourceChanged(IList oldValue, IList newValue)
        {
            if (oldValue is INotifyCollectionChanged o)
                o.CollectionChanged -= OnSourceCollectionChanged;
            if (newValue is INotifyCollectionChanged n)
                n.CollectionChanged += OnSourceCollectionChanged;
            SelectedIndex = -1;
            OnSourceCollectionChanged(null, null);
        }

        // The items show as the display binding reads them; a selection past the end goes back to the last item.
        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Items.Clear();
            foreach (var item in ItemsSource ?? new object[0])
                Items.Add((ItemDisplayBinding != null && ItemDisplayBinding.TryRead(item, out var v) ? v : item)?.ToString());
            var index = Math.Min(SelectedIndex, Items.Count - 1);
            if (index != SelectedIndex)
                SelectedIndex = index;
            else
                OnSelectedIndexChanged(false);
        }

        void OnSelectedIndexChanged(bool raise = true)
        {
            SelectedItem = SelectedIndex < 0 || SelectedIndex >= Items.Count ? null
                : ItemsSource != null ? ItemsSource[SelectedIndex] : Items[SelectedIndex];
            if (raise)
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnSelectedItemChanged(object item)
        {
            SelectedIndex = ItemsSource != null ? ItemsSource.IndexOf(item) : Items.IndexOf(item as string);
        }
    }
}
