/*
 * Grid-based view whose child elements are declared in its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class ParkingControlTemplate : Grid
    {
        public ParkingControlTemplate()
        {
            // Builds the XAML-declared children; without it the grid stays empty.
            InitializeComponent();
        }
    }
}
