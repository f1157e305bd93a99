/*
 * Launcher activity shown with the splash theme that immediately starts the main activity. It
 * copies any extras from the launching intent onto the new intent. NoHistory drops the splash
 * screen from the back stack once it is left, and Back is ignored while it is showing.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Zensano.Tenant.Mobile.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        private string ElementId { get; set; }
        private string PushNotificationActionType { get; set; }
        internal static SplashActivity Instance { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            Window.AddFlags(WindowManagerFlags.ForceNotFullscreen);
            base.OnCreate(bundle);

            var intent = new Intent(Application.Context, typeof(Zensano.Tenant.Droid.MainActivity));
            if (Intent.Extras != null)
            {
                intent.PutExtras(Intent.Extras);
            }

            // SingleTop lets an existing MainActivity at the top of the stack receive this intent
            // instead of a second copy being created. SetFlags replaces any flags set earlier on
            // the intent.
            intent.SetFlags(ActivityFlags.SingleTop);

            StartActivity(intent);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// The empty override blocks Back, so the user cannot leave during the hand-off to the main
        /// activity.
        /// </summary>
        public override void OnBackPressed()
        {
        }
    }
}
