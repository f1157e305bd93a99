/*
 * Android renderer for CTFrame that draws a rounded, bordered background and, when the element
 * allows it, clips its drawing to the same rounded shape. CornerMode and CornerRadius are turned
 * into the eight-value radius array that Android uses. That array feeds both the GradientDrawable
 * background and the clip path built in OnDraw. The background is rebuilt when the element is
 * attached and whenever background color, corner radius, corner mode or border color changes.
 * Invalidate requests a redraw so the clip follows.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Zensano.Tenant.Droid.Controls;
using Zensano.Tenant.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Zensano.Tenant.CTFrame), typeof(Zensano.Tenant.Mobile.Droid.Renderers.CTFrameRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
	public class CTFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
	{
		/// <summary>
		/// Builds a new GradientDrawable on each call, so every color or corner change replaces the
		/// previous background. The border is 1 unit wide, for example 3 px at density 3.0.
		/// </summary>
		private void DrawBackgroud()
		{
			var frame = Element as CTFrame;

			if (frame == null)
				return;

			var radius = GetCornerRadii(frame.CornerMode, frame.CornerRadius);

			var shape = new GradientDrawable();

			shape.SetCornerRadii(radius);
			shape.SetStroke((int)(1 * Context.Resources.DisplayMetrics.Density), frame.BorderColor.ToAndroid());
			shape.SetColor(frame.BackgroundColor.ToAndroid());

			Control.SetBackground(shape);
		}

		/// <summary>
		/// Clipping the canvas before base.OnDraw confines everything drawn afterwards to a rounded
		/// rectangle the size of the control at draw time.
		/// </summary>
		private void DrawCorners(Canvas canvas, CTFrame frame)
		{
			var radius = GetCornerRadii(frame.CornerMode, frame.CornerRadius);
			var frameRect = new RectF(new Android.Graphics.Rect(0, 0, Control.Width, Control.Height));

			Path clipPath = new Path();

			clipPath.AddRoundRect(frameRect, radius, Path.Direction.Cw);

			canvas.ClipPath(clipPath);
		}

		/// <summary>
		/// Each corner takes an x and a y radius, so indices 0-1, 2-3, 4-5 and 6-7 belong together.
		/// Values are scaled from units to pixels: for All, CornerRadius 10 at density 2.0 puts 20
		/// in all eight slots. A mode without a case leaves every slot at zero.
		/// </summary>
		private float[] GetCornerRadii(CornerModeType cornerModeType, float radiusSize)
		{
			// set radius for 4 corners (top-left, top-right, bottom right, bottom left)
			float[] radius = new float[8];
			float defaultRadius = radiusSize * Context.Resources.DisplayMetrics.Density;

			switch (cornerModeType)
			{
				case CornerModeType.All:
					radius[0] = defaultRadius;
					radius[1] = defaultRadius;
					radius[2] = defaultRadius;
					radius[3] = defaultRadius;
					radius[4] = defaultRadius;
					radius[5] = defaultRadius;
					radius[6] = defaultRadius;
					radius[7] = defaultRadius;
					break;
				case CornerModeType.Top:
					radius[0] = defaultRadius;
					radius[1] = defaultRadius;
					radius[2] = 0;
					radius[3] = 0;
					radius[4] = 0;
					radius[5] = 0;
					radius[6] = 0;
					radius[7] = 0;
					break;
				case CornerModeType.TopLeft:
					radius[0] = defaultRadius;
					radius[1] = defaultRadius;
					radius[2] = defaultRadius;
					radius[3] = defaultRadius;
					radius[4] = 0;
					radius[5] = 0;
					radius[6] = 0;
					radius[7] = 0;
					break;
				case CornerModeType.TopRight:
					radius[0] = defaultRadius;
					radius[1] = defaultRadius;
					radius[2] = 0;
					radius[3] = 0;
					radius[4] = 0;
					radius[5] = 0;
					radius[6] = defaultRadius;
					radius[7] = defaultRadius;
					break;
				case CornerModeType.Right:
					radius[0] = defaultRadius;
					radius[1] = defaultRadius;
					radius[2] = 0;
					radius[3] = 0;
					radius[4] = defaultRadius;
					radius[5] = defaultRadius;
					radius[6] = 0;
					radius[7] = 0;
					break;
				case CornerModeType.Bottom:
					radius[0] = 0;
					radius[1] = 0;
					radius[2] = defaultRadius;
					radius[3] = defaultRadius;
					radius[4] = 0;
					radius[5] = 0;
					radius[6] = 0;
					radius[7] = 0;
					break;
				case CornerModeType.BottomRight:
					radius[0] = 0;
					radius[1] = 0;
					radius[2] = defaultRadius;
					radius[3] = defaultRadius;
					radius[4] = 0;
					radius[5] = 0;
					radius[6] = defaultRadius;
					radius[7] = defaultRadius;
					break;
				case CornerModeType.BottomLeft:
					radius[0] = 0;
					radius[1] = 0;
					radius[2] = defaultRadius;
					radius[3] = defaultRadius;
					radius[4] = defaultRadius;
					radius[5] = defaultRadius;
					radius[6] = 0;
					radius[7] = 0;
					break;
				case CornerModeType.Left:
					radius[0] = 0;
					radius[1] = 0;
					radius[2] = 0;
					radius[3] = 0;
					radius[4] = 0;
					radius[5] = 0;
					radius[6] = defaultRadius;
					radius[7] = defaultRadius;
					break;
				// Center rounds the pairs at indices 4-5 and 6-7 and leaves the first two square.
				case CornerModeType.Center:
					radius[0] = 0;
					radius[1] = 0;
					radius[2] = 0;
					radius[3] = 0;
					radius[4] = defaultRadius;
					radius[5] = defaultRadius;
					radius[6] = defaultRadius;
					radius[7] = defaultRadius;
					break;
				// None still rounds the pair at indices 4 and 5; all other slots are zero.
				case CornerModeType.None:
					radius[0] = 0;
					radius[1] = 0;
					radius[2] = 0;
					radius[3] = 0;
					radius[4] = defaultRadius;
					radius[5] = defaultRadius;
					radius[6] = 0;
					radius[7] = 0;
					break;
			}

			return radius;
		}

		/// <summary>
		/// Falls back to plain drawing when the element is not a CTFrame or CanDrawCorners returns
		/// false, so clipping happens only on request.
		/// </summary>
		protected override void OnDraw(Canvas canvas)
		{
			var frame = Element as CTFrame;

			if (frame == null)
			{
				base.OnDraw(canvas);
				return;
			}

			if (!frame.CanDrawCorners())
			{
				base.OnDraw(canvas);
				return;
			}

			DrawCorners(canvas, frame);
			base.OnDraw(canvas);
		}


		protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null)
			{
				Invalidate();
				DrawBackgroud();
			}

		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			// Property names are compared as literal strings. A change to any other property
			// leaves the background as it is.
			switch (e.PropertyName)
			{
				case "BackgroundColor":
				case "CornerRadius":
				case "CornerMode":
				case "BorderColor":
					Invalidate();
					DrawBackgroud();
					break;
			}
		}

		public CTFrameRenderer(Context context) : base(context)
		{
			// A ViewGroup skips OnDraw by default. Clearing the will-not-draw flag is what makes
			// OnDraw, and so the corner clipping, run.
			SetWillNotDraw(false);
		}
	}
}
