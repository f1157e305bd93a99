/*
 * Renders every Xamarin.Forms Switch in the app. The thumb gets a white multiply filter once, when
 * the native control is created. The track is tinted by toggle state, with one app colour when on
 * and another when off.
 */
using Android.Content;
using Android.Graphics;
using Zensano.Tenant.Mobile.Droid.Renderers;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Switch), typeof(CTSwitchRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
    public class CTSwitchRenderer : Xamarin.Forms.Platform.Android.AppCompat.SwitchRenderer
    {
        public CTSwitchRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Switch> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.ThumbDrawable.SetColorFilter(new PorterDuffColorFilter(Android.Graphics.Color.White, PorterDuff.Mode.Multiply)); ;
            }
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            
            
            // This runs on every property change, not only IsToggled, so the track tint is
            // reapplied after each update.
            if(Element.IsToggled)
            {
                // A colour filter takes priority over a tint, so the filter is cleared first to
                // let the tint decide the track colour.
                Control.TrackDrawable.ClearColorFilter();
                Control.TrackDrawable.SetTint(Colors.SplashScreenBlue.ToAndroid());
                
            }
            else
            {
                Control.TrackDrawable.ClearColorFilter();
                Control.TrackDrawable.SetTint(Colors.CasaTextLight.ToAndroid());
                
            }
        }
    }   
}
