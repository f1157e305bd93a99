// Stand-in for part of the Xamarin.Forms package: NavigableElement, VisualElement and View with their bindable
// properties (nothing is drawn: Width/Height stay 0), focus, behaviors, triggers, gesture recognizers (with a
// public SendTapped for hosts and tests), and animations that complete at once.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms.Shapes;

namespace Xamarin.Forms
{
    /// <summary>
    /// NavigableElement applies styles again whenever Style or StyleClass changes, and
    /// VisualElement calls ApplyStylesDeep when its Resources are replaced or report a change.
    /// Behaviors and triggers attach to the owner as they are added to its collections. A
    /// DataTrigger watches its binding through a private attached property for each element and
    /// saves the old values before it applies its setters. Animations call each step with its end
    /// value only, and they call the finished callbacks synchronously.
    /// </summary>
    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement),
            null, propertyChanged: (b, o, n) => ((Element)b).ApplyStyles());

        public static readonly BindableProperty StyleClassProperty = BindableProperty.Create(nameof(StyleClass), typeof(IList<string>),
            typeof(NavigableElement), null, propertyChanged: (b, o, n) => ((Element)b).ApplyStyles());

        INavigation navigation;

        public INavigation Navigation => navigation ?? (navigation = new NavigationProxy(this));

        public Style Style
        {
            get => (Style)GetValue(StyleProperty);
            set => SetValue(StyleProperty, value);
        }

        public IList<string> StyleClass
        {
            get => (IList<string>)GetValue(StyleClassProperty);
            set => SetValue(StyleClassProperty, value);
        }

        internal override Style ExplicitStyle => Style;
        internal override IList<string> StyleClasses => StyleClass;
        internal override bool UsesStyles => true;
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public bool IsFocused { get; }
        public VisualElement VisualElement { get; }
    }

    public class VisualElement : NavigableElement, IAnimatable
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d,
            coerceValue: (b, v) => Math.Min(1, Math.Max(0, (double)v)));
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create(nameof(FlowDirection), typeof(FlowDirection), typeof(VisualElement), FlowDirection.MatchParent);
        public static readonly BindableProperty ClipProperty = BindableProperty.Create(nameof(Clip), typeof(Geometry), typeof(VisualElement), null);
        static readonly BindablePropertyKey IsFocusedPropertyKey = BindableProperty.CreateReadOnly(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty IsFocusedProperty = IsFocusedPropertyKey.BindableProperty;
        /// <summary>
        /// Width and Height default to 0 here and never change, because nothing lays the element
        /// out; in Xamarin.Forms they read -1 until the first layout pass.
        /// </summary>
        static readonly BindablePropertyKey WidthPropertyKey = BindableProperty.CreateReadOnly(nameof(Width), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty WidthProperty = WidthPropertyKey.BindableProperty;
        static readonly BindablePropertyKey HeightPropertyKey = BindableProperty.CreateReadOnly(nameof(Height), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty HeightProperty = HeightPropertyKey.BindableProperty;

        ResourceDictionary resources;
        IList<Behavior> behaviors;
        IList<TriggerBase> triggers;

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        /// <summary>
        /// This event is never raised in this stub, because Width and Height are never set;
        /// Xamarin.Forms raises it after a layout changes the size.
        /// </summary>
        public event EventHandler SizeChanged;

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }
        public Geometry Clip { get => (Geometry)GetValue(ClipProperty); set => SetValue(ClipProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);

        public ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                    Resources = new ResourceDictionary();
                return resources;
            }
            set
            {
                if (resources != null)
                    resources.ValuesChanged -= OnResourcesChanged;
                resources = value;
                if (resources != null)
                    resources.ValuesChanged += OnResourcesChanged;
                ApplyStylesDeep();
            }
        }

        internal override ResourceDictionary ResourcesOrNull => resources;

        void OnResourcesChanged(object sender, EventArgs e) => ApplyStylesDeep();

        public IList<Behavior> Behaviors => behaviors ?? (behaviors = new AttachedCollection<Behavior>(this));

        public IList<TriggerBase> Triggers => triggers ?? (triggers = new AttachedCollection<TriggerBase>(this));

        static WeakReference<VisualElement> focused;

        /// <summary>As on a phone, one element has the focus: focusing this one takes it from the last.</summary>
        public bool Focus()
        {
            // Xamarin.Forms asks the platform renderer for focus and returns false when no
            // renderer handles the request; this stub always takes the focus and returns true.
            if (!IsFocused)
            {
                if (focused != null && focused.TryGetTarget(out var last))
                    last.Unfocus();
                focused = new WeakReference<VisualElement>(this);
                SetValue(IsFocusedPropertyKey, true);
                Focused?.Invoke(this, new FocusEventArgs(this, true));
            }
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused)
                return;
            SetValue(IsFocusedPropertyKey, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        protected virtual void OnSizeAllocated(double width, double height)
        {
        }

        /// <summary>
        /// BatchBegin and BatchCommit are empty here; in Xamarin.Forms they keep a nesting count
        /// and raise a batch-committed notification when the outermost batch ends.
        /// </summary>
        public void BatchBegin()
        {
        }

        public void BatchCommit()
        {
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        readonly ElementCollection<IGestureRecognizer> gestureRecognizers;

        protected internal View() => gestureRecognizers = new ElementCollection<IGestureRecognizer>(this);

        public IList<IGestureRecognizer> GestureRecognizers => gestureRecognizers;

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
    }

    // ---- gestures ----

    public interface IGestureRecognizer : INotifyPropertyChanged
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) => Parameter = parameter;

        public object Parameter { get; }
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);

        public event EventHandler Tapped;

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }

        /// <summary>Taps: runs the Command (if it can execute) and raises Tapped. Internal in Xamarin.Forms; public here so a host or test can tap.</summary>
        public void SendTapped(View sender)
        {
            var command = Command;
            var parameter = CommandParameter;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
            Tapped?.Invoke(sender, new TappedEventArgs(parameter));
        }
    }

    public class GestureElement : Element
    {
        readonly ElementCollection<IGestureRecognizer> gestureRecognizers;

        public GestureElement() => gestureRecognizers = new ElementCollection<IGestureRecognizer>(this);

        public IList<IGestureRecognizer> GestureRecognizers => gestureRecognizers;
    }

    // ---- behaviors and triggers ----

    internal interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    /// <summary>Attaches each item to the owner when added and detaches it when removed.</summary>
    internal sealed class AttachedCollection<T> : ObservableCollection<T> where T : IAttachedObject
    {
        readonly BindableObject owner;

        public AttachedCollection(BindableObject owner) => this.owner = owner;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.AttachTo(owner);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.DetachFrom(owner);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items)
                item.DetachFrom(owner);
        }
    }

    public abstract class Behavior : BindableObject, IAttachedObject
    {
        internal Behavior(Type associatedType) => AssociatedType = associatedType;

        protected Type AssociatedType { get; }

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }

        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            if (!AssociatedType.IsInstanceOfType(bindable))
                throw new InvalidOperationException("bindable not an instance of AssociatedType");
            OnAttachedTo(bindable);
        }

        void IAttachedObject.DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }

    public abstract class TriggerBase : BindableObject, IAttachedObject
    {
        internal TriggerBase(Type targetType) => TargetType = targetType;

        public Type TargetType { get; }

        public IList<Setter> Setters { get; } = new List<Setter>();

        internal abstract void OnAttachedTo(BindableObject bindable);
        internal abstract void OnDetachingFrom(BindableObject bindable);

        void IAttachedObject.AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
        void IAttachedObject.DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
    }

    /// <summary>Applies its setters while the bound value equals Value, and restores the previous values after.</summary>
    [ContentProperty("Setters")]
    public sealed class DataTrigger : TriggerBase
    {
        sealed class State
        {
            public BindableProperty Watch;
            public List<(BindableProperty Property, bool WasSet, object Old)> Saved;
        }

        readonly ConditionalWeakTable<BindableObject, State> states = new ConditionalWeakTable<BindableObject, State>();

        public DataTrigger(Type targetType) : base(targetType)
        {
        }

        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void OnAttachedTo(BindableObject bindable)
        {
            var state = new State();
            state.Watch = BindableProperty.CreateAttached("DataTriggerValue", typeof(object), typeof(DataTrigger), null,
                propertyChanged: (b, o, n) => Evaluate(b, state, n));
            states.Add(bindable, state);
            if (Binding != null)
                bindable.SetBinding(state.Watch, Binding);
        }

        internal override void OnDetachingFrom(BindableObject bindable)
        {
            if (!states.TryGetValue(bindable, out var state))
                return;
            bindable.RemoveBinding(state.Watch);
            Evaluate(bindable, state, BindableProperty.UnsetValue);
            states.Remove(bindable);
        }

        void Evaluate(BindableObject target, State state, object value)
        {
            var expected = Value;
            if (value != null && expected != null && !value.GetType().IsInstanceOfType(expected) && expected is string text)
                expected = Xaml.XamlValues.FromString(text, value.GetType(), null);
            var match = value != BindableProperty.UnsetValue && Equals(value, expected);
            if (match && state.Saved == null)
            {
                state.Saved = Setters.Where(s => s.Property != null)
                    .Select(s => (s.Property, target.IsSet(s.Property), target.GetValue(s.Property))).ToList();
                foreach (var setter in Setters)
                    setter.Apply(target, false);
            }
            else if (!match && state.Saved != null)
            {
                foreach (var (property, wasSet, old) in state.Saved)
                    if (wasSet)
                        target.SetValueCore(property, old, ValueSource.Local, true);
                    else
                        target.ClearValueCore(property, false);
                state.Saved = null;
            }
        }
    }

    // ---- animations: nothing is drawn, so an animation runs to its end at once ----

    public interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    public class Easing
    {
        /// <summary>
        /// Only three of the predefined Xamarin.Forms easing curves are present here.
        /// </summary>
        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing SinIn = new Easing(x => 1.0 - Math.Cos(x * Math.PI / 2));
        public static readonly Easing SinOut = new Easing(x => Math.Sin(x * Math.PI / 2));

        readonly Func<double, double> easingFunc;

        public Easing(Func<double, double> easingFunc) => this.easingFunc = easingFunc ?? throw new ArgumentNullException(nameof(easingFunc));

        public double Ease(double v) => easingFunc(v);

        public static implicit operator Easing(Func<double, double> func) => new Easing(func);
    }

    public class Animation
    {
        readonly List<Animation> children = new List<Animation>();
        readonly Action<double> step;
        readonly double end;
        readonly Action finished;

        public Animation()
        {
        }

        /// <summary>
        /// Unlike Xamarin.Forms, start and easing are ignored: the callback is later called once,
        /// with end, not with eased values running from start to end.
        /// </summary>
        public Animation(Action<double> callback, double start = 0, double end = 1, Easing easing = null, Action finished = null)
        {
            step = callback;
            this.end = end;
            this.finished = finished;
        }

        public Animation WithConcurrent(Action<double> callback, double start = 0, double end = 1, Easing easing = null, double beginAt = 0, double finishAt = 1)
        {
            // beginAt, finishAt, start and easing are ignored as well; the child runs to its end
            // right after the parent's own step.
            children.Add(new Animation(callback, start, end, easing));
            return this;
        }

        internal void RunToEnd()
        {
            step?.Invoke(end);
            foreach (var child in children)
                child.RunToEnd();
            finished?.Invoke();
        }
    }

    public static class AnimationExtensions
    {
        static readonly ConditionalWeakTable<IAnimatable, Dictionary<string, Action<double, bool>>> Running =
            new ConditionalWeakTable<IAnimatable, Dictionary<string, Action<double, bool>>>();

        /// <summary>Runs the animation to its end at once; a repeating animation then counts as running until aborted.</summary>
        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            // rate, length and easing are ignored, so every callback runs synchronously before
            // Animate returns; Xamarin.Forms spreads the steps over length milliseconds.
            self.AbortAnimation(name);
            animation.RunToEnd();
            if (repeat != null && repeat())
            {
                lock (Running)
                    Running.GetOrCreateValue(self)[name] = finished;
                return;
            }
            finished?.Invoke(1, false);
        }

        public static bool AbortAnimation(this IAnimatable self, string handle)
        {
            Action<double, bool> finished;
            lock (Running)
            {
                if (!Running.TryGetValue(self, out var running) || !running.TryGetValue(handle, out finished))
                    return false;
                running.Remove(handle);
            }
            finished?.Invoke(1, true);
            return true;
        }

        public static bool AnimationIsRunning(this IAnimatable self, string handle)
        {
            lock (Running)
                return Running.TryGetValue(self, out var running) && running.ContainsKey(handle);
        }
    }
}
