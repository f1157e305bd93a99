/*
 * Display record for a service: a category lookup, Guid id, name, phone and a Xamarin.Forms image
 * source.
 */
using System;

namespace Zensano.Data
{
    public class ServiceInfo
    {
        public Dto.MyServices.TenantAppServiceCategoryLookup Category { get; set; }

        public Guid Id { get; set; }

        public Xamarin.Forms.ImageSource Image { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }
    }
}
