// Stand-in for part of the Xamarin.Forms package: the element tree (Element, Parent, logical children that
// inherit the BindingContext and pick up implicit/class/explicit styles), name scopes and FindByName, effects,
// and the small attributes and helpers the app uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Setting Parent, directly or through AddLogicalChild and ElementCollection, hands the
    /// parent's BindingContext down and reapplies styles to the whole subtree. A later
    /// BindingContext change is pushed to each logical child. Resource and style lookup walks up
    /// the Parent chain and then to the Application's resources. Name lookups use the nearest
    /// ancestor that holds a NameScope, and FindByName and RegisterName throw when none does. There
    /// is no renderer, so Effects attach as soon as they are added.
    /// </summary>
    public abstract class Element : BindableObject, INameScope
    {
        readonly List<Element> logicalChildren = new List<Element>();
        Element parent;
        List<Style> appliedStyles = new List<Style>();
        IList<Effect> effects;

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value)
                    return;
                OnPropertyChanging();
                parent = value;
                if (value != null)
                    SetInheritedBindingContext(this, value.BindingContext);
                ApplyStylesDeep();
                ParentSet?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged();
                OnParentSet();
            }
        }

        public string ClassId { get; set; }

        public ReadOnlyCollection<Element> LogicalChildren
        {
            get
            {
                lock (logicalChildren)
                    return new ReadOnlyCollection<Element>(logicalChildren.ToList());
            }
        }

        public IList<Effect> Effects => effects ?? (effects = new EffectCollection(this));

        /// <summary>Raised after Parent changed (used by TemplateBinding to find its templated parent).</summary>
        internal event EventHandler ParentSet;

        protected virtual void OnParentSet()
        {
        }

        internal void AddLogicalChild(Element child)
        {
            if (child == null)
                return;
            lock (logicalChildren)
                if (!logicalChildren.Contains(child))
                    logicalChildren.Add(child);
            child.Parent = this;
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null)
                return;
            lock (logicalChildren)
                logicalChildren.Remove(child);
            if (child.Parent == this)
                child.Parent = null;
        }

        /// <summary>Hands the new BindingContext down to the children, then raises BindingContextChanged.</summary>
        protected override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren)
                SetInheritedBindingContext(child, BindingContext);
            base.OnBindingContextChanged();
        }

        // ---- resources and styles ----

        internal virtual ResourceDictionary ResourcesOrNull => null;

        /// <summary>Looks a resource up in this element's resources, its parents', then the application's.</summary>
        internal bool TryFindResource(string key, out object value)
        {
            var sawApplication = false;
            for (var e = this; e != null; e = e.Parent)
            {
                sawApplication |= e is Application;
                if (e.ResourcesOrNull != null && e.ResourcesOrNull.TryGetValue(key, out value))
                    return true;
            }
            value = null;
            return !sawApplication && Application.Current?.ResourcesOrNull != null && Application.Current.ResourcesOrNull.TryGetValue(key, out value);
        }

        internal virtual Style ExplicitStyle => null;
        internal virtual IList<string> StyleClasses => null;
        internal virtual bool UsesStyles => false;

        internal void ApplyStylesDeep()
        {
            ApplyStyles();
            foreach (var child in LogicalChildren)
                child.ApplyStylesDeep();
        }

        internal void ApplyStyles()
        {
            if (!UsesStyles)
                return;
            var styles = new List<Style>();
            var type = GetType();
            if (ExplicitStyle == null)
                for (var t = type; t != null && t != typeof(Element); t = t.BaseType)
                    if (TryFindResource(t.FullName, out var found) && found is Style implicitStyle && (t == type || implicitStyle.ApplyToDerivedTypes))
                    {
                        styles.Add(implicitStyle);
                        break;
                    }
            foreach (var styleClass in StyleClasses ?? Array.Empty<string>())
                if (TryFindResource(Style.StyleClassPrefix + styleClass, out var list) && list is IList<Style> classStyles)
                {
                    var match = classStyles.FirstOrDefault(s => s.CanBeAppliedTo(type));
                    if (match != null)
                        styles.Add(match);
                }
            if (ExplicitStyle != null)
                styles.Add(ExplicitStyle);
            if (styles.SequenceEqual(appliedStyles))
                return;
            foreach (var style in appliedStyles)
                style.Unapply(this);
            appliedStyles = styles;
            foreach (var style in styles)
                style.Apply(this);
        }

        // ---- name scopes ----

        INameScope GetNameScope()
        {
            for (var e = this; e != null; e = e.Parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null)
                    return scope;
            }
            return null;
        }

        object INameScope.FindByName(string name) =>
            (GetNameScope() ?? throw new InvalidOperationException("this element is not in a namescope")).FindByName(name);

        void INameScope.RegisterName(string name, object scopedElement) =>
            (GetNameScope() ?? throw new InvalidOperationException("this element is not in a namescope")).RegisterName(name, scopedElement);

        void INameScope.UnregisterName(string name) => GetNameScope()?.UnregisterName(name);

        sealed class EffectCollection : Collection<Effect>
        {
            readonly Element owner;

            public EffectCollection(Element owner) => this.owner = owner;

            protected override void InsertItem(int index, Effect item)
            {
                base.InsertItem(index, item);
                // Attaches at once without checking IsAttached, so an effect added to a second
                // element is silently moved to it; in Xamarin.Forms attaching waits for the
                // element's platform renderer, and attaching an effect that is already attached
                // throws.
                item.Attach(owner);
            }

            protected override void RemoveItem(int index)
            {
                this[index].Detach();
                base.RemoveItem(index);
            }
        }
    }

    /// <summary>A collection whose items become logical children of its owner (layout children, gestures, spans...).</summary>
    internal class ElementCollection<T> : ObservableCollection<T>
    {
        readonly Element owner;

        public ElementCollection(Element owner) => this.owner = owner;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.AddLogicalChild(item as Element);
        }

        protected override void SetItem(int index, T item)
        {
            owner.RemoveLogicalChild(this[index] as Element);
            base.SetItem(index, item);
            owner.AddLogicalChild(item as Element);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            owner.RemoveLogicalChild(item as Element);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items)
                owner.RemoveLogicalChild(item as Element);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)((INameScope)element).FindByName(name);
    }

    public abstract class Effect
    {
        internal Effect()
        {
        }

        public Element Element { get; private set; }
        public bool IsAttached { get; private set; }
        public string ResolveId { get; internal set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetached()
        {
        }

        internal void Attach(Element element)
        {
            Element = element;
            IsAttached = true;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetached();
            IsAttached = false;
            Element = null;
        }
    }

    /// <summary>A platform-independent effect that names the platform effect; there is no platform here, so it resolves to nothing.</summary>
    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId) => ResolveId = effectId;
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportEffectAttribute : Attribute
    {
        public ExportEffectAttribute(Type effectType, string uniqueName)
        {
            EffectType = effectType;
            UniqueName = uniqueName;
        }

        public Type EffectType { get; }
        public string UniqueName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResolutionGroupNameAttribute : Attribute
    {
        public ResolutionGroupNameAttribute(string name) => ShortName = name;

        public string ShortName { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) => Name = name;

        public string Name { get; }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty =
            BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), default(INameScope));

        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null)
                bindable.SetValue(NameScopeProperty, value);
        }

        object INameScope.FindByName(string name) => names.TryGetValue(name, out var value) ? value : null;

        void INameScope.RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name))
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
            names[name] = scopedElement;
        }

        void INameScope.UnregisterName(string name) => names.Remove(name);
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (var item in enumeration)
                action(item);
        }
    }

    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }
}
