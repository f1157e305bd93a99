/*
 * Page bound to AppUpdatePopupViewModel that, when tapped, opens the view model's UpdateLink with
 * the system launcher and then ends the app's process. Each time it appears it sends a
 * "SetStatusBarToLight" message before running the base appearing logic.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppUpdatePopUp : BindableNavigablePage<AppUpdatePopupViewModel>
    {
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Kill runs only after the awaited main-thread launch returns. A null or relative
            // UpdateLink throws inside this task, so Kill is never reached.
            Task.Run(async () =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    // Only Android and iOS open the link; on any other platform the process is
                    // killed without launching anything.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        await Launcher.TryOpenAsync(new Uri(ViewModel.UpdateLink));
                    }

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await Launcher.TryOpenAsync(new Uri(ViewModel.UpdateLink));
                    }
                });

                Process.GetCurrentProcess().Kill();
            });
        }

        protected override void OnAppearing()
        {
            MessagingCenter.Send(true.ToString(), "SetStatusBarToLight");

            base.OnAppearing();
        }

        public AppUpdatePopUp(AppUpdatePopupViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
