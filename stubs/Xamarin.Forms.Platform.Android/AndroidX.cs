// Stand-in for the AndroidX support packages that Xamarin.Forms.Platform.Android is built on (AppCompat's
// activity and SwitchCompat, CardView), as far as the Forms activity and renderers below need them.
// They keep their values and draw nothing.
using global::Android.Content;
using global::Android.Graphics;
using global::Android.Graphics.Drawables;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : global::Android.App.Activity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class SwitchCompat : global::Android.Widget.CompoundButton
    {
        public SwitchCompat(Context context) : base(context)
        {
        }

        public Drawable ThumbDrawable { get; set; } = new GradientDrawable();
        public Drawable TrackDrawable { get; set; } = new GradientDrawable();
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : global::Android.Widget.FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }

        public float CardElevation { get; set; }
        public float Radius { get; set; }
        public Color CardBackgroundColor { get; private set; }

        public void SetCardBackgroundColor(int color) => CardBackgroundColor = new Color(color);
    }
}
