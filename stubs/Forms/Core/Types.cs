// Stand-in for Xamarin.Forms: value types (colors, layout values, keyboards, images), Device, DependencyService, MessagingCenter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only six- or eight-digit forms parse here, and anything else that is not hex throws.
    /// Xamarin.Forms also expands the short #RGB and #ARGB forms and gives Color.Default for input
    /// it cannot read.
    /// </summary>
    public struct Color
    {
        public Color(double r, double g, double b, double a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color Green = FromHex("#008000");
        public static readonly Color Gray = FromHex("#808080");

        // #RRGGBB or #AARRGGBB.
        public static Color FromHex(string hex)
        {
            var h = hex.Trim().TrimStart('#');
            var v = uint.Parse(h.Length == 6 ? "FF" + h : h, NumberStyles.HexNumber);
            return new Color((v >> 16 & 255) / 255.0, (v >> 8 & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public enum LayoutAlignment
    {
        Start,
        End,
        Fill
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        // "Auto", "*", "2*" or a number of units.
        internal static GridLength Parse(string s)
        {
            s = s.Trim();
            if (s == "Auto")
                return new GridLength(1, GridUnitType.Auto);
            if (s.EndsWith("*"))
                return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture), GridUnitType.Absolute);
        }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class RowDefinitionCollection : List<RowDefinition>
    {
    }

    public class ColumnDefinitionCollection : List<ColumnDefinition>
    {
    }

    public sealed class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
        public static Keyboard Telephone { get; } = new Keyboard();
        public static Keyboard Email { get; } = new Keyboard();
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal
    }

    // An image from a file name or URL (shown as written), or from a stream (shown by its size).
    public sealed class ImageSource
    {
        string name;
        Func<Stream> stream;

        public static ImageSource FromStream(Func<Stream> stream) => new ImageSource { stream = stream };

        public static implicit operator ImageSource(string source) => source == null ? null : new ImageSource { name = source };

        public override string ToString()
        {
            if (stream == null)
                return name;
            try
            {
                using (var s = stream())
                    return "image " + s.Length + " bytes";
            }
            catch (Exception)
            {
                return "image";
            }
        }
    }

    public static class Device
    {
        /// <summary>
        /// This stub always reports Android, whereas Xamarin.Forms reports the platform the app is
        /// actually running on.
        /// </summary>
        public static string RuntimePlatform => "Android";

        public static void BeginInvokeOnMainThread(Action action)
        {
            MainLoop.Instance.Post(_ => action(), null);
        }
    }

    public enum DependencyFetchTarget
    {
        GlobalInstance
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        public Type Implementor { get; }
    }

    // The platform's implementations, registered with [assembly: Dependency], one shared instance each.
    public static class DependencyService
    {
        static readonly Dictionary<Type, object> shared = new Dictionary<Type, object>();

        /// <summary>
        /// The fetch target is ignored, so every call returns the single cached instance for the
        /// type. Xamarin.Forms also offers DependencyFetchTarget.NewInstance, which creates a fresh
        /// object on each call.
        /// </summary>
        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (shared)
            {
                if (!shared.TryGetValue(typeof(T), out var instance))
                {
                    var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                        .Select(a => a.Implementor).FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                    if (type == null)
                        return null;
                    shared[typeof(T)] = instance = Activator.CreateInstance(type);
                }
                return (T)instance;
            }
        }
    }

    public static class MessagingCenter
    {
        static readonly List<(string message, Type sender, Action<object> callback)> subscriptions = new List<(string, Type, Action<object>)>();

        /// <summary>
        /// The subscriber is not stored, so a subscription lasts until Clear. Xamarin.Forms keys
        /// subscriptions by subscriber, so Unsubscribe can remove them.
        /// </summary>
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            lock (subscriptions)
                subscriptions.Add((message, typeof(TSender), s =>
                {
                    if (source == null || ReferenceEquals(s, source))
                        callback((TSender)s);
                }));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            List<Action<object>> matching;
            lock (subscriptions)
                matching = subscriptions.Where(s => s.message == message && s.sender == typeof(TSender)).Select(s => s.callback).ToList();
            foreach (var callback in matching)
                callback(sender);
        }

        internal static void Clear()
        {
            lock (subscriptions)
                subscriptions.Clear();
        }
    }
}
