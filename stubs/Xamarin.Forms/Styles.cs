// Stand-in for part of the Xamarin.Forms package: ResourceDictionary (keys, implicit and class styles, merged
// dictionaries and Source), Style/Setter (setters apply below local values and are removed again when the
// style changes) and the VisualStateManager classes (GoToState records the state).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    /// <summary>
    /// Resource dictionaries raise ValuesChanged when their own values, a merged dictionary or a
    /// loaded Source dictionary change, so an owner can look its styles up again. A lookup searches
    /// this dictionary's own keys first, then the Source dictionary, then the merged dictionaries
    /// from the last added to the first. A style applies its BasedOn chain first and its own
    /// setters after, at style precedence, and unapplies them in the reverse order. A setter whose
    /// value is a VisualStateGroupList copies the groups for each target, so each element keeps its
    /// own current state.
    /// </summary>
    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> merged = new ObservableCollection<ResourceDictionary>();
        ResourceDictionary sourceInstance;

        public ResourceDictionary()
        {
            merged.CollectionChanged += (s, e) =>
            {
                foreach (ResourceDictionary d in e.NewItems ?? Array.Empty<ResourceDictionary>())
                    d.ValuesChanged += OnInnerChanged;
                OnValuesChanged();
            };
        }

        /// <summary>Raised when a value is added or replaced here or in a merged dictionary, so styles are looked up again.</summary>
        internal event EventHandler ValuesChanged;

        void OnInnerChanged(object sender, EventArgs e) => OnValuesChanged();
        void OnValuesChanged() => ValuesChanged?.Invoke(this, EventArgs.Empty);

        public ICollection<ResourceDictionary> MergedDictionaries => merged;

        public Uri Source { get; set; }

        /// <summary>Set by the XAML loader for Source="...": the loaded dictionary's values become this one's.</summary>
        internal void SetSource(Uri source, ResourceDictionary loaded)
        {
            Source = source;
            sourceInstance = loaded;
            loaded.ValuesChanged += OnInnerChanged;
            OnValuesChanged();
        }

        public int Count => inner.Count;
        public bool IsReadOnly => false;
        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;

        public object this[string index]
        {
            get => TryGetValue(index, out var value) ? value : throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            set
            {
                inner[index] = value;
                OnValuesChanged();
            }
        }

        public void Add(string key, object value)
        {
            if (inner.ContainsKey(key))
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            inner.Add(key, value);
            OnValuesChanged();
        }

        /// <summary>An implicit style (keyed by its TargetType) or, with Class set, one of the styles of that class.</summary>
        public void Add(Style style)
        {
            if (string.IsNullOrEmpty(style.Class))
            {
                Add(style.TargetType.FullName, style);
                return;
            }
            var key = Style.StyleClassPrefix + style.Class;
            var classes = inner.TryGetValue(key, out var list) ? (IList<Style>)list : new List<Style>();
            classes.Add(style);
            this[key] = classes;
        }

        public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);

        public bool TryGetValue(string key, out object value)
        {
            if (inner.TryGetValue(key, out value))
                return true;
            if (sourceInstance != null && sourceInstance.TryGetValue(key, out value))
                return true;
            foreach (var dictionary in merged.Reverse())
                if (dictionary.TryGetValue(key, out value))
                    return true;
            value = null;
            return false;
        }

        public bool ContainsKey(string key) => inner.ContainsKey(key);

        public bool Remove(string key)
        {
            var removed = inner.Remove(key);
            if (removed)
                OnValuesChanged();
            return removed;
        }

        public void Clear()
        {
            inner.Clear();
            OnValuesChanged();
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Remove(item.Key);
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        internal const string StyleClassPrefix = "Xamarin.Forms.StyleClass.";

        public Style(Type targetType) => TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));

        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public string Class { get; set; }

        internal bool CanBeAppliedTo(Type type)
        {
            if (TargetType == type)
                return true;
            if (!ApplyToDerivedTypes)
                return false;
            for (var t = type.BaseType; t != null; t = t.BaseType)
                if (t == TargetType)
                    return true;
            return false;
        }

        internal void Apply(BindableObject target)
        {
            BasedOn?.Apply(target);
            foreach (var setter in Setters)
                setter.Apply(target, true);
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var setter in Setters)
                setter.Unapply(target);
            BasedOn?.Unapply(target);
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal void Apply(BindableObject target, bool fromStyle)
        {
            if (Property == null)
                return;
            var value = Value;
            if (value is BindingBase binding)
            {
                target.SetBinding(Property, binding, fromStyle);
                return;
            }
            if (value is string text && Property.ReturnType != typeof(string) && Property.ReturnType != typeof(object))
                value = XamlValues.FromString(text, Property.ReturnType, null, Property.PropertyName, target.GetType());
            if (value is VisualStateGroupList groups)
                value = groups.Clone();
            target.SetValueCore(Property, value, fromStyle ? ValueSource.Style : ValueSource.Local, false);
        }

        internal void Unapply(BindableObject target)
        {
            if (Property != null)
                target.ClearValueCore(Property, true);
        }
    }

    public static class VisualStateManager
    {
        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups", typeof(VisualStateGroupList),
            typeof(VisualElement), null, defaultValueCreator: b => new VisualStateGroupList());

        public static IList<VisualStateGroup> GetVisualStateGroups(VisualElement visualElement) =>
            (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);

        public static void SetVisualStateGroups(VisualElement visualElement, VisualStateGroupList value) =>
            visualElement.SetValue(VisualStateGroupsProperty, value);

        /// <summary>Records the state as the current one of its group; nothing is drawn, so its setters are not applied.</summary>
        public static bool GoToState(VisualElement visualElement, string name)
        {
            foreach (var group in GetVisualStateGroups(visualElement))
            {
                var state = group.States.FirstOrDefault(s => s.Name == name);
                if (state != null)
                {
                    // Xamarin.Forms would at this point unapply the setters of the group's
                    // previous state and apply those of the new state; this stub only switches
                    // CurrentState.
                    group.CurrentState = state;
                    return true;
                }
            }
            return false;
        }
    }

    public class VisualStateGroupList : Collection<VisualStateGroup>
    {
        internal VisualStateGroupList Clone()
        {
            var clone = new VisualStateGroupList();
            foreach (var group in this)
            {
                var copy = new VisualStateGroup { Name = group.Name };
                foreach (var state in group.States)
                    copy.States.Add(state);
                clone.Add(copy);
            }
            return clone;
        }
    }

    [ContentProperty(nameof(States))]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
        public VisualState CurrentState { get; internal set; }
    }

    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }
}
