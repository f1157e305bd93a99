/*
 * Helpers that wrap an object as a constructor parameter and resolve a view model's page.
 */
using Autofac;
using Zensano.Data;

namespace Zensano.Tenant
{
    public static class DIContainerExtensions
    {
        /// <summary>
        /// The parameter is keyed by the runtime type; a null obj throws at GetType.
        /// </summary>
        public static Autofac.Core.Parameter ToDIParameter(this object obj)
        {
            return new TypedParameter(obj.GetType(), obj);
        }

        public static Xamarin.Forms.Page ResolvePage<T>(this IContainer container, T viewModel) where T : BaseViewModel
        {
            return container.Resolve<IPageResolver>().ResolvePage(viewModel);
        }
    }
}
