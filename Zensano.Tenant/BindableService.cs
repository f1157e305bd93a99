/*
 * Copies a service vendor's display fields into one object of plain settable properties for
 * binding, and works out once, in the constructor, whether the website and email entries exist;
 * Image is not set here.
 */
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using IOFile = System.IO.File;
using IOPath = System.IO.Path;

namespace Zensano.Tenant;

public class BindableService
{
    public BindableService(TenantAppServiceVendor service)
    {
        Category = service.CategoryName;
        Name = service.Name;
        Phone = service.CellPhone;
        Link = service.Link;
        Email = service.Email;
        // An empty Link counts as absent, but a whitespace-only Link counts as present, unlike
        // Email on the next line. Neither flag is recomputed if Link or Email is set later.
        HasWebsiteLink = !string.IsNullOrEmpty(Link);
        HasEmail = !string.IsNullOrWhiteSpace(Email);
        Address = service.Address;
    }

    public string Category { get; set; }

    public ImageSource Image { get; set; }

    public string Name { get; set; }

    public string Phone { get; set; }

    public string Link { get; set; }

    public string Address { get; set; }

    public string Email { get; set; }

    public bool HasWebsiteLink { get; set; }
    public bool HasEmail { get; set; }
}
