// Stand-in for part of the Xamarin.Forms package: BindableObject and BindableProperty with a real value
// store (defaults, default-value creators, validate/coerce/changing/changed callbacks, read-only and attached
// properties), bindings per property, and the inherited BindingContext.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);

    public sealed class BindableProperty
    {
        public static readonly object UnsetValue = new object();

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly, bool isAttached)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
            PropertyName = propertyName;
            ReturnType = returnType ?? throw new ArgumentNullException(nameof(returnType));
            // A null declaringType is stored here, and so is a defaultBindingMode outside the
            // BindingMode enum. Xamarin.Forms throws ArgumentNullException for the first and
            // ArgumentException for the second.
            DeclaringType = declaringType;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue) && TypeConversion.TryConvert(ref defaultValue, returnType) == false)
                throw new ArgumentException($"Default value did not match return type of {propertyName}", nameof(defaultValue));
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsReadOnly = isReadOnly;
            IsAttached = isAttached;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }
        internal bool IsAttached { get; }
        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null) =>
            new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, false);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null) =>
            new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, true);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null) =>
            new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode,
                validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, false));

        public static BindablePropertyKey CreateAttachedReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null) =>
            new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode,
                validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, true));

        public override string ToString() => $"{DeclaringType?.Name}.{PropertyName}";
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property) => BindableProperty = property;

        public BindableProperty BindableProperty { get; }
    }

    public class PropertyChangingEventArgs : EventArgs
    {
        public PropertyChangingEventArgs(string propertyName) => PropertyName = propertyName;

        public virtual string PropertyName { get; }
    }

    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);

    /// <summary>Where a stored value came from; a higher source wins over a lower one.</summary>
    internal enum ValueSource { Default, Inherited, Style, Local }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, propertyChanged: (b, o, n) => b.BindingContextChangedInternal());

        internal sealed class Slot
        {
            public object Value;
            public ValueSource Source;
            public BindingExpressionBase Binding;
            public bool BindingFromStyle;
        }

        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();
        object inheritedBindingContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        internal object InheritedBindingContext => inheritedBindingContext;

        Slot FindSlot(BindableProperty property)
        {
            lock (slots)
                return slots.TryGetValue(property, out var slot) ? slot : null;
        }

        Slot GetOrCreateSlot(BindableProperty property)
        {
            lock (slots)
            {
                if (!slots.TryGetValue(property, out var slot))
                    slots[property] = slot = new Slot();
                return slot;
            }
        }

        internal IEnumerable<KeyValuePair<BindableProperty, Slot>> Slots()
        {
            lock (slots)
                return new List<KeyValuePair<BindableProperty, Slot>>(slots);
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            var slot = FindSlot(property);
            if (slot != null && slot.Source != ValueSource.Default)
                return slot.Value;
            if (property.DefaultValueCreator == null)
                return property.DefaultValue;
            slot = GetOrCreateSlot(property);
            if (slot.Value == null && slot.Source == ValueSource.Default)
                slot.Value = property.DefaultValueCreator(this);
            return slot.Value;
        }

        public bool IsSet(BindableProperty property)
        {
            var slot = FindSlot(property);
            return slot != null && slot.Source != ValueSource.Default;
        }

        internal ValueSource GetValueSource(BindableProperty property) => FindSlot(property)?.Source ?? ValueSource.Default;

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (property.IsReadOnly)
                throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            SetValueCore(property, value, ValueSource.Local, false);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value)
        {
            if (propertyKey == null) throw new ArgumentNullException(nameof(propertyKey));
            SetValueCore(propertyKey.BindableProperty, value, ValueSource.Local, false);
        }

        public void ClearValue(BindableProperty property)
        {
            // A null property fails here with NullReferenceException on the IsReadOnly read,
            // unlike Xamarin.Forms, which checks first and throws ArgumentNullException.
            if (property.IsReadOnly)
                throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            ClearValueCore(property, false);
        }

        /// <summary>
        /// A null key gives NullReferenceException in this stub, whereas Xamarin.Forms throws
        /// ArgumentNullException.
        /// </summary>
        public void ClearValue(BindablePropertyKey propertyKey) => ClearValueCore(propertyKey.BindableProperty, false);

        /// <summary>Reverts to the default (or inherited) value; with onlyFromStyle, only a value a style had set.</summary>
        internal void ClearValueCore(BindableProperty property, bool onlyFromStyle)
        {
            var slot = FindSlot(property);
            if (slot == null || slot.Source == ValueSource.Default || (onlyFromStyle && slot.Source != ValueSource.Style))
                return;
            if (onlyFromStyle && slot.BindingFromStyle)
                RemoveBinding(property);
            var old = slot.Value;
            object value;
            if (property == BindingContextProperty && inheritedBindingContext != null)
            {
                value = inheritedBindingContext;
                slot.Source = ValueSource.Inherited;
            }
            else
            {
                slot.Source = ValueSource.Default;
                value = property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue;
            }
            var same = Equals(old, value);
            if (!same)
            {
                property.PropertyChanging?.Invoke(this, old, value);
                OnPropertyChanging(property.PropertyName);
            }
            slot.Value = value;
            if (!same)
            {
                OnPropertyChanged(property.PropertyName);
                property.PropertyChanged?.Invoke(this, old, value);
            }
        }

        internal void SetValueCore(BindableProperty property, object value, ValueSource source, bool fromBinding)
        {
            if (value == BindableProperty.UnsetValue)
            {
                ClearValueCore(property, false);
                return;
            }
            if (!TypeConversion.TryConvert(ref value, property.ReturnType))
            {
                XamlLog.Once($"SetValue:{property}", $"[forms] cannot convert {value} ({value?.GetType()}) to {property.ReturnType} for {property}");
                return;
            }
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            if (property.CoerceValue != null)
                value = property.CoerceValue(this, value);

            var slot = GetOrCreateSlot(property);
            if (source == ValueSource.Style && !fromBinding && (slot.Source == ValueSource.Local || (slot.Binding != null && !slot.BindingFromStyle)))
                return;
            if (source == ValueSource.Inherited && slot.Source > ValueSource.Inherited)
                return;
            if (!fromBinding && source == ValueSource.Local && slot.Binding != null && !slot.Binding.Applying)
            {
                var mode = slot.Binding.RealizedMode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime)
                    RemoveBinding(property);
            }

            var old = GetValue(property);
            var same = Equals(old, value);
            if (!same)
            {
                property.PropertyChanging?.Invoke(this, old, value);
                OnPropertyChanging(property.PropertyName);
            }
            slot.Value = value;
            slot.Source = fromBinding ? (slot.BindingFromStyle ? ValueSource.Style : ValueSource.Local) : source;
            if (!same)
            {
                var binding = slot.Binding;
                if (binding != null && !binding.Applying && !fromBinding &&
                    (binding.RealizedMode == BindingMode.TwoWay || binding.RealizedMode == BindingMode.OneWayToSource))
                    binding.UpdateSource(value);
                OnPropertyChanged(property.PropertyName);
                property.PropertyChanged?.Invoke(this, old, value);
            }
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding) => SetBinding(targetProperty, binding, false);

        internal void SetBinding(BindableProperty targetProperty, BindingBase binding, bool fromStyle)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            var slot = GetOrCreateSlot(targetProperty);
            if (fromStyle && (slot.Source == ValueSource.Local || (slot.Binding != null && !slot.BindingFromStyle)))
                return;
            slot.Binding?.Unapply();
            slot.Binding = binding.CreateExpression(this, targetProperty);
            slot.BindingFromStyle = fromStyle;
            slot.Binding.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var slot = FindSlot(property);
            if (slot?.Binding == null)
                return;
            slot.Binding.Unapply();
            slot.Binding = null;
            slot.BindingFromStyle = false;
        }

        internal BindingExpressionBase GetBinding(BindableProperty property) => FindSlot(property)?.Binding;

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null) return;
            bindable.inheritedBindingContext = value;
            var slot = bindable.FindSlot(BindingContextProperty);
            if (slot?.Binding != null)
            {
                slot.Binding.Apply();
                return;
            }
            if (slot != null && slot.Source == ValueSource.Local)
                return;
            bindable.SetValueCore(BindingContextProperty, value, ValueSource.Inherited, false);
        }

        void BindingContextChangedInternal()
        {
            foreach (var pair in Slots())
                if (pair.Key != BindingContextProperty && pair.Value.Binding != null)
                    pair.Value.Binding.Apply();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) =>
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null) =>
            self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }
}
