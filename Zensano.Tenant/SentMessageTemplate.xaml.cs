/*
 * ViewCell code-behind that only loads the layout defined in XAML.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
	public partial class SentMessageTemplate : ViewCell
	{
        public SentMessageTemplate ()
		{
			InitializeComponent ();
		}
	}
}
