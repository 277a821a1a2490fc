// Stand-in only (no such type in Xamarin.Forms): the phone's screen as text and the user's commands on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Xamarin.Forms.Internals
{
    // Views that are not Forms built-ins say here what they show (the map's region, the plot's values).
    public interface IScreenText
    {
        string ScreenText { get; }
    }

    public static class Phone
    {
        sealed class Line
        {
            public object Target;
            public string Text;
        }

        // What FormsAppCompatActivity.LoadApplication does: the application starts and its main page shows.
        public static void Start(Application app)
        {
            app.SendStart();
            PageTracker.Refresh();
        }

        // The app's activities have finished: nothing of it is on the screen, the phone shows its home screen.
        public static void Close()
        {
            PopupStack.Pages.Clear();
            Application.Current = null;
            PageTracker.Refresh();
            DeviceHost.Report("exit: the app is closed");
        }

        // Forgets the previous application (for a fresh start in the same process).
        public static void Reset()
        {
            Close();
            MessagingCenter.Clear();
            DeviceHost.Reset();
            MainLoop.Instance.Reset();
        }

        public static string Do(string command)
        {
            string error = null;
            MainLoop.Instance.Run(() => error = Execute(command.Trim()));
            return (error == null ? "" : "! " + error + "\n") + Screen();
        }

        static string Execute(string command)
        {
            var parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return null;
            var verb = parts[0].ToLowerInvariant();
            var rest = command.Substring(parts[0].Length).Trim();
            var arg = parts.Length > 2 ? parts[2] : "";
            switch (verb)
            {
                case "show":
                    return null;
                case "back":
                    return Back();
                case "menu":
                    var md = Stack().OfType<MasterDetailPage>().LastOrDefault();
                    if (md == null)
                        return "no menu on this screen";
                    md.IsPresented = !md.IsPresented;
                    return null;
                case "tab":
                    var tabs = Stack().OfType<TabbedPage>().LastOrDefault();
                    if (tabs == null)
                        return "no tabs on this screen";
                    if (!int.TryParse(rest, out var tab) || tab < 1 || tab > tabs.Children.Count)
                        return "no tab " + rest;
                    tabs.CurrentPage = tabs.Children[tab - 1];
                    return null;
                case "answer":
                    return Answer(rest);
                case "file":
                    if (rest != "" && !File.Exists(rest))
                        return "no file " + rest;
                    return DeviceHost.Answer(rest == "" ? null : System.IO.Path.GetFullPath(rest), "photo", "file") ? null : "nothing asks for a file";
                case "location":
                    var ll = rest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (ll.Length != 2 || !double.TryParse(ll[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                        || !double.TryParse(ll[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                        return "location LAT LON";
                    DeviceHost.SetLocation(lat, lon);
                    return null;
            }
            if (parts.Length < 2)
                return "unknown command: " + command;
            var target = Find(parts[1], out var error);
            if (target == null)
                return error;
            if (target is VisualElement ve && !ve.IsEnabled && verb != "tap" && verb != "more")
                return parts[1] + " is disabled";
            switch (verb)
            {
                case "type":
                    return TypeInto(target, arg);
                case "tap":
                    return Tap(target) ? null : parts[1] + " cannot be tapped";
                case "pick":
                    if (!(target is Picker picker))
                        return parts[1] + " is not a picker";
                    if (!int.TryParse(arg, out var n) || n < 1 || n > picker.Items.Count)
                        return "no item " + arg;
                    picker.SelectedIndex = n - 1;
                    return null;
                case "toggle":
                    if (target is Switch sw)
                        sw.IsToggled = !sw.IsToggled;
                    else if (target is CheckBox cb)
                        cb.IsChecked = !cb.IsChecked;
                    else
                        return parts[1] + " cannot be toggled";
                    return null;
                case "item":
                case "cell":
                case "more":
                    if (!(target is ListView list))
                        return parts[1] + " is not a list";
                    return ListCommand(verb, list, arg);
            }
            return "unknown command: " + verb;
        }

        static string ListCommand(string verb, ListView list, string arg)
        {
            var rows = list.ItemRows;
            if (verb == "more")
            {
                list.Appear(rows.Count);
                return null;
            }
            var args = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0 || !int.TryParse(args[0], out var n) || n < 1 || n > rows.Count)
                return "no item " + arg;
            if (verb == "item")
            {
                // A row whose content reacts to taps takes the tap itself, as on the phone.
                if (rows[n - 1].Cell is ViewCell vc && vc.View != null && Tappable(vc.View))
                    Tap(vc.View);
                else
                    list.TapRow(rows[n - 1]);
                return null;
            }
            if (args.Length < 2)
                return "cell V N W";
            var view = InCell(rows[n - 1].Cell, args[1]);
            if (view == null)
                return "no " + args[1] + " in item " + n;
            return Tap(view) ? null : args[1] + " cannot be tapped";
        }

        static string Answer(string text)
        {
            var prompt = DeviceHost.Prompts.FirstOrDefault(p => p.Kind == "alert");
            if (prompt == null)
                return "nothing to answer";
            if (!prompt.Buttons.Contains(text))
            {
                if (!int.TryParse(text, out var n) || n < 1 || n > prompt.Buttons.Count)
                    return "no button " + text;
                text = prompt.Buttons[n - 1];
            }
            DeviceHost.Answer(text, "alert");
            return null;
        }

        // Android's back button: it dismisses a pending dialog or picker (answer null), else the top popup,
        // the top modal page or the main page handles it.
        static string Back()
        {
            if (DeviceHost.Answer(null))
                return null;
            var popup = PopupStack.Pages.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed() && TakesInput(popup))
                    PopupStack.Remove(popup);
                return null;
            }
            var app = Application.Current;
            var modal = app?.Modals.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    app.PopModal();
                return null;
            }
            if (app?.MainPage != null && !app.MainPage.SendBackButtonPressed())
                DeviceHost.Report("back: the app goes to the background");
            return null;
        }

        static string TypeInto(object target, string text)
        {
            if (!(target is InputView input))
                return "cannot type into " + target.GetType().Name;
            input.Text = text;
            return null;
        }

        // A tap reaches the view, or the nearest view around it that reacts to taps.
        static bool Tap(object target)
        {
            if (target is Button b)
            {
                if (b.IsEnabled)
                    b.SendClicked();
                return b.IsEnabled;
            }
            for (var e = target as Element; e is View v; e = e.Parent)
            {
                if (Tappable(v))
                {
                    if (v.IsEnabled)
                        v.GestureRecognizers.ToList().ForEach(t => t.SendTapped(v));
                    return v.IsEnabled;
                }
            }
            return false;
        }

        static View InCell(Cell cell, string name) => cell.FindByName(name) as View;

        static IEnumerable<Element> Descendants(Element e)
        {
            foreach (var child in e.LogicalChildren)
            {
                yield return child;
                foreach (var d in Descendants(child))
                    yield return d;
            }
        }

        // V is a number on the screen, an x:Name, or LIST/N/NAME for a view inside a list item.
        static object Find(string reference, out string error)
        {
            error = null;
            var path = reference.Split('/');
            if (path.Length == 3)
            {
                var list = Find(path[0], out error) as ListView;
                var rows = list?.ItemRows;
                if (rows == null || !int.TryParse(path[1], out var n) || n < 1 || n > rows.Count)
                {
                    error = "no list item " + reference;
                    return null;
                }
                var view = InCell(rows[n - 1].Cell, path[2]);
                error = view == null ? "no " + reference : null;
                return view;
            }
            var lines = Lines(Stack()).Where(l => l.Target != null).ToList();
            if (int.TryParse(reference, out var number))
            {
                if (number >= 1 && number <= lines.Count)
                    return lines[number - 1].Target;
                error = "no view " + reference;
                return null;
            }
            var found = lines.Select(l => l.Target).OfType<Element>().FirstOrDefault(e => e.StyleId == reference);
            if (found == null && Stack().LastOrDefault() is Page page)
                found = Descendants(page).FirstOrDefault(e => e.StyleId == reference && Shown(e));
            if (found == null)
                error = "no view " + reference;
            return found;
        }

        static bool Shown(Element e)
        {
            for (; e != null && !(e is Page); e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        // The pages from the top of the screen down to the page it shows.
        static List<Page> Stack()
        {
            var path = new List<Page>();
            var app = Application.Current;
            var page = PopupStack.Pages.LastOrDefault() ?? app?.Modals.LastOrDefault() ?? app?.MainPage;
            while (page != null)
            {
                path.Add(page);
                page = page is MasterDetailPage md ? (md.IsPresented ? md.Master : md.Detail)
                    : page is NavigationPage nav ? nav.CurrentPage
                    : page is TabbedPage tabs ? tabs.CurrentPage
                    : null;
            }
            return path;
        }

        // The badge Plugin.Badge puts on a tab, e.g. " (3)".
        static string Badge(Page page)
        {
            var text = Plugin.Badge.Abstractions.TabBadge.GetBadgeText(page);
            return string.IsNullOrEmpty(text) ? "" : " (" + text + ")";
        }

        public static string Screen()
        {
            var path = Stack();
            var sb = new StringBuilder();
            var app = Application.Current;
            var head = PopupStack.Pages.Count > 0 ? "popup: " : app?.Modals.Count > 0 ? "modal: " : "";
            sb.AppendLine(head + string.Join(" > ", path.Select(p => p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " \"" + p.Title + "\""))));
            var tabs = path.OfType<TabbedPage>().LastOrDefault();
            string tabLine = null;
            if (tabs != null)
                tabLine = "tabs: " + string.Join(" | ", tabs.Children.Select((c, i) => (i + 1) + " " + c.Title + Badge(c) + (c == tabs.CurrentPage ? "*" : "")));
            var bottom = tabs != null && PlatformConfiguration.AndroidSpecific.TabbedPage.GetToolbarPlacement(tabs)
                == PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom;
            if (tabLine != null && !bottom)
                sb.AppendLine(tabLine);
            var number = 0;
            foreach (var line in Lines(path))
                sb.AppendLine(line.Target == null ? "     " + line.Text : (++number).ToString().PadLeft(3) + " " + line.Text);
            if (tabLine != null && bottom)
                sb.AppendLine(tabLine);
            foreach (var p in DeviceHost.Prompts)
            {
                if (p.Kind == "alert")
                    sb.AppendLine(p.Kind + " \"" + p.Title + "\"" + (string.IsNullOrEmpty(p.Message) ? "" : ": " + p.Message)
                        + " " + string.Join(" ", p.Buttons.Select((b, i) => "[" + (i + 1) + " " + b + "]")));
                else
                    sb.AppendLine(p.Kind + " \"" + p.Title + "\": waiting for a file (file PATH)");
            }
            foreach (var e in DeviceHost.TakeEvents())
                sb.AppendLine(e);
            return sb.ToString();
        }

        static List<Line> Lines(List<Page> path)
        {
            var lines = new List<Line>();
            if (path.LastOrDefault() is ContentPage page && page.Content != null)
                Walk(page.Content, lines, false);
            return lines;
        }

        static string Describe(View v, string value)
        {
            return (v.StyleId == null ? "" : v.StyleId + " ") + v.GetType().Name + (!(v is Button) && Tappable(v) ? " (tap)" : "")
                + (v.IsEnabled ? "" : " (disabled)") + (value == null ? "" : ": " + value);
        }

        internal static bool TakesInput(Page page) => Descendants(page).OfType<View>().Any(v => Interactive(v) && Shown(v));

        static bool Tappable(View v) => v.GestureRecognizers.Count > 0;

        static bool Interactive(View v) =>
            v is Button || v is InputView || v is Picker || v is Switch || v is CheckBox || v is ListView || v is IScreenText || Tappable(v);

        // Views inside a tappable container are read as part of its line, except those that take input.
        static void Walk(View v, List<Line> lines, bool folded)
        {
            if (!v.IsVisible)
                return;
            if (v is IScreenText st)
            {
                lines.Add(new Line { Target = v, Text = Describe(v, st.ScreenText) });
                return;
            }
            if (v is ListView list)
            {
                WalkList(list, lines);
                return;
            }
            if (v is Layout layout)
            {
                if (Tappable(v))
                {
                    lines.Add(new Line { Target = v, Text = Describe(v, Texts(v, false)) });
                    folded = true;
                }
                foreach (var child in layout.Views.ToList())
                    Walk(child, lines, folded);
                return;
            }
            if (folded && !Interactive(v) || v is Image && v.StyleId == null && !Tappable(v))
                return;
            var value = Value(v);
            if (value != null || v.StyleId != null || Interactive(v))
                lines.Add(new Line { Target = v, Text = Describe(v, value) });
        }

        static void WalkList(ListView list, List<Line> lines)
        {
            var items = list.ItemRows.Count;
            lines.Add(new Line { Target = list, Text = Describe(list, items + " items") });
            var n = 0;
            foreach (var row in list.Rows)
            {
                var text = row.Cell is TextCell tc ? tc.Text : row.Cell is ViewCell vc && vc.View != null ? Texts(vc.View, true) : null;
                if (row.IsHeader)
                    lines.Add(new Line { Text = "== " + text + " ==" });
                else
                    lines.Add(new Line { Text = (Equals(row.Item, list.SelectedItem) ? "*" : " ") + (++n) + ". " + text });
            }
        }

        // The texts a reader sees in a list item or a tappable container, in order.
        static string Texts(View root, bool withInputs)
        {
            var texts = new List<string>();
            void Collect(View v)
            {
                if (!v.IsVisible)
                    return;
                if (v != root && !withInputs && Interactive(v))
                    return;
                if (v is IScreenText st)
                    texts.Add(st.ScreenText);
                else if (v is Layout l)
                    l.Views.ToList().ForEach(Collect);
                else if (v is Label || v is ListView)
                    texts.Add(Value(v));
                else if (v is Image)
                    return;
                else if (v != root && Value(v) is string s)
                    texts.Add((v.StyleId == null ? "" : v.StyleId) + (v is Button ? "[" + s + "]" : "«" + s + "»"));
            }
            Collect(root);
            var joined = string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));
            return joined == "" ? null : joined;
        }

        static string Value(View v)
        {
            switch (v)
            {
                case Label l:
                    return string.IsNullOrEmpty(l.Text) ? null : l.Text;
                case Entry e when e.IsPassword && !string.IsNullOrEmpty(e.Text):
                    return new string('•', e.Text.Length);
                case InputView i:
                    return string.IsNullOrEmpty(i.Text) ? (string.IsNullOrEmpty(i.Placeholder) ? null : "(" + i.Placeholder + ")") : i.Text;
                case Button b:
                    return b.Text;
                case Picker p:
                    var chosen = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "-";
                    return (string.IsNullOrEmpty(p.Title) ? "" : "\"" + p.Title + "\" ") + chosen
                        + " (" + string.Join(" | ", p.Items.Select((x, i) => (i + 1) + " " + x)) + ")";
                case Switch s:
                    return s.IsToggled ? "on" : "off";
                case CheckBox c:
                    return c.IsChecked ? "on" : "off";
                case ActivityIndicator a:
                    return a.IsRunning ? "running" : null;
                case Image img:
                    return img.Source?.ToString();
                case WebView w:
                    return w.Source is HtmlWebViewSource h ? Regex.Replace(Regex.Replace(h.Html ?? "", "<[^>]*>", " "), "\\s+", " ").Trim() : null;
                case ListView list:
                    return list.ItemRows.Count + " items";
            }
            return null;
        }
    }
}
