using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CTStackLayout control.
    /// </summary>
    public class CTStackLayout : StackLayout
    {
    }
}
