// Stand-in for Xamarin.Forms: bindable objects and properties, bindings and value conversion.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    /// <summary>
    /// Xamarin.Forms also has OneWayToSource and OneTime, which this enum lacks.
    /// </summary>
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;

        /// <summary>
        /// There are no argument checks here. Xamarin.Forms throws for a null name, return type or
        /// declaring type, and for a default value that is not of the return type.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
        {
            if (defaultValue == null && returnType.IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode,
                Changed = propertyChanged
            };
        }
    }

    public abstract class BindableObject
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject));

        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        bool contextSet;

        public object BindingContext
        {
            get { return GetValue(BindingContextProperty); }
            set { SetValue(BindingContextProperty, value); }
        }

        public object GetValue(BindableProperty property)
        {
            return values.TryGetValue(property, out var v) ? v : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            SetCore(property, value, false);
        }

        public void SetBinding(BindableProperty property, Binding binding)
        {
            RemoveBinding(property);
            var expression = new BindingExpression(this, property, binding);
            bindings[property] = expression;
            expression.Apply();
        }

        void RemoveBinding(BindableProperty property)
        {
            if (bindings.TryGetValue(property, out var old))
            {
                old.Detach();
                bindings.Remove(property);
            }
        }

        // Inherited from the parent element unless set on this object itself.
        internal void InheritContext(object context)
        {
            if (!contextSet)
                SetCore(BindingContextProperty, context, true);
        }

        internal void SetCore(BindableProperty property, object value, bool fromBinding)
        {
            if (property == BindingContextProperty && !fromBinding)
                contextSet = true;
            if (!ValueConv.TryTo(value, property.ReturnType, out var converted))
            {
                if (fromBinding)
                    return;
                throw new ArgumentException($"{value} is not a valid value for {property.PropertyName}");
            }
            value = converted;
            bindings.TryGetValue(property, out var binding);
            // A value set by the code replaces a one-way binding; a two-way binding takes it back to the source.
            if (!fromBinding && binding != null && binding.Mode == BindingMode.OneWay)
            {
                RemoveBinding(property);
                binding = null;
            }
            var old = GetValue(property);
            if (property == BindingContextProperty ? ReferenceEquals(old, value) : Equals(old, value))
                return;
            values[property] = value;
            if (property == BindingContextProperty)
            {
                foreach (var b in bindings.Values.ToList())
                    b.Apply();
                OnBindingContextChanged();
            }
            if (!fromBinding && binding != null)
                binding.PushBack();
            property.Changed?.Invoke(this, old, value);
        }

        internal virtual void OnBindingContextChanged()
        {
        }
    }

    public sealed class Binding
    {
        /// <summary>
        /// Bindings here read only from the target's BindingContext. The Xamarin.Forms Binding also
        /// has Source, ConverterParameter, FallbackValue and TargetNullValue.
        /// </summary>
        public Binding(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public IValueConverter Converter { get; set; }

        // The value of the path on an object, or false when some step of it cannot be read.
        internal bool TryRead(object source, out object value)
        {
            value = source;
            foreach (var part in Parts())
            {
                if (value == null)
                    return false;
                var p = FindProperty(value.GetType(), part);
                if (p == null)
                    return false;
                value = p.GetValue(value);
            }
            return true;
        }

        internal string[] Parts()
        {
            var path = (Path ?? "").Trim();
            if (path == "" || path == ".")
                return new string[0];
            return path.Split('.').Select(s => s.Trim()).ToArray();
        }

        /// <summary>
        /// Indexed path steps such as Items[0] never resolve here, because indexers are skipped and
        /// brackets are not parsed. Xamarin.Forms binding paths support indexers.
        /// </summary>
        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0)
                    return p;
            }
            return null;
        }
    }

    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly List<(INotifyPropertyChanged source, PropertyChangedEventHandler handler)> listening =
            new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        bool pushing;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
        }

        public BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;

        public void Detach()
        {
            foreach (var (source, handler) in listening)
                source.PropertyChanged -= handler;
            listening.Clear();
        }

        public void Apply()
        {
            if (pushing)
                return;
            Detach();
            var source = target.BindingContext;
            Listen(source);
            object value;
            if (!binding.TryRead(source, out value))
                value = property.DefaultValue;
            else
            {
                if (binding.Converter != null)
                    value = binding.Converter.Convert(value, property.ReturnType, null, CultureInfo.CurrentUICulture);
                if (binding.StringFormat != null && value != null)
                    value = string.Format(binding.StringFormat, value);
            }
            target.SetCore(property, value, true);
        }

        void Listen(object source)
        {
            var o = source;
            foreach (var part in binding.Parts())
            {
                if (o == null)
                    return;
                if (o is INotifyPropertyChanged npc)
                {
                    var name = part;
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                            Apply();
                    };
                    npc.PropertyChanged += h;
                    listening.Add((npc, h));
                }
                o = Binding.FindProperty(o.GetType(), part)?.GetValue(o);
            }
        }

        // TwoWay: the target's new value goes back to the source property.
        public void PushBack()
        {
            if (Mode != BindingMode.TwoWay)
                return;
            var parts = binding.Parts();
            if (parts.Length == 0)
                return;
            var head = new Binding(string.Join(".", parts.Take(parts.Length - 1)));
            if (!head.TryRead(target.BindingContext, out var owner) || owner == null)
                return;
            var p = Binding.FindProperty(owner.GetType(), parts[parts.Length - 1]);
            if (p == null || !p.CanWrite)
                return;
            var value = target.GetValue(property);
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, p.PropertyType, null, CultureInfo.CurrentUICulture);
            if (!ValueConv.TryTo(value, p.PropertyType, out var converted))
                return;
            pushing = true;
            try
            {
                p.SetValue(owner, converted);
            }
            finally
            {
                pushing = false;
            }
        }
    }

    // The conversions bindings and the XAML loader make between a value and a property's type.
    static class ValueConv
    {
        public static bool TryTo(object value, Type type, out object result)
        {
            result = value;
            if (type.IsInstanceOfType(value))
                return true;
            if (value == null)
            {
                result = type.IsValueType ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type == typeof(string))
            {
                result = System.Convert.ToString(value, CultureInfo.CurrentCulture);
                return true;
            }
            try
            {
                return value is string s && FromString(s.Trim(), type, out result);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }

        // XAML attribute texts ("True", "250", "Horizontal", "#80cbc4", "Gray", "Auto,*", "FillAndExpand", "Numeric",
        // "Avatar.png") and the texts entries give back to two-way bindings.
        static bool FromString(string s, Type type, out object result)
        {
            if (type.IsEnum)
                result = Enum.Parse(type, s, true);
            else if (type.IsPrimitive)
                result = s == "" ? null : System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            else if (type == typeof(Color) && s.StartsWith("#"))
                result = Color.FromHex(s);
            else if (type == typeof(RowDefinitionCollection))
            {
                var rows = new RowDefinitionCollection();
                rows.AddRange(s.Split(',').Select(x => new RowDefinition { Height = GridLength.Parse(x) }));
                result = rows;
            }
            else if (type == typeof(ColumnDefinitionCollection))
            {
                var columns = new ColumnDefinitionCollection();
                columns.AddRange(s.Split(',').Select(x => new ColumnDefinition { Width = GridLength.Parse(x) }));
                result = columns;
            }
            else if (type == typeof(ImageSource))
                result = (ImageSource)s;
            else
            {
                // A named value: Color.Gray, LayoutOptions.FillAndExpand, Keyboard.Numeric.
                const BindingFlags statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
                result = type.GetField(s, statics)?.GetValue(null) ?? type.GetProperty(s, statics)?.GetValue(null);
            }
            return type.IsInstanceOfType(result);
        }
    }
}
