namespace Zensano.Tenant.CustomizedControls
{
    /// <summary>
    /// A custom Grid control.
    /// </summary>
    public class Grid : Xamarin.Forms.Grid
    {
    }
}
