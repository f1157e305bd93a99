using System;

[assembly: Xamarin.Forms.Dependency(typeof(Zensano.Tenant.Mobile.Droid.DependencyServices.CookieHandler))]
namespace Zensano.Tenant.Mobile.Droid.DependencyServices
{
    /// <summary>Clears the cookies the app's web traffic has collected (on sign-out).</summary>
    public class CookieHandler : ICookieHandler
    {
        public void ClearAllCookies()
        {
            // Clears the shared HttpClientService cookie store, then writes a log line.
            HttpClientService.ClearCookies();
            Console.WriteLine("[device] cookies cleared");
        }
    }
}
