/*
 * View whose content comes from compiled XAML markup, built when the constructor runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TicketTemplate : CTGrid
    {
		public TicketTemplate()
		{
			// Creates the XAML-declared children; they don't exist until this call returns.
			InitializeComponent();
		}
    }
}
