/*
 * Renderer for CTGradientLabel that paints the text with a vertical linear gradient, from
 * TextColor1 at the top to TextColor2 at the bottom. It does this by installing a shader on the
 * native text paint. The shader is rebuilt on attach and on every property change of the element,
 * not only color changes.
 */
using Android.Content;
using Android.Graphics;
using Zensano.Tenant.Droid.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Zensano.Tenant.CTGradientLabel), typeof(Zensano.Tenant.Mobile.Droid.Renderers.CTGradientLabelRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
  public  class CTGradientLabelRenderer : LabelRenderer
    {
        public CTGradientLabelRenderer(Context context) : base(context)
        {
        }

        private void SetColors()
        {
            if (!(Element is CTGradientLabel))
                return;
            var labelTextColor1 = (Element as CTGradientLabel).TextColor1.ToAndroid();
            var labelTextColor2 = (Element as CTGradientLabel).TextColor2.ToAndroid();

            // The gradient runs from 0 to the MeasuredHeight the control has at the time of the
            // call. Clamp repeats the end colors beyond that range.
            Shader textShader = new LinearGradient(0, 0, 0, Control.MeasuredHeight, labelTextColor1, labelTextColor2, Shader.TileMode.Clamp);
            Control.Paint.SetShader(textShader);
            Control.Invalidate();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            SetColors();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            SetColors();
        }
    }
}
