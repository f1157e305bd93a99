/*
 * Describes a service vendor tied to one property and one service category by Guid, with contact
 * details and a link. TenantAppServiceVendorRest wraps a list of vendors under Item, the same
 * wrapper shape used for ads.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class TenantAppServiceVendor
    {
        public string Address { get; set; }

        public string CategoryName { get; set; }

        public string CellPhone { get; set; }

        public string Description { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }

        public Guid PropertyId { get; set; }

        public string PropertyName { get; set; }

        public Guid ServiceCategoryId { get; set; }

        public string Link { get; set; }
    }

    public class TenantAppServiceVendorRest
    {
        public List<TenantAppServiceVendor> Item { get; set; }
    }
}
