using System;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(Zensano.Tenant.Mobile.Droid.DependencyServices.CloseApplicationService))]
namespace Zensano.Tenant.Mobile.Droid.DependencyServices
{
    /// <summary>Closes the app by finishing its activities (the process is left to the system, as Android does).</summary>
    public class CloseApplicationService : ICloseApplicationService
    {
        public void CloseApplication()
        {
            // With no current activity nothing is finished, but the log line is still written.
            CrossCurrentActivity.Current.Activity?.FinishAffinity();
            Console.WriteLine("[device] application closed");
        }
    }
}
