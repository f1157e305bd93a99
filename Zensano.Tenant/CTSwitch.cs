/*
 * Sets up a compact pill-shaped switch with fixed track and knob sizes, and while the knob is
 * dragged it blends the background between grey and blue according to how far the drag has gone.
 */
using Switch;
using Switch.Enums;
using Switch.Events;
using Switch.Helpers;

using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class CTSwitch : CustomSwitch
    {
        public CTSwitch()
        {
            CornerRadius = 11;
            HeightRequest = 22;
            HorizontalKnobMargin = 1.25;
            KnobColor = Colors.White;
            KnobCornerRadius = 10;
            KnobHeight = 20;
            KnobLimit = KnobLimitEnum.Boundary;
            KnobWidth = 20;
            WidthRequest = 38;
            VibrateDuration = 0;

            this.SwitchPanUpdate += (object? sender, SwitchPanUpdatedEventArgs e) =>
            {
                var startColor = IsToggled ? Colors.SplashScreenBlue : Colors.FormBorderGrey;
                var endColor = IsToggled ? Colors.FormBorderGrey : Colors.SplashScreenBlue;
                // Scales the percentage to a fraction, so a value of 50 gives 0.5, a colour
                // halfway between the start and end colours.
                var translationValue = e.Percentage * (0.01);

                BackgroundColor = ColorAnimationUtil.ColorAnimation(startColor, endColor, translationValue);
            };
        }
    }
}
