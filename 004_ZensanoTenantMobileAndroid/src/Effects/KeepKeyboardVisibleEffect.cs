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
            var _platform = (Android.Widget.EditText)Control;

            _platform.SetPadding(0, 0, 0, 0);
            _platform.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Mipmap.send_btn, 0);
            _platform.SetOnTouchListener(new OnDrawableTouchListener());
            _platform.Gravity = Android.Views.GravityFlags.CenterVertical;
        }
        protected override void OnAttached() => ConfigureControl();
        protected override void OnDetached() { }
        
    }
}
