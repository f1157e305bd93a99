/*
 * Copies a TenantInstantParkCarEntry into bindable fields. TappedCommand passes this vehicle to
 * the callback supplied at construction. Of all the fields, only IsSelected raises change
 * notification.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Data;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant
{
	public class BindableVehicle : BaseViewModel
	{
		#region BackingFields
		readonly Func<BindableVehicle, Task> _onVehicleTapped;
		bool _isSelected;
		#endregion

		#region Constructors
		public BindableVehicle (TenantInstantParkCarEntry domain, Func<BindableVehicle, Task> onTicketTapped)
		{
			DateCreated = domain.DateCreated;
			DateUpdated = domain.DateUpdated;
			Description = domain.Description;
			Id = domain.Id;
			LicencePlate = domain.LicensePlate;
			TenantUserId = domain.TenantUserId;
			// The onTicketTapped argument is stored as the callback for vehicle taps.
			_onVehicleTapped = onTicketTapped;
			TappedCommand = new AsyncCommand(OnVehicleTappedAsync);
		}
		#endregion

		#region Properties
		public DateTime DateCreated { get; set; }

		public DateTime DateUpdated { get; set; }

		public string Description { get; set; }

		public ICommand DescriptionTapped { get; set; }

		public Guid Id { get; set; }

		/// <summary>
		/// Selection is the only state here that refreshes bindings when it changes. The other
		/// properties are effectively fixed once built.
		/// </summary>
		public bool IsSelected { 
			get { return _isSelected; } 
			set { 
				SetProperty(ref _isSelected, value); 
			} 
		}

		public string LicencePlate { get; set; }

		public ICommand TappedCommand { get; set; }

		public Guid TenantUserId { get; set; }
		#endregion

		#region Method
		Task OnVehicleTappedAsync()
		{
			return _onVehicleTapped(this);
		}
		#endregion
	}
}
