/*
 * Lets code set the app's main page, either to a given page or to the login, onboarding or root
 * screen.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public interface IApp
    {
        void ShowAsMainPage(Page page);

        void UseLoginScreen();

        void UseOnboardingScreen();

        void UseRootScreen();
    }
}
