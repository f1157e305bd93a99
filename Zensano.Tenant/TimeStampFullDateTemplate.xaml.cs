/*
 * ViewCell code-behind; the constructor builds the cell from its XAML markup.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
	public partial class TimeStampFullDateTemplate : ViewCell
	{
		public TimeStampFullDateTemplate ()
		{
			InitializeComponent ();
		}
	}
}
