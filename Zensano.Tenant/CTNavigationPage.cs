/*
 * Navigation page that wraps push and pop calls with one flag per kind of operation, so a second
 * call of the same kind is ignored while the first is still awaited. Normal pages and modal pages
 * go through Xamarin.Forms navigation, and Rg.Plugins popups go through its shared PopupNavigation
 * instance. Calls that accept invalidatePrevious ask the page that will be shown after the change
 * to refresh. They call PreReloadData on it before the navigation and ReloadData after it, when
 * that page is a BindableNavigablePage.
 */
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class CTNavigationPage : NavigationPage, INavigationPage
    {
        /// <summary>
        /// Each flag below guards only its own method, so different kinds of operation can still
        /// overlap, for example a push while a pop is running.
        /// </summary>
        private bool _isPoppingModalPage = false;

        private bool _isPoppingPage = false;

        private bool _isPoppingRgModalPage = false;

        private bool _isPoppingToRootPage = false;

        private bool _isPushingAndPopingToRootPage = false;

        private bool _isPushingModalPage = false;

        private bool _isPushingPage = false;

        private bool _isPushingRgModalPage = false;

        public CTNavigationPage(Page rootPage) : base(rootPage)
        {
        }

        public Page GetRootPage()
        {
            // Returns null when the navigation stack is empty.
            return Navigation.NavigationStack.FirstOrDefault();
        }

        public async Task PopModalAsync(bool animated = true)
        {
            if ( _isPoppingModalPage == true )
                return;

            _isPoppingModalPage = true;

            // The flag is cleared in finally, so a failed pop does not block later modal pops.
            try
            {
                await Navigation.PopModalAsync(animated);
            }
            finally
            {
                _isPoppingModalPage = false;
            }
        }

        public Page GetCurrentPage()
        {
            return Navigation.NavigationStack.LastOrDefault();
        }

        public async Task PopPageAsync(bool animated = true, bool invalidatePrevious = false)
        {
            if ( _isPoppingPage == true )
                return;

            _isPoppingPage = true;

            // The page under the top one is the page that will be shown after the pop. For
            // example, with the stack [A, B, C] the count is 3 and ElementAt(1) is B. Stacks of
            // fewer than two pages are skipped.
            if ( invalidatePrevious == true )
            {
                int count = Navigation.NavigationStack.Count;
                if ( count >= 2 )
                {
                    var previousPage = Navigation.NavigationStack.ElementAt(count - 2);

                    if ( previousPage is BindableNavigablePage bindablePage )
                        bindablePage.PreReloadData();
                }
            }

            await base.PopAsync(animated);

            if ( invalidatePrevious == true )
            {
                // After the pop, the new top of the stack is the page that was prepared above, so
                // it is asked to reload.
                if ( Navigation.NavigationStack.LastOrDefault() is BindableNavigablePage bindablePage )
                    bindablePage.ReloadData();
            }

            // The flag is only cleared after the awaited pop completes.
            _isPoppingPage = false;
        }

        public async Task PopRgPluginsModalAsync(bool animated = true)
        {
            if ( _isPoppingRgModalPage == true )
                return;

            _isPoppingRgModalPage = true;

            try
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(animated);
            }
            finally
            {
                _isPoppingRgModalPage = false;
            }
        }

        public async Task PopToRootAsync(bool animated = true, bool invalidatePrevious = false)
        {
            if ( _isPoppingToRootPage == true )
                return;

            _isPoppingToRootPage = true;

            if ( invalidatePrevious == true )
            {
                // The root page is the page that remains after popping, so it is prepared before
                // the pop and reloaded as the new top afterwards.
                if ( Navigation.NavigationStack.FirstOrDefault() is BindableNavigablePage bindablePage )
                    bindablePage.PreReloadData();
            }

            await base.PopToRootAsync(animated);

            if ( invalidatePrevious == true )
            {
                if ( Navigation.NavigationStack.LastOrDefault() is BindableNavigablePage bindablePage )
                    bindablePage.ReloadData();
            }

            _isPoppingToRootPage = false;
        }

        public async Task PushAndPopToRootAsync(Page page, bool animated = true, bool invalidatePrevious = false)
        {
            if ( _isPushingAndPopingToRootPage == true )
                return;

            _isPushingAndPopingToRootPage = true;

            // The root is captured before the push so that it can be told apart from the pushed
            // page when the stack is trimmed.
            var rootPage = Navigation.NavigationStack.FirstOrDefault();

            // The push happens before the middle pages are removed. With the stack [R, X, Y],
            // pushing P gives [R, X, Y, P], and the removal below leaves [R, P].
            await base.PushAsync(page, animated);

            if ( invalidatePrevious == true )
            {
                if ( rootPage is BindableNavigablePage bindablePage )
                {
                    // The root is hidden under the new page, so both reload steps run together
                    // right after the push.
                    bindablePage.PreReloadData();
                    bindablePage.ReloadData();
                }
            }

            // ToList copies the matches first, because RemovePage changes the stack while the loop
            // runs.
            var toRemovePages = Navigation.NavigationStack.Where(p => p != rootPage && p != page)
                                                          .ToList();
            foreach ( var pageToRemove in toRemovePages )
            {
                Navigation.RemovePage(pageToRemove);
            }

            _isPushingAndPopingToRootPage = false;
        }

        public async Task PushModalAsync(BindablePopupPage modal, bool animated = true)
        {
            if ( _isPushingModalPage == true )
                return;

            _isPushingModalPage = true;

            await Navigation.PushModalAsync(modal, animated);

            _isPushingModalPage = false;
        }

        public async Task PushPageAsync(Page page, bool animated = true)
        {
            if ( _isPushingPage == true )
                return;

            _isPushingPage = true;

            await base.PushAsync(page, animated);

            _isPushingPage = false;
        }

        public async Task PushRgPluginsModalAsync(BindableRgPluginsPopupPage modal, bool animated = true)
        {
            if ( _isPushingRgModalPage == true )
                return;

            _isPushingRgModalPage = true;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(modal, animated);

            _isPushingRgModalPage = false;
        }
    }
}
