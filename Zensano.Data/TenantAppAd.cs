/*
 * Models an advertisement and the wrappers used to receive it. TenantAppAdRest wraps a list of ads
 * under Item. Each ad can list property ads, each naming a property by id and name, as well as
 * property ids, a media vault entry holding a relative path, and an image route. TenantAppAdFile
 * has no members.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class TenantAppAd
    {
        public Guid FileEntryId { get; set; }

        public Guid Id { get; set; }

        public bool IsActive { get; set; }

        public string Link { get; set; }

        public TenantAppAdFile File { get; set; }

        public IEnumerable<TenantAppPropertyAdRest> PropertyAds { get; set; }

        public IEnumerable<Guid> PropertyIds { get; set; }
        public CoreMediaVaultEntryPoco CoreMediaVaultEntry { get; set; }
        public string AdImageRoute { get; set; }
    }

    public class TenantAppAdRest
    {
        public List<TenantAppAd> Item { get; set; }
    }

    public class CoreMediaVaultEntryPoco
    {
        public string RelativePath { get; set; }
    }

    public class TenantAppPropertyAdRest
    {
        public PropertyRest Property { get; set; }
    }

    public class TenantAppAdFile
    {
    }

    public class PropertyRest
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
