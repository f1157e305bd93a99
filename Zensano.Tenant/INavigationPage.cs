/*
 * Wraps page navigation: reading the current and root pages, and pushing or popping normal pages,
 * built-in modals and Rg.Plugins popups. Every push or pop returns a Task and is animated by
 * default.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public interface INavigationPage
    {
        Page GetCurrentPage();

        Page GetRootPage();

        Task PopModalAsync(bool animated = true);

        Task PopPageAsync(bool animated = true, bool invalidatePrevious = false);

        Task PopRgPluginsModalAsync(bool animated = true);

        Task PopToRootAsync(bool animated = true, bool invalidatePrevious = false);

        Task PushAndPopToRootAsync(Page page, bool animated = true, bool invalidatePrevious = false);

        /// <summary>
        /// Built-in modals take a BindablePopupPage, while Rg.Plugins modals take a
        /// BindableRgPluginsPopupPage.
        /// </summary>
        Task PushModalAsync(BindablePopupPage modal, bool animated = true);

        Task PushPageAsync(Page page, bool animated = true);

        Task PushRgPluginsModalAsync(BindableRgPluginsPopupPage modal, bool animated = true);
    }
}
