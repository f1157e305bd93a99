// Stand-in for part of the Xamarin.Forms package (Xamarin.Forms.Xaml): LoadFromXaml and the runtime XAML loader.
// It finds the XAML embedded in the calling assembly by its root x:Class, then builds the element tree onto the
// existing root object in two passes as Xamarin.Forms does: first every object is created and its x:Name
// registered (so x:Reference may point forward), then attributes, property elements and content are applied.
// Templates are factories that parse their content again at each CreateContent, in a name scope of their own.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Loading an object from XAML starts by finding the embedded resource: each assembly's x:Class
    /// map and each parsed document are built once and cached, keyed by assembly. One loader
    /// instance per load, or per template instantiation, keeps the elements it has created and its
    /// own name scope. It also keeps a stack of the objects being applied, which is searched for
    /// StaticResource lookups and for a Setter's target type. A template factory captures that
    /// stack and chains name lookups back to the loader that made it. The calling assembly sits in
    /// a thread-static field for the length of each load and is restored afterwards.
    /// </summary>
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            if (callingType == null) throw new ArgumentNullException(nameof(callingType));
            var resource = XamlResources.FindByClass(callingType.Assembly, callingType.FullName)
                           ?? throw new XamlParseException($"No embedded XAML resource with x:Class=\"{callingType.FullName}\" in assembly {callingType.Assembly.GetName().Name}");
            XamlLoader.Load(view, callingType.Assembly, resource);
            return view;
        }
    }

    /// <summary>Finds the .xaml files embedded in an assembly, by root x:Class or by a path relative to another file.</summary>
    internal static class XamlResources
    {
        static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> ClassMaps = new ConcurrentDictionary<Assembly, Dictionary<string, string>>();
        static readonly ConcurrentDictionary<(Assembly, string), XDocument> Documents = new ConcurrentDictionary<(Assembly, string), XDocument>();

        static IEnumerable<string> XamlNames(Assembly assembly) =>
            assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase));

        public static string FindByClass(Assembly assembly, string className)
        {
            var map = ClassMaps.GetOrAdd(assembly, asm =>
            {
                var result = new Dictionary<string, string>();
                foreach (var name in XamlNames(asm))
                    using (var reader = XmlReader.Create(asm.GetManifestResourceStream(name)))
                    {
                        reader.MoveToContent();
                        var cls = reader.GetAttribute("Class", XamlLoader.X.NamespaceName);
                        if (cls == null)
                            continue;
                        if (result.ContainsKey(cls))
                            XamlLog.Once("dup:" + cls, $"[xaml] x:Class {cls} is in both {result[cls]} and {name}; using the first");
                        else
                            result[cls] = name;
                    }
                return result;
            });
            return map.TryGetValue(className, out var resource) ? resource : null;
        }

        /// <summary>A path like "Resources/Styles/Global.xaml" matches the resource whose name ends with it (dots for slashes),
        /// preferring the one that shares the longest prefix with the including file.</summary>
        public static string FindByPath(Assembly assembly, string includingResource, string path)
        {
            var segments = new List<string>();
            foreach (var segment in path.Replace('\\', '/').Split('/'))
                if (segment == "..")
                {
                    if (segments.Count > 0) segments.RemoveAt(segments.Count - 1);
                }
                else if (segment != "." && segment != "")
                    segments.Add(segment);
            var suffix = string.Join(".", segments);
            string Normal(string n) => n.Replace('/', '.').Replace('\\', '.');
            return XamlNames(assembly)
                .Where(n => Normal(n) == suffix || Normal(n).EndsWith("." + suffix, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(n => CommonPrefix(n, includingResource ?? ""))
                .FirstOrDefault();
        }

        static int CommonPrefix(string a, string b)
        {
            var i = 0;
            while (i < a.Length && i < b.Length && a[i] == b[i]) i++;
            return i;
        }

        public static XDocument Load(Assembly assembly, string resource) =>
            Documents.GetOrAdd((assembly, resource), key =>
            {
                using (var stream = key.Item1.GetManifestResourceStream(key.Item2))
                    return XDocument.Load(stream, LoadOptions.SetLineInfo);
            });
    }

    internal sealed class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        const string ToolkitNs = "http://xamarin.com/schemas/2020/toolkit";
        static readonly Assembly FormsAssembly = typeof(Element).Assembly;
        static readonly object NoValue = new object();

        static readonly Dictionary<string, Type> XTypes = new Dictionary<string, Type>
        {
            ["Object"] = typeof(object), ["Boolean"] = typeof(bool), ["Char"] = typeof(char), ["String"] = typeof(string), ["Decimal"] = typeof(decimal),
            ["Single"] = typeof(float), ["Double"] = typeof(double), ["Byte"] = typeof(byte), ["Int16"] = typeof(short), ["Int32"] = typeof(int),
            ["Int64"] = typeof(long), ["TimeSpan"] = typeof(TimeSpan), ["Uri"] = typeof(Uri), ["DateTime"] = typeof(DateTime)
        };

        static readonly ConcurrentDictionary<(string, string), Type> TypeCache = new ConcurrentDictionary<(string, string), Type>();
        static readonly ConcurrentDictionary<(Type, string), Member> MemberCache = new ConcurrentDictionary<(Type, string), Member>();

        // The calling assembly of the load in progress resolves clr-namespace without assembly=.
        [ThreadStatic] static Assembly currentAssembly;

        readonly Assembly assembly;
        readonly string file;
        readonly object root;
        readonly INameScope scope;
        readonly XamlLoader outer;
        readonly List<object> parents = new List<object>();
        readonly IReadOnlyList<object> outerParents;
        readonly Dictionary<XElement, object> created = new Dictionary<XElement, object>();
        readonly HashSet<XElement> valueElements = new HashSet<XElement>();
        readonly HashSet<XAttribute> consumed = new HashSet<XAttribute>();

        XamlLoader(Assembly assembly, string file, object root, XamlLoader outer, IReadOnlyList<object> outerParents)
        {
            this.assembly = assembly;
            this.file = file;
            this.root = root;
            this.outer = outer;
            this.outerParents = outerParents ?? Array.Empty<object>();
            scope = new NameScope();
        }

        public static void Load(object root, Assembly assembly, string resource)
        {
            var document = XamlResources.Load(assembly, resource);
            var loader = new XamlLoader(assembly, resource, root, null, null);
            var previous = currentAssembly;
            currentAssembly = assembly;
            try
            {
                if (root is BindableObject bindable)
                    bindable.SetValue(NameScope.NameScopeProperty, loader.scope);
                loader.LoadRoot(document.Root);
            }
            finally
            {
                currentAssembly = previous;
            }
        }

        void LoadRoot(XElement el)
        {
            created[el] = root;
            RegisterName(el, root);
            if (root is ElementTemplate template)
            {
                var content = el.Elements().FirstOrDefault(c => !IsPropertyElement(c));
                ((IDataTemplate)template).LoadTemplate = content == null ? null : Factory(content);
                return;
            }
            CreateAll(el);
            Apply(el, root);
        }

        Exception Error(string message, XElement el, Exception inner = null) =>
            new XamlParseException($"{message} (in {file})", el, inner);

        // ---- pass 1: create the objects and register their names ----

        /// <summary>A template's children are its content, made on demand; a DataTemplateSelector is an ordinary object with properties.</summary>
        static bool IsTemplate(object obj) => obj is ElementTemplate && !(obj is DataTemplateSelector);

        static bool IsPropertyElement(XElement el) => el.Name.LocalName.Contains(".") || el.Name == X + "Arguments";

        void CreateAll(XElement el)
        {
            foreach (var child in el.Elements())
            {
                if (child.Name == X + "Arguments")
                    continue;
                if (IsPropertyElement(child))
                {
                    CreateAll(child);
                    continue;
                }
                var obj = Create(child);
                if (!IsTemplate(obj) && !valueElements.Contains(child))
                    CreateAll(child);
            }
        }

        object Create(XElement el)
        {
            if (created.TryGetValue(el, out var existing))
                return existing;
            object obj;
            if (el.Name == X + "Static" || el.Name == X + "Type" || el.Name == X + "Null")
            {
                var arg = el.Attributes().FirstOrDefault(a => !a.IsNamespaceDeclaration)?.Value ?? el.Value;
                obj = el.Name == X + "Static" ? ResolveStatic(arg, el) : el.Name == X + "Type" ? ResolveTypeName(arg, el) : null;
                valueElements.Add(el);
            }
            else
            {
                var type = ResolveElementType(el);
                if (!el.HasElements && el.Value.Trim().Length > 0 && IsTextValueType(type))
                {
                    obj = XamlValues.FromString(el.Value, type, el);
                    valueElements.Add(el);
                }
                else
                    obj = Construct(type, el);
            }
            created[el] = obj;
            RegisterName(el, obj);
            return obj;
        }

        static bool IsTextValueType(Type type) =>
            type.IsValueType || type == typeof(string) || type == typeof(Uri) || type.GetConstructor(Type.EmptyTypes) == null;

        object Construct(Type type, XElement el)
        {
            try
            {
                var argsEl = el.Element(X + "Arguments");
                if (argsEl != null)
                {
                    var args = argsEl.Elements().Select(a =>
                    {
                        Create(a);
                        CreateAll(a);
                        return Realize(a);
                    }).ToArray();
                    foreach (var ctor in type.GetConstructors())
                    {
                        var ps = ctor.GetParameters();
                        if (ps.Length != args.Length)
                            continue;
                        var converted = new object[args.Length];
                        var ok = true;
                        for (var i = 0; i < args.Length && ok; i++)
                        {
                            converted[i] = args[i];
                            ok = TypeConversion.TryConvert(ref converted[i], ps[i].ParameterType);
                        }
                        if (ok)
                            return ctor.Invoke(converted);
                    }
                    throw Error($"No constructor of {type} takes the x:Arguments given", el);
                }
                if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null)
                    return Activator.CreateInstance(type);
                // Constructor parameters given as attributes, as [Parameter] does (Style TargetType, LinearItemsLayout Orientation...).
                foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
                {
                    var ps = ctor.GetParameters();
                    var attrs = ps.Select(p => el.Attributes().FirstOrDefault(a => a.Name.Namespace == XNamespace.None &&
                        string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
                    if (ps.Length == 0 || attrs.Any(a => a == null))
                        continue;
                    var values = new object[ps.Length];
                    for (var i = 0; i < ps.Length; i++)
                    {
                        var raw = attrs[i].Value;
                        values[i] = IsMarkup(raw) ? EvaluateMarkup(raw, el, null, null) : XamlValues.FromString(raw, ps[i].ParameterType, el);
                        consumed.Add(attrs[i]);
                    }
                    return ctor.Invoke(values);
                }
                throw Error($"Cannot create {type}: no parameterless constructor", el);
            }
            catch (TargetInvocationException e)
            {
                throw Error($"Creating {type} failed: {e.InnerException?.Message}", el, e.InnerException);
            }
        }

        void RegisterName(XElement el, object obj)
        {
            var name = el.Attribute(X + "Name")?.Value;
            if (name == null)
                return;
            if (obj is VisualStateGroup group)
                group.Name = name;
            else if (obj is VisualState state)
                state.Name = name;
            else
                try
                {
                    scope.RegisterName(name, obj);
                }
                catch (ArgumentException e)
                {
                    throw Error(e.Message, el);
                }
        }

        object FindName(string name) => scope.FindByName(name) ?? outer?.FindName(name);

        // ---- templates ----

        Func<object> Factory(XElement content)
        {
            var captured = ((IEnumerable<object>)parents).Reverse().Concat(outerParents).ToList();
            return () =>
            {
                var loader = new XamlLoader(assembly, file, root, this, captured);
                var previous = currentAssembly;
                currentAssembly = assembly;
                try
                {
                    var obj = loader.Create(content);
                    if (obj is BindableObject bindable)
                        bindable.SetValue(NameScope.NameScopeProperty, loader.scope);
                    if (!IsTemplate(obj) && !loader.valueElements.Contains(content))
                        loader.CreateAll(content);
                    return loader.Realize(content);
                }
                finally
                {
                    currentAssembly = previous;
                }
            };
        }

        // ---- pass 2: apply attributes, property elements and content ----

        object Realize(XElement el)
        {
            var obj = Create(el);
            if (valueElements.Contains(el))
                return obj;
            Apply(el, obj);
            return obj is IMarkupExtension extension && obj != root ? extension.ProvideValue(ServiceProvider.Instance) : obj;
        }

        void Apply(XElement el, object obj)
        {
            parents.Add(obj);
            try
            {
                var attributes = el.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace != X && !consumed.Contains(a));
                if (obj is Setter)
                    attributes = attributes.OrderBy(a => a.Name.LocalName == "Property" ? 0 : 1);
                foreach (var attribute in attributes.ToList())
                    ApplyAttribute(obj, el, attribute);

                if (IsTemplate(obj))
                {
                    var content = el.Elements().FirstOrDefault(c => !IsPropertyElement(c));
                    if (content != null)
                        ((IDataTemplate)obj).LoadTemplate = Factory(content);
                    return;
                }

                if (!el.HasElements && el.Value.Trim().Length > 0)
                {
                    var contentMember = ContentMember(obj);
                    if (contentMember != null)
                        SetMember(obj, contentMember, el.Value.Trim(), el);
                }

                foreach (var child in el.Elements())
                {
                    if (child.Name == X + "Arguments")
                        continue;
                    if (IsPropertyElement(child))
                        ApplyPropertyElement(obj, el, child);
                    else
                        AddContent(obj, child);
                }
            }
            catch (XamlParseException e) when (!e.Message.Contains(file))
            {
                throw new XamlParseException($"{e.Message} (in {file})", null, e);
            }
            catch (Exception e) when (!(e is XamlParseException))
            {
                var cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                throw cause is XamlParseException ? cause : Error($"{cause.GetType().Name}: {cause.Message}", el, cause);
            }
            finally
            {
                parents.RemoveAt(parents.Count - 1);
            }
        }

        void ApplyAttribute(object obj, XElement el, XAttribute attribute)
        {
            var name = attribute.Name.LocalName;
            var raw = attribute.Value;
            if (obj is ResourceDictionary dictionary && name == "Source" && attribute.Name.Namespace == XNamespace.None)
            {
                LoadSource(dictionary, raw, el);
                return;
            }
            var member = ResolveMember(obj, el, attribute.Name.Namespace, name);
            if (member == null)
            {
                // An attribute that names no known member is logged and skipped in this stub,
                // unlike Xamarin.Forms, which stops the load with a XamlParseException.
                XamlLog.Once($"attr:{obj.GetType().FullName}.{attribute.Name}", $"[xaml] {file}: skipped unknown attribute {attribute.Name.LocalName} on {obj.GetType().FullName}");
                return;
            }
            if (member.Event != null)
            {
                WireEvent(obj, member.Event, raw, el);
                return;
            }
            object value = raw;
            if (IsMarkup(raw))
                value = EvaluateMarkup(raw, el, obj, member);
            else if (raw.StartsWith("{}", StringComparison.Ordinal))
                value = raw.Substring(2);
            if (value != NoValue)
                SetMember(obj, member, value, el);
        }

        void ApplyPropertyElement(object obj, XElement el, XElement propertyElement)
        {
            var local = propertyElement.Name.LocalName;
            var member = ResolveMember(obj, propertyElement, propertyElement.Name.Namespace, local);
            if (member == null)
            {
                // An unknown property element is logged and skipped here, whereas Xamarin.Forms
                // raises a XamlParseException for it.
                XamlLog.Once($"prop:{obj.GetType().FullName}.{local}", $"[xaml] {file}: skipped unknown property element {local} on {obj.GetType().FullName}");
                return;
            }
            var children = propertyElement.Elements().ToList();
            if (children.Count == 0)
            {
                if (propertyElement.Value.Trim().Length > 0)
                    SetMember(obj, member, propertyElement.Value.Trim(), propertyElement);
                return;
            }
            var existing = member.Get(obj);
            foreach (var child in children)
            {
                var value = Realize(child);
                if (existing is ResourceDictionary dictionary)
                    AddToDictionary(dictionary, child, value);
                else if (children.Count == 1 && (value == null || member.ValueType.IsInstanceOfType(value) || !(existing is IEnumerable) || existing is string))
                    SetMember(obj, member, value, child);
                else if (existing == null || !TryAdd(existing, value))
                    SetMember(obj, member, value, child);
            }
        }

        void AddContent(object obj, XElement child)
        {
            if (obj is ResourceDictionary dictionary)
            {
                AddToDictionary(dictionary, child, Realize(child));
                return;
            }
            var member = ContentMember(obj);
            var value = Realize(child);
            if (member != null)
            {
                var existing = member.Get(obj);
                if (existing is IEnumerable && !(existing is string) && !member.ValueType.IsInstanceOfType(value) && TryAdd(existing, value))
                    return;
                SetMember(obj, member, value, child);
                return;
            }
            if (!TryAdd(obj, value))
                throw Error($"{obj.GetType()} has no content property to take a {value?.GetType()}", child);
        }

        void AddToDictionary(ResourceDictionary dictionary, XElement el, object value)
        {
            var key = el.Attribute(X + "Key")?.Value;
            try
            {
                if (key != null)
                    dictionary.Add(key, value);
                else if (value is Style style)
                    dictionary.Add(style);
                else if (value is ResourceDictionary merged)
                    dictionary.MergedDictionaries.Add(merged);
                else
                    throw Error("Resources in a ResourceDictionary need an x:Key", el);
            }
            catch (ArgumentException e)
            {
                throw Error(e.Message, el);
            }
        }

        static bool TryAdd(object collection, object value)
        {
            if (collection is IList list)
            {
                list.Add(value);
                return true;
            }
            var add = collection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 &&
                                                                          (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            if (add == null)
                return false;
            add.Invoke(collection, new[] { value });
            return true;
        }

        Member ContentMember(object obj)
        {
            var name = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
            return name == null ? null : Member.Find(obj.GetType(), name);
        }

        void LoadSource(ResourceDictionary dictionary, string source, XElement el)
        {
            var resource = XamlResources.FindByPath(assembly, file, source) ?? throw Error($"ResourceDictionary Source \"{source}\" not found among the embedded .xaml files", el);
            var cls = XamlResources.Load(assembly, resource).Root?.Attribute(X + "Class")?.Value;
            var type = cls == null ? null : assembly.GetType(cls);
            ResourceDictionary loaded;
            if (type != null)
                loaded = (ResourceDictionary)Activator.CreateInstance(type);
            else
            {
                loaded = new ResourceDictionary();
                Load(loaded, assembly, resource);
            }
            dictionary.SetSource(new Uri(source, UriKind.RelativeOrAbsolute), loaded);
        }

        void WireEvent(object obj, EventInfo ev, string methodName, XElement el)
        {
            MethodInfo method = null;
            for (var t = root.GetType(); t != null && method == null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == 2);
            var handler = method == null ? null : Delegate.CreateDelegate(ev.EventHandlerType, root, method, false);
            if (handler == null)
                throw Error($"No method {methodName} with correct signature found on type {root.GetType()}", el);
            ev.AddEventHandler(obj, handler);
        }

        // ---- members ----

        /// <summary>A settable thing of an object: a BindableProperty (own or attached), a CLR property, an event, or an attached static setter.</summary>
        internal sealed class Member
        {
            public string Name;
            public Type OwnerType;
            public BindableProperty Property;
            public PropertyInfo Clr;
            public EventInfo Event;
            public MethodInfo StaticSetter;

            public Type ValueType => Clr?.PropertyType ?? Property?.ReturnType ?? StaticSetter?.GetParameters()[1].ParameterType ?? typeof(object);

            public object Get(object obj)
            {
                if (Property != null && obj is BindableObject bindable)
                    return bindable.GetValue(Property);
                return Clr != null && Clr.CanRead ? Clr.GetValue(obj) : null;
            }

            public static Member Find(Type type, string name) =>
                MemberCache.GetOrAdd((type, name), key =>
                {
                    var member = new Member { Name = name, OwnerType = type, Property = FindBindableProperty(type, name) };
                    for (var t = type; t != null && member.Clr == null; t = t.BaseType)
                        member.Clr = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (member.Clr != null && member.Clr.GetIndexParameters().Length > 0)
                        member.Clr = null;
                    member.Event = member.Property == null && member.Clr == null ? type.GetEvent(name) : null;
                    return member.Property == null && member.Clr == null && member.Event == null ? null : member;
                });

            public static Member FindAttached(Type owner, string name) =>
                MemberCache.GetOrAdd((owner, "attached:" + name), key =>
                {
                    var member = new Member { Name = name, OwnerType = owner, Property = FindBindableProperty(owner, name) };
                    member.StaticSetter = owner.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                        .FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2);
                    return member.Property == null && member.StaticSetter == null ? null : member;
                });

            static BindableProperty FindBindableProperty(Type type, string name)
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    var field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                    if (field != null && field.FieldType == typeof(BindableProperty))
                        return (BindableProperty)field.GetValue(null);
                }
                return null;
            }
        }

        Member ResolveMember(object obj, XElement el, XNamespace ns, string name)
        {
            var dot = name.IndexOf('.');
            if (dot < 0)
                return ns == XNamespace.None ? Member.Find(obj.GetType(), name) : null;
            var typeName = name.Substring(0, dot);
            var memberName = name.Substring(dot + 1);
            var owner = TryResolveType(ns == XNamespace.None ? el.GetDefaultNamespace().NamespaceName : ns.NamespaceName, typeName, 0)
                        ?? TryResolveType(ns == XNamespace.None ? el.GetDefaultNamespace().NamespaceName : ns.NamespaceName, typeName, 1);
            if (owner != null && IsInstanceOf(obj, owner) || owner == null && Member.Find(obj.GetType(), memberName) != null)
            {
                if (owner == null)
                    XamlLog.Once($"owner:{typeName}", $"[xaml] {file}: type {typeName} of {name} not found in its xmlns; using {obj.GetType().Name}.{memberName}");
                return Member.Find(obj.GetType(), memberName);
            }
            if (owner == null)
                throw Error($"Type {typeName} not found in xmlns {(ns == XNamespace.None ? el.GetDefaultNamespace() : ns)}", el);
            var attached = Member.FindAttached(owner, memberName);
            if (attached != null || Member.Find(obj.GetType(), memberName) == null)
                return attached;
            XamlLog.Once($"owner:{owner}.{memberName}:{obj.GetType()}", $"[xaml] {file}: {obj.GetType().Name} is no {owner.Name}; {name} set as its own {memberName}");
            return Member.Find(obj.GetType(), memberName);
        }

        static bool IsInstanceOf(object obj, Type type)
        {
            if (!type.IsGenericTypeDefinition)
                return type.IsInstanceOfType(obj);
            for (var t = obj.GetType(); t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == type)
                    return true;
            return false;
        }

        void SetMember(object obj, Member member, object value, XElement el)
        {
            var bindable = obj as BindableObject;
            if (value is BindingBase binding && !member.ValueType.IsInstanceOfType(value) || value is BindingBase && member.Property != null && bindable != null)
            {
                if (member.Property != null && bindable != null)
                    bindable.SetBinding(member.Property, (BindingBase)value);
                else
                    XamlLog.Once($"bind:{obj.GetType()}.{member.Name}", $"[xaml] {file}: {obj.GetType().Name}.{member.Name} is not bindable; binding skipped");
                return;
            }
            if (value is string text)
            {
                if (obj is Setter setter && member.Name == nameof(Setter.Value))
                {
                    setter.Value = setter.Property == null ? text
                        : XamlValues.FromString(text, setter.Property.ReturnType, el, setter.Property.PropertyName, SetterTargetType());
                    return;
                }
                if (obj is Setter propertySetter && member.Name == nameof(Setter.Property))
                {
                    propertySetter.Property = ResolveSetterProperty(text, el);
                    return;
                }
                value = XamlValues.FromString(text, member.ValueType, el, member.Name, obj.GetType());
            }
            else if (!TypeConversion.TryConvert(ref value, member.ValueType))
                throw Error($"Cannot assign a {value?.GetType()} to {obj.GetType().Name}.{member.Name} ({member.ValueType})", el);

            if (member.Property != null && bindable != null && (!member.Property.IsReadOnly || member.Clr?.CanWrite != true))
            {
                if (member.Property.IsReadOnly)
                    XamlLog.Once($"ro:{member.Property}", $"[xaml] {file}: {member.Property} is read-only; skipped");
                else
                    bindable.SetValue(member.Property, value);
            }
            else if (member.Clr != null && member.Clr.CanWrite && member.Clr.SetMethod.IsPublic)
                member.Clr.SetValue(obj, value);
            else if (member.StaticSetter != null)
                member.StaticSetter.Invoke(null, new[] { obj, value });
            else
                XamlLog.Once($"ro:{obj.GetType()}.{member.Name}", $"[xaml] {file}: {obj.GetType().Name}.{member.Name} cannot be set; skipped");
        }

        Type SetterTargetType()
        {
            for (var i = parents.Count - 1; i >= 0; i--)
                switch (parents[i])
                {
                    case Style style: return style.TargetType;
                    case TriggerBase trigger: return trigger.TargetType;
                }
            for (var i = parents.Count - 1; i >= 0; i--)
                if (parents[i] is VisualElement)
                    return parents[i].GetType();
            return typeof(VisualElement);
        }

        BindableProperty ResolveSetterProperty(string name, XElement el)
        {
            var dot = name.IndexOf('.');
            var member = dot < 0
                ? Member.Find(SetterTargetType(), name)
                : Member.FindAttached(ResolveTypeName(name.Substring(0, dot), el), name.Substring(dot + 1));
            if (member?.Property == null)
                XamlLog.Once($"setter:{SetterTargetType()}.{name}", $"[xaml] {file}: Setter Property {name} not found on {SetterTargetType()}; skipped");
            return member?.Property;
        }

        // ---- markup extensions ----

        static bool IsMarkup(string raw) => raw.StartsWith("{", StringComparison.Ordinal) && !raw.StartsWith("{}", StringComparison.Ordinal);

        object EvaluateMarkup(string raw, XElement el, object target, Member member)
        {
            var markup = MarkupParser.Parse(raw) ?? throw Error($"Invalid markup extension {raw}", el);
            object Arg(string key, int position = -1)
            {
                var (text, literal) = markup.Named.TryGetValue(key, out var named) ? named
                    : position >= 0 && position < markup.Positional.Count ? markup.Positional[position] : (null, true);
                return text == null ? null : literal ? text : EvaluateMarkup(text, el, null, null);
            }
            string Text(string key, int position = -1) => (string)Arg(key, position);
            var ns = markup.Prefix == null ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(markup.Prefix)
                     ?? throw Error($"Undeclared xmlns prefix {markup.Prefix} in {raw}", el);
            var builtIn = ns == X || ns.NamespaceName == FormsNs;
            switch (builtIn ? markup.Name : null)
            {
                case "Binding":
                    return new Binding(Text("Path", 0) ?? ".",
                        Arg("Mode") is string mode ? (BindingMode)Enum.Parse(typeof(BindingMode), mode, true) : BindingMode.Default,
                        (IValueConverter)Arg("Converter"), Arg("ConverterParameter"), Text("StringFormat"), Arg("Source"))
                    {
                        TargetNullValue = Arg("TargetNullValue"),
                        FallbackValue = Arg("FallbackValue")
                    };
                case "TemplateBinding":
                    return new TemplateBinding(Text("Path", 0) ?? ".",
                        Arg("Mode") is string templateMode ? (BindingMode)Enum.Parse(typeof(BindingMode), templateMode, true) : BindingMode.Default,
                        (IValueConverter)Arg("Converter"), Arg("ConverterParameter"), Text("StringFormat"));
                case "StaticResource":
                    return FindResource(Text("Key", 0), out var resource) ? resource
                        : throw Error($"StaticResource not found for key {Text("Key", 0)}", el);
                case "DynamicResource":
                    // The resource is looked up once, at load time, and its value is copied in; a
                    // missing key leaves the member unset. Xamarin.Forms instead links the
                    // property to the key, so it picks up the resource when it is added or
                    // replaced later.
                    if (FindResource(Text("Key", 0), out var dynamicResource))
                        return dynamicResource;
                    XamlLog.Once($"dyn:{Text("Key", 0)}", $"[xaml] {file}: DynamicResource {Text("Key", 0)} not found; skipped");
                    return NoValue;
                case "Static":
                    return ResolveStatic(Text("Member", 0), el);
                case "Reference":
                    return FindName(Text("Name", 0)) ?? throw Error($"Can not find the object referenced by `{Text("Name", 0)}`", el);
                case "Type":
                    return ResolveTypeName(Text("TypeName", 0), el);
                case "Null":
                    return null;
                case "OnPlatform":
                    // The Android value, or else Default, is taken whatever platform the app runs
                    // on, unlike Xamarin.Forms, which chooses by Device.RuntimePlatform.
                    return PlatformValue(Arg(Device.Android) ?? Arg("Default"), member, target);
                case "OnIdiom":
                    // The Phone value, or else Default, is taken regardless of the device, unlike
                    // Xamarin.Forms, which chooses by Device.Idiom.
                    return PlatformValue(Arg("Phone") ?? Arg("Default"), member, target);
            }
            // The project's own extensions (Name or NameExtension); a class that is no extension is simply created, as Xamarin.Forms does.
            var type = TryResolveType(ns.NamespaceName, markup.Name + "Extension", 0) ?? TryResolveType(ns.NamespaceName, markup.Name, 0)
                       ?? throw Error($"Markup extension {markup.Name} not found in xmlns {ns}", el);
            var extension = Activator.CreateInstance(type);
            var contentName = type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
            if (contentName != null && markup.Positional.Count > 0)
                SetMember(extension, Member.Find(type, contentName), Arg(contentName, 0), el);
            foreach (var key in markup.Named.Keys)
            {
                var extensionMember = Member.Find(type, key) ?? throw Error($"{type.Name} has no property {key}", el);
                SetMember(extension, extensionMember, Arg(key), el);
            }
            return extension is IMarkupExtension provider ? provider.ProvideValue(ServiceProvider.Instance) : extension;
        }

        object PlatformValue(object value, Member member, object target) =>
            value is string text && member != null && target != null ? XamlValues.FromString(text, member.ValueType, null, member.Name, target.GetType()) : value;

        bool FindResource(string key, out object value)
        {
            for (var i = parents.Count - 1; i >= 0; i--)
                if (TryResources(parents[i], key, out value))
                    return true;
            foreach (var parent in outerParents)
                if (TryResources(parent, key, out value))
                    return true;
            value = null;
            return Application.Current?.ResourcesOrNull?.TryGetValue(key, out value) == true;
        }

        static bool TryResources(object obj, string key, out object value)
        {
            value = null;
            var dictionary = obj as ResourceDictionary ?? (obj as VisualElement)?.ResourcesOrNull ?? (obj as Application)?.ResourcesOrNull;
            return dictionary != null && dictionary.TryGetValue(key, out value);
        }

        static object ResolveStatic(string text, XElement el)
        {
            var dot = text?.LastIndexOf('.') ?? -1;
            if (dot < 0)
                throw new XamlParseException($"x:Static needs Type.Member, got {text}", el);
            var type = ResolveTypeName(text.Substring(0, dot), el);
            var name = text.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(null);
            var property = type.GetProperty(name, flags);
            if (property != null)
                return property.GetValue(null);
            throw new XamlParseException($"x:Static: no static member {name} on {type}", el);
        }

        // ---- types ----

        /// <summary>Resolves "prefix:Name" (or "Name" in the default xmlns) against the xmlns declarations in scope at el.</summary>
        internal static Type ResolveTypeName(string qualified, XElement el)
        {
            qualified = qualified?.Trim() ?? throw new XamlParseException("Missing type name", el);
            var colon = qualified.IndexOf(':');
            var ns = colon < 0 ? el?.GetDefaultNamespace() : el?.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            var name = colon < 0 ? qualified : qualified.Substring(colon + 1);
            if (ns == null)
                ns = colon < 0 ? FormsNs : throw new XamlParseException($"Undeclared xmlns prefix in {qualified}", el);
            return TryResolveType(ns.NamespaceName, name, 0) ?? throw new XamlParseException($"Type {qualified} not found in xmlns {ns.NamespaceName}", el);
        }

        Type ResolveElementType(XElement el)
        {
            var name = el.Name.LocalName;
            var typeArguments = el.Attribute(X + "TypeArguments")?.Value;
            var args = typeArguments?.Split(',').Select(a => ResolveTypeName(a, el)).ToArray() ?? Array.Empty<Type>();
            var type = TryResolveType(el.Name.NamespaceName, name, args.Length);
            if (type == null)
                throw Error($"Type {name} not found in xmlns {el.Name.NamespaceName}", el);
            return args.Length > 0 ? type.MakeGenericType(args) : type;
        }

        static Type TryResolveType(string ns, string name, int genericArity)
        {
            var fullName = genericArity > 0 ? $"{name}`{genericArity}" : name;
            if (ns == X.NamespaceName)
                return genericArity == 0 && XTypes.TryGetValue(name, out var xType) ? xType : null;
            var key = (ns, fullName + (ns.StartsWith("clr-namespace:", StringComparison.Ordinal) && !ns.Contains("assembly=") ? "@" + currentAssembly?.FullName : ""));
            return TypeCache.GetOrAdd(key, _ =>
            {
                if (ns == FormsNs)
                    return new[] { "Xamarin.Forms", "Xamarin.Forms.Shapes" }.Select(n => FormsAssembly.GetType($"{n}.{fullName}")).FirstOrDefault(t => t != null);
                if (ns == ToolkitNs)
                    return LoadAssembly("Xamarin.CommunityToolkit")?.GetExportedTypes()
                        .FirstOrDefault(t => t.Name == fullName && t.Namespace != null && t.Namespace.StartsWith("Xamarin.CommunityToolkit", StringComparison.Ordinal));
                if (!ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                    return null;
                var parts = ns.Substring("clr-namespace:".Length).Split(';');
                var clrNamespace = parts[0].Trim();
                var assemblyName = parts.Skip(1).Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly=", StringComparison.Ordinal))?.Substring("assembly=".Length);
                var assemblies = assemblyName != null ? new[] { LoadAssembly(assemblyName) } : new[] { currentAssembly, FormsAssembly };
                return assemblies.Where(a => a != null).Select(a => a.GetType($"{clrNamespace}.{fullName}")).FirstOrDefault(t => t != null);
            });
        }

        static Assembly LoadAssembly(string name)
        {
            if (name == "mscorlib" || name == "netstandard" || name == "System.Private.CoreLib" || name == "System.Runtime")
                return typeof(object).Assembly;
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null)
                return loaded;
            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException)
            {
                return null;
            }
        }

        /// <summary>The app's own extensions ask for no service, so none is offered.</summary>
        sealed class ServiceProvider : IServiceProvider
        {
            public static readonly ServiceProvider Instance = new ServiceProvider();

            /// <summary>
            /// Every service request gives null in this stub. In Xamarin.Forms, the XAML service
            /// provider offers services such as IProvideValueTarget and IXamlTypeResolver to a
            /// markup extension's ProvideValue.
            /// </summary>
            public object GetService(Type serviceType) => null;
        }
    }

    /// <summary>Parses "{prefix:Name positional, Key=value, Key={nested}, Key='quoted, text'}".</summary>
    internal sealed class MarkupParser
    {
        public string Prefix;
        public string Name;
        // Each value keeps whether it is literal text ('{0:C}' or \{0\} are text) or a nested {extension}.
        public readonly List<(string Text, bool Literal)> Positional = new List<(string, bool)>();
        public readonly Dictionary<string, (string Text, bool Literal)> Named = new Dictionary<string, (string, bool)>();

        public static MarkupParser Parse(string text)
        {
            text = text.Trim();
            if (!text.StartsWith("{", StringComparison.Ordinal) || !text.EndsWith("}", StringComparison.Ordinal))
                return null;
            var inner = text.Substring(1, text.Length - 2).Trim();
            var nameEnd = 0;
            while (nameEnd < inner.Length && !char.IsWhiteSpace(inner[nameEnd]) && inner[nameEnd] != ',')
                nameEnd++;
            var fullName = inner.Substring(0, nameEnd);
            var result = new MarkupParser();
            var colon = fullName.IndexOf(':');
            result.Prefix = colon < 0 ? null : fullName.Substring(0, colon);
            result.Name = colon < 0 ? fullName : fullName.Substring(colon + 1);
            foreach (var arg in SplitArguments(inner.Substring(nameEnd)))
            {
                var eq = TopLevelEquals(arg);
                if (eq < 0)
                    result.Positional.Add(Unquote(arg));
                else
                    result.Named[arg.Substring(0, eq).Trim()] = Unquote(arg.Substring(eq + 1));
            }
            return result;
        }

        static IEnumerable<string> SplitArguments(string text)
        {
            var depth = 0;
            char quote = '\0';
            var current = new System.Text.StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    current.Append(c).Append(text[++i]);
                    continue;
                }
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if ((c == '\'' || c == '"') && current.ToString().Trim().EndsWith("=", StringComparison.Ordinal) || (c == '\'' || c == '"') && current.ToString().Trim().Length == 0)
                    quote = c;
                else if (c == '{') depth++;
                else if (c == '}') depth--;
                else if (c == ',' && depth == 0)
                {
                    if (current.ToString().Trim().Length > 0) yield return current.ToString().Trim();
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            if (current.ToString().Trim().Length > 0)
                yield return current.ToString().Trim();
        }

        static int TopLevelEquals(string arg)
        {
            for (var i = 0; i < arg.Length; i++)
            {
                var c = arg[i];
                if (c == '{' || c == '\'' || c == '"')
                    return -1;
                if (c == '=')
                    return i;
            }
            return -1;
        }

        static (string, bool) Unquote(string value)
        {
            value = value.Trim();
            if (value.Length >= 2 && (value[0] == '\'' || value[0] == '"') && value[value.Length - 1] == value[0])
                value = value.Substring(1, value.Length - 2);
            else if (value.StartsWith("{", StringComparison.Ordinal))
                return (value, false);
            var result = new System.Text.StringBuilder();
            for (var i = 0; i < value.Length; i++)
                result.Append(value[i] == '\\' && i + 1 < value.Length ? value[++i] : value[i]);
            return (result.ToString(), true);
        }
    }
}
