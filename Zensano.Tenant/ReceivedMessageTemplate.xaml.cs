/*
 * Code-behind for a ViewCell; its visual content comes entirely from XAML.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
	public partial class ReceivedMessageTemplate : ViewCell
	{
		public ReceivedMessageTemplate ()
		{
			InitializeComponent ();
		}
	}
}
