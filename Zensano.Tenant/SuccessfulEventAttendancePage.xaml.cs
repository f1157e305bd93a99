/*
 * Page that takes its view model in the constructor, passes it to the generic base page, then
 * loads its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SuccessfulEventAttendancePage : BindableNavigablePage<SuccessfulEventAttendanceViewModel>
	{
		public SuccessfulEventAttendancePage(SuccessfulEventAttendanceViewModel vm) : base(vm)
		{
			// Builds the controls from the XAML markup, which the attribute above has compiled at
			// build time.
			InitializeComponent();
		}
	}
}
