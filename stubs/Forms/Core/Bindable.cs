// Stand-in for Xamarin.Forms: bindable objects and properties, bindings and value conversion.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;
        internal CoerceValueDelegate Coerce;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null,
            CoerceValueDelegate coerceValue = null)
        {
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DeclaringType = declaringType,
                DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                Changed = propertyChanged,
                Coerce = coerceValue
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null,
            CoerceValueDelegate coerceValue = null)
        {
            return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged, coerceValue);
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject));

        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        bool contextSet;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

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

        public void SetBinding(BindableProperty property, BindingBase binding)
        {
            RemoveBinding(property);
            var expression = new BindingExpression(this, property, (Binding)binding);
            bindings[property] = expression;
            if (property == BindingContextProperty)
                contextSet = true;
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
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
            if (bindings.TryGetValue(BindingContextProperty, out var b))
                b.Apply();
            else if (!contextSet)
                SetCore(BindingContextProperty, context, true);
        }

        internal void SetCore(BindableProperty property, object value, bool fromBinding)
        {
            if (property == BindingContextProperty && !fromBinding)
                contextSet = true;
            if (value != null && !property.ReturnType.IsInstanceOfType(value))
            {
                if (!ValueConv.TryTo(value, property.ReturnType, out var converted))
                {
                    if (fromBinding)
                        return;
                    throw new ArgumentException($"{value} is not a valid value for {property.PropertyName}");
                }
                value = converted;
            }
            if (value == null && property.ReturnType.IsValueType && Nullable.GetUnderlyingType(property.ReturnType) == null)
                value = Activator.CreateInstance(property.ReturnType);
            if (property.Coerce != null)
                value = property.Coerce(this, value);
            bindings.TryGetValue(property, out var binding);
            if (!fromBinding && binding != null && (binding.Mode == BindingMode.OneWay || binding.Mode == BindingMode.OneTime))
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
                    if (b.UsesContext)
                        b.Apply();
                OnBindingContextChanged();
            }
            if (!fromBinding && binding != null && (binding.Mode == BindingMode.TwoWay || binding.Mode == BindingMode.OneWayToSource))
                binding.PushBack();
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, value);
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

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
            if (path == "" || path == SelfPath)
                return new string[0];
            return path.Split('.').Select(s => s.Trim()).ToArray();
        }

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

        public bool UsesContext => binding.Source == null && property != BindableObject.BindingContextProperty;

        object Source => binding.Source ?? (property == BindableObject.BindingContextProperty
            ? (target as Element)?.Parent?.BindingContext
            : target.BindingContext);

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
            var source = Source;
            if (Mode == BindingMode.OneWayToSource)
            {
                PushBack();
                return;
            }
            if (Mode != BindingMode.OneTime)
                Listen(source);
            object value;
            if (!binding.TryRead(source, out value))
                value = property.DefaultValue;
            else
            {
                if (binding.Converter != null)
                    value = binding.Converter.Convert(value, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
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
                var p = Binding.FindProperty(o.GetType(), part);
                o = p?.GetValue(o);
            }
        }

        // TwoWay: the target's new value goes back to the source property.
        public void PushBack()
        {
            var parts = binding.Parts();
            if (parts.Length == 0)
                return;
            var head = new Binding(string.Join(".", parts.Take(parts.Length - 1)));
            if (!head.TryRead(Source, out var owner) || owner == null)
                return;
            var p = Binding.FindProperty(owner.GetType(), parts[parts.Length - 1]);
            if (p == null || !p.CanWrite)
                return;
            var value = target.GetValue(property);
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, p.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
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
            if (type == typeof(object) || type.IsInstanceOfType(value))
                return true;
            var under = Nullable.GetUnderlyingType(type);
            if (value == null || (under != null && value is string e && e == ""))
            {
                result = type.IsValueType && under == null ? Activator.CreateInstance(type) : null;
                return true;
            }
            type = under ?? type;
            if (type.IsInstanceOfType(value))
                return true;
            if (type == typeof(string))
            {
                result = System.Convert.ToString(value, CultureInfo.CurrentCulture);
                return true;
            }
            try
            {
                if (value is string s)
                    return FromString(s.Trim(), type, out result);
                if (type.IsEnum)
                {
                    result = Enum.ToObject(type, value);
                    return true;
                }
                var op = Implicit(type, value.GetType(), type) ?? Implicit(value.GetType(), value.GetType(), type);
                if (op != null)
                {
                    result = op.Invoke(null, new[] { value });
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
            }
            return false;
        }

        static MethodInfo Implicit(Type on, Type from, Type to)
        {
            return on.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m =>
                m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
        }

        static bool FromString(string s, Type type, out object result)
        {
            result = null;
            if (type.IsEnum)
            {
                result = Enum.Parse(type, s.Replace('|', ','), true);
                return true;
            }
            if (type == typeof(double) && Enum.TryParse<NamedSize>(s, true, out var size) && !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                result = Device.GetNamedSize(size, typeof(Label));
                return true;
            }
            if (type == typeof(bool) || type == typeof(DateTime) || (type.IsPrimitive || type == typeof(decimal)))
            {
                if (s == "")
                    return false;
                result = System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
                return true;
            }
            if (type == typeof(TimeSpan))
            {
                result = TimeSpan.Parse(s, CultureInfo.InvariantCulture);
                return true;
            }
            if (type == typeof(Uri))
            {
                result = new Uri(s, UriKind.RelativeOrAbsolute);
                return true;
            }
            if (type == typeof(Color))
            {
                result = Color.Parse(s);
                return true;
            }
            if (type == typeof(Thickness))
            {
                var n = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                result = n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
                return true;
            }
            if (type == typeof(GridLength))
            {
                result = GridLength.Parse(s);
                return true;
            }
            if (type == typeof(RowDefinitionCollection))
            {
                var rows = new RowDefinitionCollection();
                foreach (var x in s.Split(','))
                    rows.Add(new RowDefinition { Height = GridLength.Parse(x) });
                result = rows;
                return true;
            }
            if (type == typeof(ColumnDefinitionCollection))
            {
                var cols = new ColumnDefinitionCollection();
                foreach (var x in s.Split(','))
                    cols.Add(new ColumnDefinition { Width = GridLength.Parse(x) });
                result = cols;
                return true;
            }
            var op = Implicit(type, typeof(string), type);
            if (op != null)
            {
                result = op.Invoke(null, new object[] { s });
                return true;
            }
            const BindingFlags statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var field = type.GetField(s, statics);
            if (field != null && type.IsAssignableFrom(field.FieldType))
            {
                result = field.GetValue(null);
                return true;
            }
            var prop = type.GetProperty(s, statics);
            if (prop != null && type.IsAssignableFrom(prop.PropertyType))
            {
                result = prop.GetValue(null);
                return true;
            }
            return false;
        }
    }
}
