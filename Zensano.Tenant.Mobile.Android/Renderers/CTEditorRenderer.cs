/*
 * Android renderer for CTEditor that removes the native background so the editor draws
 * transparently. It also applies the element's Padding to the native view, converting from
 * density-independent units to pixels.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Zensano.Tenant.Droid.Controls;
using Zensano.Tenant.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: Xamarin.Forms.ExportRenderer(typeof(Zensano.Tenant.CTEditor), typeof(Zensano.Tenant.Mobile.Droid.Renderers.CTEditorRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
	public class CTEditorRenderer : EditorRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null)
			{
				CTEditor editor = e.NewElement as CTEditor;

				if (editor != null)
				{
					Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
					Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);

					Thickness pad = editor.Padding;

					// A default Thickness, all zero, resets the native padding to zero instead of
					// keeping the EditText's built-in padding.
					if (pad == default(Thickness))
					{
						Control?.SetPadding(0, 0, 0, 0);
					}
					else
					{
						// For example, Padding 8 at density 3.0 gives 24 px. Fractional pixel
						// results are truncated by the int casts.
						float scale = Context.Resources.DisplayMetrics.Density;

						int left = (int)(scale * pad.Left);
						int top = (int)(scale * pad.Top);
						int right = (int)(scale * pad.Right);
						int bottom = (int)(scale * pad.Bottom);

						Control?.SetPadding(left, top, right, bottom);
					}
				}
			}
		}

		public CTEditorRenderer(Context context) : base(context)
		{
		}
	}
}
