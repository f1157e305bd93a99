using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom Frame for the quick links; its renderer gives it a raised blue shadow.
    /// </summary>
    public class CTQuickLinkFrame : Frame
    {
    }
}
