/*
 * Once attached to an Android text entry, the effect removes its padding, places a send icon at
 * the end edge and centres the text vertically. It also installs OnDrawableTouchListener, which
 * turns taps on that icon into a send action.
 */
using Android.Views.InputMethods;
using Zensano.Tenant.Mobile.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("Casapp")]
[assembly: ExportEffect(typeof(KeepKeyboardVisibleEffect), nameof(KeepKeyboardVisibleEffect))]
namespace Zensano.Tenant.Mobile.Droid.Effects
{
    public class KeepKeyboardVisibleEffect : PlatformEffect
    {
        private void ConfigureControl()
        {
            // The cast requires the effect to sit on an EditText-based control; any other control
            // makes it throw.
            var editText = (Android.Widget.EditText)Control;

            editText.SetPadding(0, 0, 0, 0);
            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Mipmap.send_btn, 0);
            editText.SetOnTouchListener(new OnDrawableTouchListener());
            editText.Gravity = Android.Views.GravityFlags.CenterVertical;
        }
        protected override void OnAttached() => ConfigureControl();
        /// <summary>
        /// Nothing is undone on detach, so the padding, icon and listener stay on the control.
        /// </summary>
        protected override void OnDetached() { }
        
    }
}
