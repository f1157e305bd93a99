using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CTAutoSizeLabel control.
    /// </summary>
    public class CTAutoSizeLabel : Label
    {
    }
}
