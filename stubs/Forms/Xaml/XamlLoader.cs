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

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }
    }

    [Flags]
    public enum XamlCompilationOptions
    {
        Skip = 1,
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    sealed class XamlLoader
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        static readonly string[] XNs = { "http://schemas.microsoft.com/winfx/2009/xaml", "http://schemas.microsoft.com/winfx/2006/xaml" };
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // The object whose methods handle the events (the page, also for its templates).
        readonly object root;
        readonly Dictionary<string, object> scope = new Dictionary<string, object>();
        readonly Dictionary<string, object> outerScope;
        readonly List<ResourceDictionary> resources;
        readonly List<Action> fixups = new List<Action>();

        sealed class Reference
        {
            public string Name;
        }

        XamlLoader(object root, Dictionary<string, object> outerScope, List<ResourceDictionary> resources)
        {
            this.root = root;
            this.outerScope = outerScope;
            this.resources = resources;
        }

        public static void Load(object view, XElement element)
        {
            var loader = new XamlLoader(view, null, new List<ResourceDictionary>());
            if (view is Element e)
                e.NameScope = loader.scope;
            loader.Fill(view, element);
            loader.fixups.ForEach(f => f());
        }

        static bool IsX(XNamespace ns) => XNs.Contains(ns.NamespaceName);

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
            if (IsX(el.Name.Namespace))
            {
                switch (el.Name.LocalName)
                {
                    case "String":
                        return el.Value;
                    case "Null":
                        return null;
                }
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
            var outer = scope;
            return new DataTemplate(() =>
            {
                var loader = new XamlLoader(root, outer, snapshot.ToList());
                var obj = loader.Build(content);
                if (obj is Element e)
                    e.NameScope = loader.scope;
                loader.fixups.ForEach(f => f());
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
                if (a.IsNamespaceDeclaration || a.Name.Namespace == XNamespace.Xml)
                    continue;
                if (IsX(a.Name.Namespace))
                {
                    if (a.Name.LocalName == "Name")
                        Register(a.Value, obj);
                    continue;
                }
                var name = a.Name.LocalName;
                var dot = name.LastIndexOf('.');
                if (dot < 0)
                    SetMember(obj, name, a.Value, el);
                else
                {
                    var ns = a.Name.Namespace == XNamespace.None ? el.Name.Namespace : a.Name.Namespace;
                    SetAttached(obj, ResolveType(ns, name.Substring(0, dot)), name.Substring(dot + 1), a.Value, el);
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
            var text = el.Nodes().OfType<XText>().Select(t => t.Value).FirstOrDefault(t => t.Trim() != "")?.Trim();
            if (content.Count > 0 || text != null)
                SetContent(obj, content, text, el);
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

        void SetMember(object obj, string name, object value, XElement el)
        {
            var type = obj.GetType();
            var ev = type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
            if (ev != null && value is string handler)
            {
                var m = FindHandler(root.GetType(), handler)
                    ?? throw new XamlParseException("No method " + handler + " on " + root.GetType().Name + " for " + type.Name + "." + name);
                ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, root, m));
                return;
            }
            if (value is string s && IsMarkup(s))
                value = Markup(s, el);
            else if (value is string literal && literal.StartsWith("{}"))
                value = literal.Substring(2);
            var prop = FindClr(type, name);
            var bp = FindBindable(type, name);
            if (prop == null && bp == null)
                throw new XamlParseException(type.Name + " has no property " + name);
            Assign(obj, prop, bp, value);
        }

        void SetAttached(object obj, Type owner, string name, object value, XElement el)
        {
            var bp = FindBindable(owner, name) ?? throw new XamlParseException(owner.Name + " has no attached property " + name);
            if (value is string s && IsMarkup(s))
                value = Markup(s, el);
            Assign(obj, null, bp, value);
        }

        void Assign(object obj, PropertyInfo prop, BindableProperty bp, object value)
        {
            var target = prop?.PropertyType ?? bp.ReturnType;
            if (value is Reference r)
            {
                fixups.Add(() => Assign(obj, prop, bp, Find(r.Name)));
                return;
            }
            if (value is Binding binding && !typeof(BindingBase).IsAssignableFrom(target))
            {
                if (bp == null || !(obj is BindableObject bo))
                    throw new XamlParseException(prop.Name + " of " + obj.GetType().Name + " cannot be bound");
                if (binding.Source is Reference source)
                    fixups.Add(() =>
                    {
                        binding.Source = Find(source.Name);
                        bo.SetBinding(bp, binding);
                    });
                else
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

        object Find(string name)
        {
            if (scope.TryGetValue(name, out var found) || outerScope != null && outerScope.TryGetValue(name, out found))
                return found;
            throw new XamlParseException("x:Reference " + name + " not found");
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

        void SetPropertyElement(object obj, XElement el)
        {
            var local = el.Name.LocalName;
            var name = local.Substring(local.LastIndexOf('.') + 1);
            var prop = FindClr(obj.GetType(), name);
            var items = el.Elements().ToList();
            if (prop == null)
            {
                var owner = ResolveType(el.Name.Namespace, local.Substring(0, local.LastIndexOf('.')));
                SetAttached(obj, owner, name, items.Count > 0 ? Build(items[0]) : el.Value.Trim(), el);
                return;
            }
            if (items.Count == 0)
            {
                SetMember(obj, name, el.Value.Trim(), el);
                return;
            }
            SetItems(obj, prop, items, el);
        }

        void SetContent(object obj, List<XElement> items, string text, XElement el)
        {
            if (obj is ResourceDictionary || obj is IList)
            {
                foreach (var item in items)
                    Add(obj, item);
                return;
            }
            var name = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name
                ?? throw new XamlParseException(obj.GetType().Name + " takes no content");
            if (items.Count == 0)
                SetMember(obj, name, text, el);
            else
                SetItems(obj, FindClr(obj.GetType(), name), items, el);
        }

        // A collection property gets the items added; any other property is set to the one item.
        void SetItems(object obj, PropertyInfo prop, List<XElement> items, XElement el)
        {
            var current = prop.CanRead ? prop.GetValue(obj) : null;
            var single = items.Count == 1 && prop.CanWrite && !IsX(items[0].Name.Namespace)
                && prop.PropertyType.IsAssignableFrom(ResolveType(items[0].Name.Namespace, items[0].Name.LocalName));
            if ((current is IList || current is ResourceDictionary) && !single)
            {
                if (current is ResourceDictionary rd && !resources.Contains(rd))
                    resources.Add(rd);
                foreach (var item in items)
                    Add(current, item);
                return;
            }
            if (items.Count != 1)
                throw new XamlParseException(prop.Name + " of " + obj.GetType().Name + " takes one element");
            var value = typeof(DataTemplate).IsAssignableFrom(prop.PropertyType) && !typeof(DataTemplate).IsAssignableFrom(ResolveType(items[0].Name.Namespace, items[0].Name.LocalName))
                ? Template(items[0])
                : Build(items[0]);
            Assign(obj, prop, FindBindable(obj.GetType(), prop.Name), value);
        }

        void Add(object collection, XElement item)
        {
            var value = Build(item);
            if (collection is ResourceDictionary rd)
            {
                var key = item.Attributes().FirstOrDefault(a => IsX(a.Name.Namespace) && a.Name.LocalName == "Key")?.Value
                    ?? throw new XamlParseException("Resource without x:Key");
                rd[key] = value;
            }
            else
                ((IList)collection).Add(value);
        }

        static bool IsMarkup(string s) => s.StartsWith("{") && !s.StartsWith("{}");

        // {Binding Path, Converter={StaticResource k}, StringFormat='{0:N0}'}, {StaticResource k},
        // {x:Static ns:Type.Member}, {x:Reference name}, {x:Null}
        object Markup(string s, XElement el)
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
                    positional.Add(Value(arg, el));
                else
                    named[arg.Substring(0, eq).Trim()] = Value(arg.Substring(eq + 1), el);
            }
            object Arg(string key) => named.TryGetValue(key, out var v) ? v : positional.FirstOrDefault();
            var colon = name.IndexOf(':');
            var ns = colon < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(name.Substring(0, colon));
            var local = colon < 0 ? name : name.Substring(colon + 1);
            if (IsX(ns))
            {
                switch (local)
                {
                    case "Null":
                        return null;
                    case "Reference":
                        return new Reference { Name = (string)Arg("Name") };
                    case "Static":
                        return Static((string)Arg("Member"), el);
                }
            }
            switch (local)
            {
                case "Binding":
                    var binding = new Binding((string)Arg("Path"));
                    if (named.TryGetValue("Mode", out var mode))
                        binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), (string)mode, true);
                    if (named.TryGetValue("Converter", out var conv))
                        binding.Converter = (IValueConverter)conv;
                    if (named.TryGetValue("ConverterParameter", out var param))
                        binding.ConverterParameter = param;
                    if (named.TryGetValue("StringFormat", out var format))
                        binding.StringFormat = (string)format;
                    if (named.TryGetValue("Source", out var source))
                        binding.Source = source;
                    return binding;
                case "StaticResource":
                    return Resource((string)Arg("Key"));
                case "Reference":
                    return new Reference { Name = (string)Arg("Name") };
            }
            throw new XamlParseException("Unknown markup extension " + name);
        }

        object Value(string raw, XElement el)
        {
            var v = raw.Trim();
            if (v.Length >= 2 && v[0] == '\'' && v[v.Length - 1] == '\'')
                v = v.Substring(1, v.Length - 2);
            else if (IsMarkup(v) && v.Length > 1 && !char.IsDigit(v[1]))
                return Markup(v, el);
            return v.StartsWith("{}") ? v.Substring(2) : v;
        }

        object Resource(string key)
        {
            for (var i = resources.Count - 1; i >= 0; i--)
                if (resources[i].TryGetValue(key, out var found))
                    return found;
            var app = Application.Current;
            if (app != null && app.Resources.TryGetValue(key, out var appValue))
                return appValue;
            throw new XamlParseException("StaticResource not found for key " + key);
        }

        object Static(string member, XElement el)
        {
            var colon = member.IndexOf(':');
            var ns = colon < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(member.Substring(0, colon));
            var path = member.Substring(colon + 1);
            var dot = path.LastIndexOf('.');
            var type = ResolveType(ns, path.Substring(0, dot));
            var name = path.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(null);
            var prop = type.GetProperty(name, flags) ?? throw new XamlParseException("x:Static " + member + " not found");
            return prop.GetValue(null);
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
