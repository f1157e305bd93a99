// Stand-in for IeuanWalker's CustomSwitch (package IeuanWalker.CustomSwitch, assembly Switch): a ContentView
// switch whose knob is dragged or tapped across a track. Nothing is drawn or dragged here: the switch keeps
// its look-and-feel properties, IsToggled is a two-way bindable property, a tap (its TapGestureRecognizer,
// which a host may run) flips IsToggled when the switch is enabled, and each change of IsToggled ends like
// the package's knob animation: SwitchPanUpdate is raised with the knob settled on the new side
// (Percentage 0, i.e. no travel away from the current state).
using System;
using System.Windows.Input;
using Switch.Enums;
using Switch.Events;
using Xamarin.Forms;

namespace Switch
{
    public class CustomSwitch : ContentView
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
            nameof(IsToggled), typeof(bool), typeof(CustomSwitch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CustomSwitch)b).OnIsToggledChanged());

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(CornerRadius), typeof(CustomSwitch), default(CornerRadius));

        public static readonly BindableProperty KnobColorProperty = BindableProperty.Create(
            nameof(KnobColor), typeof(Color), typeof(CustomSwitch), Color.White);

        public static readonly BindableProperty KnobCornerRadiusProperty = BindableProperty.Create(
            nameof(KnobCornerRadius), typeof(CornerRadius), typeof(CustomSwitch), default(CornerRadius));

        public static readonly BindableProperty KnobHeightProperty = BindableProperty.Create(
            nameof(KnobHeight), typeof(double), typeof(CustomSwitch), -1d);

        public static readonly BindableProperty KnobWidthProperty = BindableProperty.Create(
            nameof(KnobWidth), typeof(double), typeof(CustomSwitch), -1d);

        public static readonly BindableProperty KnobLimitProperty = BindableProperty.Create(
            nameof(KnobLimit), typeof(KnobLimitEnum), typeof(CustomSwitch), KnobLimitEnum.Boundary);

        public static readonly BindableProperty HorizontalKnobMarginProperty = BindableProperty.Create(
            nameof(HorizontalKnobMargin), typeof(double), typeof(CustomSwitch), 0d);

        public static readonly BindableProperty VibrateDurationProperty = BindableProperty.Create(
            nameof(VibrateDuration), typeof(int), typeof(CustomSwitch), 0);

        public event EventHandler<SwitchPanUpdatedEventArgs> SwitchPanUpdate;

        public CustomSwitch()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new TapCommand(this) });
        }

        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        public Color KnobColor { get => (Color)GetValue(KnobColorProperty); set => SetValue(KnobColorProperty, value); }

        public CornerRadius KnobCornerRadius { get => (CornerRadius)GetValue(KnobCornerRadiusProperty); set => SetValue(KnobCornerRadiusProperty, value); }

        public double KnobHeight { get => (double)GetValue(KnobHeightProperty); set => SetValue(KnobHeightProperty, value); }

        public double KnobWidth { get => (double)GetValue(KnobWidthProperty); set => SetValue(KnobWidthProperty, value); }

        public KnobLimitEnum KnobLimit { get => (KnobLimitEnum)GetValue(KnobLimitProperty); set => SetValue(KnobLimitProperty, value); }

        public double HorizontalKnobMargin { get => (double)GetValue(HorizontalKnobMarginProperty); set => SetValue(HorizontalKnobMarginProperty, value); }

        public int VibrateDuration { get => (int)GetValue(VibrateDurationProperty); set => SetValue(VibrateDurationProperty, value); }

        void OnIsToggledChanged() => SwitchPanUpdate?.Invoke(this, new SwitchPanUpdatedEventArgs { IsToggled = IsToggled, Percentage = 0 });

        sealed class TapCommand : ICommand
        {
            readonly CustomSwitch owner;

            public TapCommand(CustomSwitch owner) => this.owner = owner;

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter)
            {
                if (owner.IsEnabled)
                    owner.IsToggled = !owner.IsToggled;
            }
        }
    }
}

namespace Switch.Enums
{
    public enum KnobLimitEnum
    {
        Boundary,
        Centered,
        Max
    }
}

namespace Switch.Events
{
    public class SwitchPanUpdatedEventArgs : EventArgs
    {
        public bool IsToggled { get; set; }

        /// <summary>How far (0-100) the knob has travelled away from the side of the current IsToggled state.</summary>
        public double Percentage { get; set; }
    }
}

namespace Switch.Helpers
{
    public static class ColorAnimationUtil
    {
        /// <summary>The colour at t (0..1) on the straight line from fromColor to toColor.</summary>
        public static Color ColorAnimation(Color fromColor, Color toColor, double t) => Color.FromRgba(
            fromColor.R + t * (toColor.R - fromColor.R),
            fromColor.G + t * (toColor.G - fromColor.G),
            fromColor.B + t * (toColor.B - fromColor.B),
            fromColor.A + t * (toColor.A - fromColor.A));
    }
}
