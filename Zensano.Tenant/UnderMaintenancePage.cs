/*
 * Shows a maintenance screen that asks for a light status bar when built and closes the app when
 * tapped.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnderMaintenancePage : BindableNavigablePage
    {
        /// <summary>
        /// Kills the current process, so a tap exits the app rather than navigating.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e) => System.Diagnostics.Process.GetCurrentProcess().Kill();

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public UnderMaintenancePage()
        {
            // Sends the string "True" under this key before the XAML loads; the subscribers decide
            // what happens.
            MessagingCenter.Send(true.ToString(), "SetStatusBarToLight");
            InitializeComponent();
        }
    }
}
