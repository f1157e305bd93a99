/*
 * Renderer exported for the base Xamarin.Forms Label, so it handles every label that lacks a more
 * specific renderer. When a label has neither a text color nor a background color set, it applies
 * a grey text color. On Android 10 (API 29) and later it uses a specific hex shade; earlier
 * versions use plain gray. Labels with either color set keep the base renderer's handling.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Label), typeof(Zensano.Tenant.Mobile.Droid.Renderers.CTLabelRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
    public class CTLabelRenderer : LabelRenderer
    {
        public CTLabelRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null)
            {
                UpdateLabelColor();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only text color and background color changes can alter the outcome, so other
            // property changes are ignored.
            if (e.PropertyName == Label.TextColorProperty.PropertyName || e.PropertyName == Label.BackgroundColorProperty.PropertyName)
            {
                UpdateLabelColor();
            }
        }

        private void UpdateLabelColor()
        {
            if (Control != null && Element != null)
            {
                var label = Element as Label;
                if (label != null)
                {
                    var textColor = label.TextColor;
                    var backgroundColor = label.BackgroundColor;

                    // Both colors must be Default. For example, a label with only a background
                    // color set keeps whatever text color the base renderer applied.
                    if (textColor == Color.Default && backgroundColor == Color.Default)
                    {
                        // Set grayed-out text color for default colors
                        Color grayedOutColor = Color.Gray;

                        // Change color value according to SDK level
                        if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
                        {
                            grayedOutColor = Color.FromHex("#4F5E7B");
                        }

                        Control.SetTextColor(grayedOutColor.ToAndroid());
                    }
                }
            }
        }
    }
}
