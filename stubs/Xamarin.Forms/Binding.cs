// Stand-in for part of the Xamarin.Forms package: Binding, TemplateBinding and the expressions that really move
// values between a source (BindingContext or Source, dotted path with indexers) and a BindableProperty, one way or
// two way, over INotifyPropertyChanged, with converters, StringFormat, FallbackValue and TargetNullValue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        internal BindingBase()
        {
        }

        /// <summary>
        /// These setters take a change at any time, and Mode takes any value, even one outside the
        /// enum. Xamarin.Forms throws InvalidOperationException when a binding that is already
        /// applied is changed, and ArgumentException for an undefined mode.
        /// </summary>
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }

        internal abstract BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property);

        internal virtual object GetSourceValue(object value, Type targetPropertyType)
        {
            if (value == null && TargetNullValue != null)
                return TargetNullValue;
            if (StringFormat != null)
                return string.Format(StringFormat, value);
            return value;
        }

        internal virtual object GetTargetValue(object value, Type sourcePropertyType) => value;
    }

    public sealed class Binding : BindingBase
    {
        public static readonly object DoNothing = new object();

        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            // A null or blank path is stored here and parses to no parts, so the expression yields
            // its source itself and UpdateSource does nothing. The Xamarin.Forms constructor
            // throws ArgumentNullException for null and ArgumentException for an empty or
            // whitespace path.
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

        internal override BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property) =>
            new BindingExpression(this, target, property);

        internal override object GetSourceValue(object value, Type targetPropertyType)
        {
            if (Converter != null)
                value = Converter.Convert(value, targetPropertyType, ConverterParameter, CultureInfo.CurrentUICulture);
            return base.GetSourceValue(value, targetPropertyType);
        }

        internal override object GetTargetValue(object value, Type sourcePropertyType) =>
            Converter != null ? Converter.ConvertBack(value, sourcePropertyType, ConverterParameter, CultureInfo.CurrentUICulture) : value;
    }

    /// <summary>Binds to a property of the templated parent (the TemplatedView or TemplatedPage whose ControlTemplate made the target).</summary>
    public class TemplateBinding : BindingBase
    {
        public TemplateBinding()
        {
        }

        public TemplateBinding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        internal override BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property) =>
            new TemplateBindingExpression(this, target, property);
    }

    internal abstract class BindingExpressionBase
    {
        protected BindingExpressionBase(BindingBase binding, BindableObject target, BindableProperty property)
        {
            BindingBase = binding;
            Target = target;
            Property = property;
        }

        public BindingBase BindingBase { get; }
        public BindableObject Target { get; }
        public BindableProperty Property { get; }
        public virtual bool Applying { get; protected set; }
        public BindingMode RealizedMode => BindingBase.Mode == BindingMode.Default ? Property.DefaultBindingMode : BindingBase.Mode;

        public abstract void Apply();
        public abstract void Unapply();
        public abstract void UpdateSource(object value);
    }

    internal sealed class BindingExpression : BindingExpressionBase
    {
        sealed class Part
        {
            public string Name;
            public bool IsIndexer;
        }

        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> PropertyCache = new ConcurrentDictionary<(Type, string), PropertyInfo>();

        readonly Binding binding;
        readonly List<Part> parts = new List<Part>();
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        readonly object gate = new object();
        object source;
        bool applied;

        public BindingExpression(Binding binding, BindableObject target, BindableProperty property) : base(binding, target, property)
        {
            this.binding = binding;
            ParsePath(binding.Path);
        }

        void ParsePath(string path)
        {
            path = path?.Trim() ?? "";
            var token = "";
            for (var i = 0; i < path.Length; i++)
            {
                var c = path[i];
                if (c == '.' || c == '[')
                {
                    if (token.Trim().Length > 0)
                        parts.Add(new Part { Name = token.Trim() });
                    token = "";
                    if (c == '[')
                    {
                        var end = path.IndexOf(']', i);
                        if (end < 0) throw new FormatException($"Binding path \"{path}\": missing ]");
                        parts.Add(new Part { Name = path.Substring(i + 1, end - i - 1).Trim(), IsIndexer = true });
                        i = end;
                    }
                }
                else
                    token += c;
            }
            if (token.Trim().Length > 0)
                parts.Add(new Part { Name = token.Trim() });
        }

        public override void Apply()
        {
            lock (gate)
            {
                applied = true;
                source = binding.Source ?? (Property == BindableObject.BindingContextProperty ? Target.InheritedBindingContext : Target.BindingContext);
                var mode = RealizedMode;
                var found = Walk(mode != BindingMode.OneTime, out var value, out _);
                if (mode == BindingMode.OneWayToSource)
                {
                    UpdateSource(Target.GetValue(Property));
                    return;
                }
                PushToTarget(found, value);
            }
        }

        void Refresh()
        {
            lock (gate)
            {
                if (!applied || Applying)
                    return;
                var found = Walk(true, out var value, out _);
                if (RealizedMode != BindingMode.OneWayToSource)
                    PushToTarget(found, value);
            }
        }

        public override void Unapply()
        {
            lock (gate)
            {
                applied = false;
                Unsubscribe();
            }
        }

        void Unsubscribe()
        {
            foreach (var (npc, handler) in subscriptions)
                npc.PropertyChanged -= handler;
            subscriptions.Clear();
        }

        /// <summary>Walks the path from the source; with subscribe, listens for changes of every step on the way.</summary>
        bool Walk(bool subscribe, out object value, out object owner)
        {
            Unsubscribe();
            object current = source;
            owner = null;
            value = null;
            for (var i = 0; i < parts.Count; i++)
            {
                if (current == null)
                    return false;
                var part = parts[i];
                if (subscribe && current is INotifyPropertyChanged npc)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (Matches(part, e.PropertyName))
                            Refresh();
                    };
                    npc.PropertyChanged += handler;
                    subscriptions.Add((npc, handler));
                }
                owner = current;
                if (!TryGetPart(current, part, out current))
                    return false;
            }
            value = current;
            return true;
        }

        static bool Matches(Part part, string name) =>
            string.IsNullOrEmpty(name) || (part.IsIndexer ? name == "Item[]" || name == "Item" || name == $"Item[{part.Name}]" : name == part.Name);

        void PushToTarget(bool found, object raw)
        {
            object value;
            if (found)
                value = binding.GetSourceValue(raw, Property.ReturnType);
            else
                value = binding.FallbackValue ?? (Property.DefaultValueCreator != null ? Property.DefaultValueCreator(Target) : Property.DefaultValue);
            if (value == Binding.DoNothing)
                return;
            if (!TypeConversion.TryConvert(ref value, Property.ReturnType))
            {
                XamlLog.Once($"binding:{Property}:{binding.Path}", $"[forms] binding {binding.Path}: cannot convert {value} to {Property.ReturnType} for {Property}");
                return;
            }
            Applying = true;
            try
            {
                Target.SetValueCore(Property, value, ValueSource.Local, true);
            }
            finally
            {
                Applying = false;
            }
        }

        public override void UpdateSource(object value)
        {
            lock (gate)
            {
                if (parts.Count == 0)
                    return;
                Applying = true;
                try
                {
                    object owner = source;
                    for (var i = 0; i < parts.Count - 1; i++)
                        if (owner == null || !TryGetPart(owner, parts[i], out owner))
                            return;
                    if (owner == null)
                        return;
                    var last = parts[parts.Count - 1];
                    var info = FindMember(owner.GetType(), last);
                    if (info == null || !info.CanWrite)
                        return;
                    var converted = binding.GetTargetValue(value, info.PropertyType);
                    if (converted == Binding.DoNothing || !TypeConversion.TryConvert(ref converted, info.PropertyType))
                        return;
                    if (last.IsIndexer)
                        info.SetValue(owner, converted, new[] { IndexKey(info, last.Name) });
                    else
                        info.SetValue(owner, converted);
                }
                finally
                {
                    Applying = false;
                }
            }
        }

        static bool TryGetPart(object obj, Part part, out object value)
        {
            value = null;
            try
            {
                if (part.IsIndexer && obj is Array array)
                {
                    value = array.GetValue(int.Parse(part.Name, CultureInfo.InvariantCulture));
                    return true;
                }
                var info = FindMember(obj.GetType(), part);
                if (info == null || !info.CanRead)
                {
                    XamlLog.Once($"path:{obj.GetType()}:{part.Name}", $"[forms] binding: property \"{part.Name}\" not found on {obj.GetType()}");
                    return false;
                }
                value = part.IsIndexer ? info.GetValue(obj, new[] { IndexKey(info, part.Name) }) : info.GetValue(obj);
                return true;
            }
            catch (Exception e) when (e is TargetInvocationException || e is ArgumentException || e is FormatException || e is KeyNotFoundException)
            {
                return false;
            }
        }

        static object IndexKey(PropertyInfo indexer, string key)
        {
            object value = key;
            TypeConversion.TryConvert(ref value, indexer.GetIndexParameters()[0].ParameterType);
            return value;
        }

        static PropertyInfo FindMember(Type type, Part part) =>
            PropertyCache.GetOrAdd((type, (part.IsIndexer ? "[]" : "") + part.Name), _ =>
            {
                if (part.IsIndexer)
                {
                    var indexers = type.GetProperties().Where(p => p.GetIndexParameters().Length == 1).ToList();
                    return indexers.FirstOrDefault(p => p.GetIndexParameters()[0].ParameterType == typeof(string) && !int.TryParse(part.Name, out var unused))
                           ?? indexers.FirstOrDefault(p => p.GetIndexParameters()[0].ParameterType == typeof(int))
                           ?? indexers.FirstOrDefault();
                }
                for (var t = type; t != null; t = t.BaseType)
                {
                    var p = t.GetProperty(part.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (p != null && p.GetIndexParameters().Length == 0)
                        return p;
                }
                return type.GetInterfaces().Select(i => i.GetProperty(part.Name)).FirstOrDefault(p => p != null);
            });
    }

    /// <summary>Waits until the target sits inside a control template, then binds to the templated parent.</summary>
    internal sealed class TemplateBindingExpression : BindingExpressionBase
    {
        readonly TemplateBinding binding;
        BindingExpression inner;
        Element watched;

        public TemplateBindingExpression(TemplateBinding binding, BindableObject target, BindableProperty property) : base(binding, target, property) =>
            this.binding = binding;

        public override bool Applying => inner?.Applying ?? false;

        public override void Apply()
        {
            if (inner != null)
            {
                inner.Apply();
                return;
            }
            var templatedParent = FindTemplatedParent(out var top);
            if (templatedParent == null)
            {
                Watch(top);
                return;
            }
            Watch(null);
            var b = new Binding(binding.Path, binding.Mode, binding.Converter, binding.ConverterParameter, binding.StringFormat, templatedParent)
            {
                TargetNullValue = binding.TargetNullValue,
                FallbackValue = binding.FallbackValue
            };
            inner = new BindingExpression(b, Target, Property);
            inner.Apply();
        }

        Element FindTemplatedParent(out Element top)
        {
            top = Target as Element;
            var previous = top;
            for (var current = previous?.Parent; current != null; previous = current, current = current.Parent)
            {
                top = current;
                if (current is IControlTemplated templated && templated.TemplateRoot == previous)
                    return current;
            }
            return null;
        }

        void Watch(Element element)
        {
            if (watched != null)
                watched.ParentSet -= OnParentSet;
            watched = element;
            if (watched != null)
                watched.ParentSet += OnParentSet;
        }

        void OnParentSet(object sender, EventArgs e) => Apply();

        public override void Unapply()
        {
            Watch(null);
            inner?.Unapply();
            inner = null;
        }

        public override void UpdateSource(object value) => inner?.UpdateSource(value);
    }

    /// <summary>The value conversions bindings and SetValue apply when a value's type differs from the property's.</summary>
    internal static class TypeConversion
    {
        static readonly ConcurrentDictionary<(Type, Type), MethodInfo> Implicits = new ConcurrentDictionary<(Type, Type), MethodInfo>();

        public static bool TryConvert(ref object value, Type to)
        {
            if (value == null)
                return !to.IsValueType || Nullable.GetUnderlyingType(to) != null;
            if (to.IsInstanceOfType(value))
                return true;
            var under = Nullable.GetUnderlyingType(to) ?? to;
            if (under.IsInstanceOfType(value))
                return true;
            var op = FindImplicit(value.GetType(), under);
            if (op != null)
            {
                value = op.Invoke(null, new[] { value });
                return true;
            }
            try
            {
                if (under.IsEnum)
                {
                    if (value is string s)
                        value = Enum.Parse(under, s, true);
                    else
                        value = Enum.ToObject(under, value);
                    return true;
                }
                if (value is string text && (text.EndsWith(".", StringComparison.Ordinal) || text == "-0") &&
                    (under == typeof(double) || under == typeof(float) || under == typeof(decimal)))
                    return false;
                if (value is IConvertible && (under.IsPrimitive || under == typeof(string) || under == typeof(decimal) || under == typeof(DateTime)))
                {
                    value = Convert.ChangeType(value, under, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
            }
            return false;
        }

        static MethodInfo FindImplicit(Type from, Type to) =>
            Implicits.GetOrAdd((from, to), key =>
            {
                foreach (var owner in new[] { key.Item2, key.Item1 })
                    for (var t = owner; t != null; t = t.BaseType)
                        foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                            if (m.Name == "op_Implicit" && key.Item2.IsAssignableFrom(m.ReturnType) &&
                                m.GetParameters()[0].ParameterType.IsAssignableFrom(key.Item1))
                                return m;
                return null;
            });
    }
}
