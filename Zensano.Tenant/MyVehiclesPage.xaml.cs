/*
 * Page whose constructor hands its view model to the generic base page, then loads its XAML
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
	public partial class MyVehiclesPage : BindableNavigablePage<MyVehiclesViewModel>
	{
		public MyVehiclesPage(MyVehiclesViewModel vm) : base(vm)
			=> InitializeComponent();
	}
}
