/*
 * Tenant image payload, typed as the response of a profile photo upload.
 */
using System;

namespace Zensano.Tenant.Domain
{
    internal class TenantImage
    {
        public string image { get; set; }
        public byte[] Image { get; set; }
        public Guid tenantId { get; set; }
    }
}
