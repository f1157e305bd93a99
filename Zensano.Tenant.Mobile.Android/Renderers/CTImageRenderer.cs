/*
 * Renderer for CTImage that tints the native image with the element's TintColor. It uses a
 * source-in color filter, which keeps the image's alpha shape but replaces its colors. The tint is
 * applied on attach and reapplied when the tint color or source changes.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Zensano.Tenant.Droid.Controls;
using Zensano.Tenant.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Zensano.Tenant.CTImage), typeof(Zensano.Tenant.Mobile.Droid.Renderers.CTImageRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
	public class CTImageRenderer : ImageRenderer
	{
		private void SetTint()
		{
			// A Default tint changes nothing at all. Transparent removes any existing filter, and
			// any other color installs a new filter.
			if (Element is CTImage image &&
				image.TintColor != Xamarin.Forms.Color.Default &&
				Control != null)
			{
				if (image.TintColor == Xamarin.Forms.Color.Transparent)
				{
					if (Control.ColorFilter != null)
					{
						Control.ClearColorFilter();
					}
				}

				else
				{
					var filter = new PorterDuffColorFilter(image.TintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
					Control.SetColorFilter(filter);
				}
			}
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null)
			{
				SetTint();
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (Element is CTImage)
			{
				// Both the plain property names and the forms ending in Property trigger a
				// reapply. Other property changes leave the current filter in place.
				if (e.PropertyName == "TintColor"
					  || e.PropertyName == "Source"
					  || e.PropertyName == "TintColorProperty"
					  || e.PropertyName == "SourceProperty")
				{
					SetTint();
				}
			}
		}

		public CTImageRenderer(Context context) : base(context)
		{
		}

	}
}
