/*
 * Shows a lease page whose three partial views for tabs, details and documents all share the
 * page's one view model.
 */
using Zensano.Tenant.Domain;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Zensano.Tenant
{
	public partial class LeaseView : BindableNavigablePage<LeaseViewModel>
	{
		protected override void SubscribeToViewModel()
		{
			base.SubscribeToViewModel();
			// Each partial gets the same instance, so a tab choice here and the shown details and
			// documents read one shared state.
			LeaseTabSelectorPartialView.ViewModel = ViewModel;
			LeaseDetailsPartialView.ViewModel = ViewModel;
			LeaseDocumentsPartialView.ViewModel = ViewModel;
		}

		public LeaseView(LeaseViewModel vm) : base(vm)
		{
			InitializeComponent();
		}
	}
}
