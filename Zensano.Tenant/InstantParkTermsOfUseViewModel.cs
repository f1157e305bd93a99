/*
 * Backs a terms-of-use page whose accept command awaits an optional callback supplied by the
 * caller, then pops the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class InstantParkTermsOfUseViewModel : BaseInstantParkViewModel
    {
        /// <summary>
        /// May be null; accepting then only closes the page.
        /// </summary>
        private readonly Func<Task> _acceptTerms;
        public InstantParkTermsOfUseViewModel(Func<Task> acceptTerms)
        {
            ParkingIconFrameIsVisible = true;

            _acceptTerms = acceptTerms;
            AcceptTermsCommand = new AsyncCommand(AcceptTermsAsync);
        }

        public ICommand AcceptTermsCommand { get; }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString] public override string PageTitle => LocalizedString("TermsOfUse");

        private async Task AcceptTermsAsync()
        {
            if (_acceptTerms != null)
                await _acceptTerms.Invoke();

            // Reached only after the callback finishes; if the callback throws, the page stays
            // open.
            await NavPage.PopPageAsync(true, false);
        }
    }
}
