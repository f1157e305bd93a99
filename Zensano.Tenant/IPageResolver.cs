/*
 * Maps a view model to its matching view or page.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public interface IPageResolver
    {
        View Resolve<T>(T vm) where T : BaseViewModel;

        Page ResolvePage<T>(T vm) where T : BaseViewModel;
    }
}
