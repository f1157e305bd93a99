using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CTGrid control.
    /// </summary>
    public class CTGrid : Grid
    {
    }
}
