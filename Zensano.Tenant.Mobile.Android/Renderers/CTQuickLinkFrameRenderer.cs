/*
 * Fast-renderer frame for CTQuickLinkFrame that raises the card elevation to cast a drop shadow.
 * On Android 9 (API 28) and later, it also tints the shadow's spot and ambient colors.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Zensano.Tenant.CTQuickLinkFrame), typeof(Zensano.Tenant.Mobile.Droid.Renderers.CTQuickLinkFrameRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
  public class CTQuickLinkFrameRenderer : Xamarin.Forms.Platform.Android.FastRenderers.FrameRenderer
  {
    protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
    {
      base.OnElementChanged(e);

      if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.P)
      { // Api level 28+
        // Elevation is the same in both branches. Only the shadow color calls are version-gated,
        // because those View methods were added in API 28.
        CardElevation = 20;
        SetOutlineSpotShadowColor(Color.FromHex("#207bad").ToAndroid());
        SetOutlineAmbientShadowColor(Color.FromHex("#207bad").ToAndroid());
      }
      else
      { // Api level less than 28
        CardElevation = 20;
      }
    }

    public CTQuickLinkFrameRenderer(Context context) : base(context)
    {
    }
  }
}
