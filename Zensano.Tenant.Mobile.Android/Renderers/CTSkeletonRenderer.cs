/*
 * Android renderer for CTSkeletonView. It gives the frame a rounded, bordered background and, when
 * the view allows it, clips drawing to the same rounded shape. Both the background and the clip
 * take their radii from GetCornerRadii, using the view's CornerMode and CornerRadius scaled by
 * screen density. The background is rebuilt when an element is attached and when the background
 * colour, corner radius or corner mode changes. The clip is applied on every draw, and leaving the
 * window notifies the view through OnDisappearing.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Zensano.Tenant.Mobile.Droid.Renderers;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(Zensano.Tenant.CTSkeletonView), typeof(CTSkeletonRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
    public class CTSkeletonRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        /// <summary>
        /// Null when there is no element or the element is not a CTSkeletonView.
        /// </summary>
        public CTSkeletonView SkeletonView => Element as CTSkeletonView;
        public CTSkeletonRenderer(Context context) : base(context)
        {
            // A ViewGroup skips OnDraw by default. Clearing the flag makes OnDraw run, which the
            // corner clipping depends on.
            SetWillNotDraw(false);
        }
        private void DrawBackgroud()
        {
            if (!(Element is CTSkeletonView skeletonView))
                return;

            var radius = GetCornerRadii(skeletonView.CornerMode, skeletonView.CornerRadius);

            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetCornerRadii(radius);
            // The stroke is one density-independent pixel wide, for example 3 px at density 3.
            gradientDrawable.SetStroke((int)(1 * Context.Resources.DisplayMetrics.Density), skeletonView.BorderColor.ToAndroid());
            gradientDrawable.SetColor(skeletonView.BackgroundColor.ToAndroid());

            // Each call replaces the control's background with a newly built drawable.
            Control.SetBackground(gradientDrawable);
        }
        private void DrawCorners(Canvas canvas, CTSkeletonView frame)
        {
            var radius = GetCornerRadii(frame.CornerMode, frame.CornerRadius);
            
            // The clip uses the control's current size, so it follows the laid-out bounds on every
            // draw.
            var sizeRect = new RectF(new Android.Graphics.Rect(0, 0, Control.Width, Control.Height));
            var shapePath = new Path();
            shapePath.AddRoundRect(sizeRect, radius, Path.Direction.Cw);

            // A clip affects only drawing issued after it on this canvas, which is why OnDraw
            // clips before calling base.
            canvas.ClipPath(shapePath);
        }
        private float[] GetCornerRadii(CornerModeType cornerModeType, float radiusSize)
        {
            // Android expects four x/y radius pairs ordered top-left, top-right, bottom-right,
            // bottom-left. Entries 2k and 2k+1 belong to corner k.
            var radiusBordes = new float[8];
            // Converts dp to pixels; for example, 8 at density 2.75 gives 22 px.
            var radius = radiusSize * Context.Resources.DisplayMetrics.Density;

            // A mode not listed here leaves all eight entries at zero, which gives square corners.
            switch (cornerModeType)
            {
                case CornerModeType.All:
                    radiusBordes[0] = radius;
                    radiusBordes[1] = radius;
                    radiusBordes[2] = radius;
                    radiusBordes[3] = radius;
                    radiusBordes[4] = radius;
                    radiusBordes[5] = radius;
                    radiusBordes[6] = radius;
                    radiusBordes[7] = radius;
                    break;

                // Rounds only the top-left corner.
                case CornerModeType.Top:
                    radiusBordes[0] = radius;
                    radiusBordes[1] = radius;
                    radiusBordes[2] = 0;
                    radiusBordes[3] = 0;
                    radiusBordes[4] = 0;
                    radiusBordes[5] = 0;
                    radiusBordes[6] = 0;
                    radiusBordes[7] = 0;
                    break;

                // Rounds the top-left and top-right corners.
                case CornerModeType.Left:
                    radiusBordes[0] = radius;
                    radiusBordes[1] = radius;
                    radiusBordes[2] = radius;
                    radiusBordes[3] = radius;
                    radiusBordes[4] = 0;
                    radiusBordes[5] = 0;
                    radiusBordes[6] = 0;
                    radiusBordes[7] = 0;
                    break;

                // Rounds the top-left and bottom-left corners.
                case CornerModeType.Right:
                    radiusBordes[0] = radius;
                    radiusBordes[1] = radius;
                    radiusBordes[2] = 0;
                    radiusBordes[3] = 0;
                    radiusBordes[4] = 0;
                    radiusBordes[5] = 0;
                    radiusBordes[6] = radius;
                    radiusBordes[7] = radius;
                    break;

                // Rounds the top-left and bottom-right corners.
                case CornerModeType.VerticalUp:
                    radiusBordes[0] = radius;
                    radiusBordes[1] = radius;
                    radiusBordes[2] = 0;
                    radiusBordes[3] = 0;
                    radiusBordes[4] = radius;
                    radiusBordes[5] = radius;
                    radiusBordes[6] = 0;
                    radiusBordes[7] = 0;
                    break;

                // Rounds only the top-right corner.
                case CornerModeType.Bottom:
                    radiusBordes[0] = 0;
                    radiusBordes[1] = 0;
                    radiusBordes[2] = radius;
                    radiusBordes[3] = radius;
                    radiusBordes[4] = 0;
                    radiusBordes[5] = 0;
                    radiusBordes[6] = 0;
                    radiusBordes[7] = 0;
                    break;

                // Rounds the top-right and bottom-left corners.
                case CornerModeType.Down:
                    radiusBordes[0] = 0;
                    radiusBordes[1] = 0;
                    radiusBordes[2] = radius;
                    radiusBordes[3] = radius;
                    radiusBordes[4] = 0;
                    radiusBordes[5] = 0;
                    radiusBordes[6] = radius;
                    radiusBordes[7] = radius;
                    break;

                // Rounds the top-right and bottom-right corners.
                case CornerModeType.Floor:
                    radiusBordes[0] = 0;
                    radiusBordes[1] = 0;
                    radiusBordes[2] = radius;
                    radiusBordes[3] = radius;
                    radiusBordes[4] = radius;
                    radiusBordes[5] = radius;
                    radiusBordes[6] = 0;
                    radiusBordes[7] = 0;
                    break;

                // Rounds only the bottom-left corner.
                case CornerModeType.RigthUp:
                    radiusBordes[0] = 0;
                    radiusBordes[1] = 0;
                    radiusBordes[2] = 0;
                    radiusBordes[3] = 0;
                    radiusBordes[4] = 0;
                    radiusBordes[5] = 0;
                    radiusBordes[6] = radius;
                    radiusBordes[7] = radius;
                    break;

                // Rounds the bottom-right and bottom-left corners.
                case CornerModeType.LeftDown:
                    radiusBordes[0] = 0;
                    radiusBordes[1] = 0;
                    radiusBordes[2] = 0;
                    radiusBordes[3] = 0;
                    radiusBordes[4] = radius;
                    radiusBordes[5] = radius;
                    radiusBordes[6] = radius;
                    radiusBordes[7] = radius;
                    break;


                // Rounds only the bottom-right corner.
                case CornerModeType.LeftUp:
                    radiusBordes[0] = 0;
                    radiusBordes[1] = 0;
                    radiusBordes[2] = 0;
                    radiusBordes[3] = 0;
                    radiusBordes[4] = radius;
                    radiusBordes[5] = radius;
                    radiusBordes[6] = 0;
                    radiusBordes[7] = 0;
                    break;
            }

            return radiusBordes;
        }
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Lets the shared view react to leaving the window after the base teardown has
            // finished.
            SkeletonView.OnDisappearing();
        }
        protected override void OnDraw(Canvas canvas)
        {
            // Elements of another type, and views whose CanDrawCorners is false, draw normally
            // without clipping.
            if (!(Element is CTSkeletonView skeletonView)) { base.OnDraw(canvas); return; };

            if (!skeletonView.CanDrawCorners()) 
            { 
                base.OnDraw(canvas); 
                return; 
            };

            // The clip must be set before base.OnDraw so the frame's own drawing is cut to the
            // rounded shape.
            DrawCorners(canvas, skeletonView);
            base.OnDraw(canvas);
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement is not null)
            {
                // Invalidate schedules a new OnDraw, so the clip is recomputed with the new
                // element's values.
                Invalidate();
                DrawBackgroud();
            }
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                // BackgroundColor is matched by string and the other two by nameof. A change to
                // BorderColor alone does not rebuild the background.
                case "BackgroundColor":
                case nameof(CTSkeletonView.CornerRadius):
                case nameof(CTSkeletonView.CornerMode):
                    Invalidate();
                    DrawBackgroud();
                    break;
            }
        }
    }
}
