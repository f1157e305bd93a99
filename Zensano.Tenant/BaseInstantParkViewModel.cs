/*
 * Base view model for instant-park screens. It holds a busy flag and a parking-icon visibility
 * flag, and both notify bindings through SetProperty. It also opens a receipt page for a tapped
 * parking pass.
 */
using System;
using System.Threading.Tasks;
using Zensano.Data;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
	public class BaseInstantParkViewModel : BaseViewModel, IParkingControlTemplateUser, IDefaultControlTemplateUser
	{
		#region Backing Fields
		bool _isBusy;
		protected bool _hasPushedPage;
		bool _parkingIconFrameIsVisible;
		#endregion

		#region Properties
		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				SetProperty(ref _isBusy, value);
			}
		}

		public bool ParkingIconFrameIsVisible { 
			get { return _parkingIconFrameIsVisible; } 
			set { 
				SetProperty(ref _parkingIconFrameIsVisible, value); 
			} 
		}
		#endregion

		#region Methods
		/// <summary>
		/// This signature matches Func&lt;BindableParkingPass, Task&gt;, so it can be passed as the
		/// tap callback that BindableParkingPass takes.
		/// </summary>
		public async Task OnParkingPassTappedAsync(BindableParkingPass parkingPass)
		{
			// Set before the push is awaited, so derived classes see it as true while navigation
			// is still running.
			_hasPushedPage = true;
			var viewModel = InstantParkReceiptViewModel.ResolveInstance(false, parkingPass.TenantInstantParkReservationId);
			var page = PageResolver.ResolvePage<InstantParkReceiptViewModel>(viewModel);
			await NavPage.PushPageAsync(page, true);
		}
		#endregion
	}
}
