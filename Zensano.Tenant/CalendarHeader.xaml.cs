/*
 * Defines a Xamarin.Forms data template whose content comes from paired XAML.
 */
namespace Zensano.Tenant {
	public partial class CalendarHeader : global::Xamarin.Forms.DataTemplate {
		public CalendarHeader() {
			// Builds the template's content from the XAML markup.
			InitializeComponent();
		}
	}
}
