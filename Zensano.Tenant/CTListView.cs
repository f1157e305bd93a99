using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CTListView control.
    /// </summary>
    public class CTListView : ListView
    {
    }
}
