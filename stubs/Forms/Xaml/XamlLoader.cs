// Stand-in for Xamarin.Forms.Xaml: builds a view's tree from its XAML at run time, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            XamlLoader.Load(view, XDocument.Parse(xaml).Root);
            return view;
        }
    }

    /// <summary>
    /// Only the message is kept. The Xamarin.Forms exception also records the XML line and position
    /// (XmlInfo) and puts them in its message.
    /// </summary>
    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Xamarin.Forms also has Skip, and its attribute keeps the option it is given, while the
    /// constructor below drops it. Here every view is parsed from its XAML at run time, whereas
    /// Xamarin.Forms compiles marked XAML at build time.
    /// </summary>
    public enum XamlCompilationOptions
    {
        Compile
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
        }
    }

    sealed class XamlLoader
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        static readonly XNamespace XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // The object whose methods handle the events (the page, also for its templates).
        readonly object root;
        readonly Dictionary<string, object> scope = new Dictionary<string, object>();
        readonly List<ResourceDictionary> resources;

        XamlLoader(object root, List<ResourceDictionary> resources)
        {
            this.root = root;
            this.resources = resources;
        }

        public static void Load(object view, XElement element)
        {
            var loader = new XamlLoader(view, new List<ResourceDictionary>());
            if (view is Element e)
                e.NameScope = loader.scope;
            loader.Fill(view, element);
        }

        /// <summary>
        /// Only the Forms namespace and clr-namespace URIs are understood, and the assembly= part
        /// of a clr-namespace is ignored. The type is sought in the page's assembly and then in
        /// each loaded one, whereas Xamarin.Forms loads the named assembly and also honours
        /// XmlnsDefinition mappings.
        /// </summary>
        Type ResolveType(XNamespace ns, string name)
        {
            var uri = ns.NamespaceName;
            string clr;
            if (uri == FormsNs)
                clr = "Xamarin.Forms";
            else if (uri.StartsWith("clr-namespace:"))
                clr = uri.Substring("clr-namespace:".Length).Split(';')[0].Trim();
            else
                throw new XamlParseException("Unknown XML namespace " + uri);
            var full = clr + "." + name;
            lock (types)
            {
                if (!types.TryGetValue(full, out var type))
                {
                    type = new[] { root.GetType().Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                        .Select(a => a.GetType(full)).FirstOrDefault(t => t != null);
                    if (type == null)
                        throw new XamlParseException("Type " + full + " not found");
                    types[full] = type;
                }
                return type;
            }
        }

        object Build(XElement el)
        {
            // Of the x: elements only x:String builds. Xamarin.Forms also accepts x:Int32,
            // x:Double, x:Boolean, x:Array, x:Null and others, which throw here.
            if (el.Name.Namespace == XNs)
            {
                if (el.Name.LocalName == "String")
                    return el.Value;
                throw new XamlParseException("x:" + el.Name.LocalName + " is not supported");
            }
            var type = ResolveType(el.Name.Namespace, el.Name.LocalName);
            if (type == typeof(DataTemplate))
                return Template(el.Elements().Single());
            var obj = Activator.CreateInstance(type);
            Fill(obj, el);
            return obj;
        }

        // Each use of the template builds a fresh tree with its own name scope; handlers stay on the page.
        DataTemplate Template(XElement content)
        {
            var snapshot = resources.ToList();
            return new DataTemplate(() =>
            {
                var loader = new XamlLoader(root, snapshot.ToList());
                var obj = loader.Build(content);
                if (obj is Element e)
                    e.NameScope = loader.scope;
                return obj;
            });
        }

        void Fill(object obj, XElement el)
        {
            var mark = resources.Count;
            if (obj is ResourceDictionary own)
                resources.Add(own);
            var children = el.Elements().ToList();
            foreach (var c in children.Where(c => c.Name.LocalName.EndsWith(".Resources")))
                SetPropertyElement(obj, c);
            foreach (var a in el.Attributes())
            {
                if (a.IsNamespaceDeclaration)
                    continue;
                // Apart from x:Name, x: attributes such as x:TypeArguments, x:Arguments or
                // x:FactoryMethod are skipped here without effect, while Xamarin.Forms acts on
                // them.
                if (a.Name.Namespace == XNs)
                {
                    if (a.Name.LocalName == "Name")
                        Register(a.Value, obj);
                    continue;
                }
                var name = a.Name.LocalName;
                var dot = name.LastIndexOf('.');
                if (dot < 0)
                    SetMember(obj, name, a.Value);
                else
                {
                    var ns = a.Name.Namespace == XNamespace.None ? el.Name.Namespace : a.Name.Namespace;
                    SetAttached(obj, ResolveType(ns, name.Substring(0, dot)), name.Substring(dot + 1), a.Value);
                }
            }
            var content = new List<XElement>();
            foreach (var c in children)
            {
                if (!c.Name.LocalName.Contains('.'))
                    content.Add(c);
                else if (!c.Name.LocalName.EndsWith(".Resources"))
                    SetPropertyElement(obj, c);
            }
            if (content.Count > 0)
                SetContent(obj, content);
            if (!(obj is ResourceDictionary))
                resources.RemoveRange(mark, resources.Count - mark);
        }

        void Register(string name, object obj)
        {
            if (scope.ContainsKey(name))
                throw new XamlParseException("x:Name " + name + " is used twice");
            scope[name] = obj;
            if (obj is Element e && e.StyleId == null)
                e.StyleId = name;
        }

        static PropertyInfo FindClr(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null)
                    return p;
            }
            return null;
        }

        static BindableProperty FindBindable(Type type, string name)
        {
            return type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;
        }

        void SetMember(object obj, string name, string value)
        {
            var type = obj.GetType();
            var ev = type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
            if (ev != null)
            {
                var m = FindHandler(root.GetType(), value)
                    ?? throw new XamlParseException("No method " + value + " on " + root.GetType().Name + " for " + type.Name + "." + name);
                ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, root, m));
                return;
            }
            var prop = FindClr(type, name);
            var bp = FindBindable(type, name);
            if (prop == null && bp == null)
                throw new XamlParseException(type.Name + " has no property " + name);
            Assign(obj, prop, bp, IsMarkup(value) ? Markup(value) : value);
        }

        void SetAttached(object obj, Type owner, string name, string value)
        {
            var bp = FindBindable(owner, name) ?? throw new XamlParseException(owner.Name + " has no attached property " + name);
            Assign(obj, null, bp, IsMarkup(value) ? Markup(value) : value);
        }

        void Assign(object obj, PropertyInfo prop, BindableProperty bp, object value)
        {
            var target = prop?.PropertyType ?? bp.ReturnType;
            if (value is Binding binding && target != typeof(Binding))
            {
                if (bp == null || !(obj is BindableObject bo))
                    throw new XamlParseException(prop.Name + " of " + obj.GetType().Name + " cannot be bound");
                bo.SetBinding(bp, binding);
                return;
            }
            if (!ValueConv.TryTo(value, target, out var converted))
                throw new XamlParseException("Cannot convert \"" + value + "\" to " + target.Name);
            if (prop != null && prop.CanWrite)
                prop.SetValue(obj, converted);
            else if (bp != null)
                ((BindableObject)obj).SetValue(bp, converted);
            else
                throw new XamlParseException(prop.Name + " is read-only");
        }

        static MethodInfo FindHandler(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 2);
                if (m != null)
                    return m;
            }
            return null;
        }

        // <Owner.Property> with the property's value (one element) or its items.
        void SetPropertyElement(object obj, XElement el)
        {
            var local = el.Name.LocalName;
            var name = local.Substring(local.LastIndexOf('.') + 1);
            var prop = FindClr(obj.GetType(), name) ?? throw new XamlParseException(obj.GetType().Name + " has no property " + name);
            SetItems(obj, prop, el.Elements().ToList());
        }

        void SetContent(object obj, List<XElement> items)
        {
            if (obj is ResourceDictionary || obj is IList)
            {
                foreach (var item in items)
                    Add(obj, item);
                return;
            }
            var name = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name
                ?? throw new XamlParseException(obj.GetType().Name + " takes no content");
            SetItems(obj, FindClr(obj.GetType(), name), items);
        }

        // A collection property gets the items added; any other property is set to the one item.
        void SetItems(object obj, PropertyInfo prop, List<XElement> items)
        {
            var current = prop.CanRead ? prop.GetValue(obj) : null;
            var single = items.Count == 1 && prop.CanWrite && items[0].Name.Namespace != XNs
                && prop.PropertyType.IsAssignableFrom(ResolveType(items[0].Name.Namespace, items[0].Name.LocalName));
            if (current is IList && !single)
            {
                foreach (var item in items)
                    Add(current, item);
                return;
            }
            if (items.Count != 1)
                throw new XamlParseException(prop.Name + " of " + obj.GetType().Name + " takes one element");
            Assign(obj, prop, FindBindable(obj.GetType(), prop.Name), Build(items[0]));
        }

        void Add(object collection, XElement item)
        {
            var value = Build(item);
            if (collection is ResourceDictionary rd)
            {
                var key = item.Attribute(XNs + "Key")?.Value ?? throw new XamlParseException("Resource without x:Key");
                rd[key] = value;
            }
            else
                ((IList)collection).Add(value);
        }

        static bool IsMarkup(string s) => s.StartsWith("{");

        // {Binding Path, Mode=TwoWay, Converter={StaticResource k}, StringFormat='{0:N0}'}, {StaticResource k}
        object Markup(string s)
        {
            s = s.Trim();
            if (!s.EndsWith("}"))
                throw new XamlParseException("Bad markup " + s);
            var body = s.Substring(1, s.Length - 2).Trim();
            var space = body.IndexOfAny(new[] { ' ', '\t', '\n', '\r' });
            var name = space < 0 ? body : body.Substring(0, space);
            var positional = new List<object>();
            var named = new Dictionary<string, object>();
            foreach (var arg in Split(space < 0 ? "" : body.Substring(space + 1)))
            {
                var eq = TopLevelIndex(arg, '=');
                if (eq < 0)
                    positional.Add(Value(arg));
                else
                    named[arg.Substring(0, eq).Trim()] = Value(arg.Substring(eq + 1));
            }
            object Arg(string key) => named.TryGetValue(key, out var v) ? v : positional.FirstOrDefault();
            // Only Binding and StaticResource are known, so DynamicResource, x:Static, x:Type,
            // x:Null, TemplateBinding and OnPlatform throw. Binding arguments other than Path,
            // Mode, Converter and StringFormat, such as Source or ConverterParameter, are dropped.
            switch (name)
            {
                case "Binding":
                    var binding = new Binding((string)Arg("Path"));
                    if (named.TryGetValue("Mode", out var mode))
                        binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), (string)mode, true);
                    if (named.TryGetValue("Converter", out var conv))
                        binding.Converter = (IValueConverter)conv;
                    if (named.TryGetValue("StringFormat", out var format))
                        binding.StringFormat = (string)format;
                    return binding;
                case "StaticResource":
                    return Resource((string)Arg("Key"));
            }
            throw new XamlParseException("Unknown markup extension " + name);
        }

        object Value(string raw)
        {
            var v = raw.Trim();
            if (v.Length >= 2 && v[0] == '\'' && v[v.Length - 1] == '\'')
                return v.Substring(1, v.Length - 2);
            return IsMarkup(v) ? Markup(v) : v;
        }

        /// <summary>
        /// Only the dictionaries of enclosing elements in this XAML are searched. Xamarin.Forms
        /// also falls back to Application.Current.Resources.
        /// </summary>
        object Resource(string key)
        {
            for (var i = resources.Count - 1; i >= 0; i--)
                if (resources[i].TryGetValue(key, out var found))
                    return found;
            throw new XamlParseException("StaticResource not found for key " + key);
        }

        static IEnumerable<string> Split(string args)
        {
            var start = 0;
            while (start < args.Length)
            {
                var comma = TopLevelIndex(args.Substring(start), ',');
                var end = comma < 0 ? args.Length : start + comma;
                var arg = args.Substring(start, end - start).Trim();
                if (arg != "")
                    yield return arg;
                start = end + 1;
            }
        }

        // The first `c` outside quotes and braces.
        static int TopLevelIndex(string s, char c)
        {
            var depth = 0;
            var quoted = false;
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '\'')
                    quoted = !quoted;
                else if (quoted)
                    continue;
                else if (s[i] == '{')
                    depth++;
                else if (s[i] == '}')
                    depth--;
                else if (s[i] == c && depth == 0)
                    return i;
            }
            return -1;
        }
    }
}
