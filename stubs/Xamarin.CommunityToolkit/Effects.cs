// Stand-in for the Effects part of Xamarin.CommunityToolkit (package Xamarin.CommunityToolkit): the
// TouchEffect long-press attached properties and IconTintColorEffect.TintColor. Nothing is touched or
// tinted here: the properties keep their values on the element (bindings work as usual), and a host that
// stands in for a resident's finger calls TouchEffect.SendLongPress(element), which runs the element's
// LongPressCommand with its LongPressCommandParameter, as a long press would.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public class TouchEffect : RoutingEffect
    {
        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.CreateAttached(
            "LongPressCommand", typeof(ICommand), typeof(TouchEffect), default(ICommand));

        public static readonly BindableProperty LongPressCommandParameterProperty = BindableProperty.CreateAttached(
            "LongPressCommandParameter", typeof(object), typeof(TouchEffect), null);

        public static readonly BindableProperty LongPressDurationProperty = BindableProperty.CreateAttached(
            "LongPressDuration", typeof(int), typeof(TouchEffect), 500);

        public TouchEffect() : base("Xamarin.CommunityToolkit.TouchEffect")
        {
        }

        public static ICommand GetLongPressCommand(BindableObject bindable) => (ICommand)bindable.GetValue(LongPressCommandProperty);

        public static void SetLongPressCommand(BindableObject bindable, ICommand value) => bindable.SetValue(LongPressCommandProperty, value);

        public static object GetLongPressCommandParameter(BindableObject bindable) => bindable.GetValue(LongPressCommandParameterProperty);

        public static void SetLongPressCommandParameter(BindableObject bindable, object value) => bindable.SetValue(LongPressCommandParameterProperty, value);

        public static int GetLongPressDuration(BindableObject bindable) => (int)bindable.GetValue(LongPressDurationProperty);

        public static void SetLongPressDuration(BindableObject bindable, int value) => bindable.SetValue(LongPressDurationProperty, value);

        /// <summary>
        /// Host helper (not in the package): performs a long press on the element — runs its LongPressCommand
        /// with its LongPressCommandParameter when the command can execute and the element is enabled.
        /// Returns whether the command ran.
        /// </summary>
        public static bool SendLongPress(BindableObject element)
        {
            if (element is VisualElement visual && !visual.IsEnabled)
                return false;
            var command = GetLongPressCommand(element);
            var parameter = GetLongPressCommandParameter(element);
            if (command == null || !command.CanExecute(parameter))
                return false;
            command.Execute(parameter);
            return true;
        }
    }

    public static class IconTintColorEffect
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.CreateAttached(
            "TintColor", typeof(Color), typeof(IconTintColorEffect), default(Color));

        public static Color GetTintColor(BindableObject element) => (Color)element.GetValue(TintColorProperty);

        public static void SetTintColor(BindableObject element, Color value) => element.SetValue(TintColorProperty, value);
    }
}
