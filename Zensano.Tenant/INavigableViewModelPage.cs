/*
 * A navigable page that also exposes its INavigableViewModel.
 */
namespace Zensano.Tenant
{
    public interface INavigableViewModelPage : INavigablePage
    {
        INavigableViewModel NavViewModel { get; }
    }
}
