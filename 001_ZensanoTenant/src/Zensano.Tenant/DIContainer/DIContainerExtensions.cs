using Autofac;
using Zensano.Data;

namespace Zensano.Tenant
{
    public static class DIContainerExtensions
    {
        public static Autofac.Core.Parameter ToDIParameter(this object obj)
        {
            return new TypedParameter(obj.GetType(), obj);
        }
    }
}
