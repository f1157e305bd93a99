/*
 * Tenant HTTP response that also carries a vehicle-service result type.
 */
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public class TenantVehicleHttpResponse<T> : TenantHttpResponse<T>
    {
        public VehicleServiceResultType ResponseType { get; set; }
    }
}
