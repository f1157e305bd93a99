/*
 * Builds display strings for a parking pass from four sources: a pending selection of vehicles and
 * dates, a list of passes merged into one span, a single pass, or a single pass with a tap
 * callback. Each constructor fills a different subset of properties, and unset ones keep their
 * defaults. Only the callback constructor creates TappedCommand, which hands this pass to the
 * callback. Formats without a culture argument, such as "MM/dd/yyyy", take their date separator
 * and month names from the current culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Data;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant
{
	public class BindableParkingPass : BaseViewModel
	{
		#region BackingFields
		readonly Func<BindableParkingPass, Task> _onParkingPassTapped;
		int _days;
		string _registrationPrice;
		string _sector;
		string _overviewTimeBooked;
		string _overviewTimeHoursBooked;
		string _formattedStartHours;
		string _formattedDateCreated;
		string _formattedStartTime;
		#endregion

		#region Constructors
		/// <summary>
		/// Start and end dates are treated as midnight values, and startHour is added to turn them
		/// into clock times.
		/// </summary>
		public BindableParkingPass (ObservableCollectionFast<BindableVehicle> selectedVehicles, DateTime selectedStartDate, DateTime selectedEndDate, int startHour)
		{
			SelectedVehicles = selectedVehicles;
			// SelectedVehicles is an auto-property with no notification of its own, so the change
			// is raised by hand.
			RaisePropertyChanged(nameof(SelectedVehicles));
			StartTime = selectedStartDate;
			EndTime = selectedEndDate;

			FormattedDateCreated = DateTime.Now.ToString("MM/dd/yyyy");
			// The shown end date is the day after the last selected day, at the start hour. For
			// example, a last day X with startHour 9 shows the date of X+1. The line below gives
			// the same clock time because adding a day does not change it.
			OverviewTimeBooked = selectedEndDate.AddDays(1).AddHours(startHour).ToString("MM/dd/yyyy");
			OverviewTimeHoursBooked = EndTime.AddHours(startHour).ToString("hh:mm tt", CultureInfo.InvariantCulture);
			FormattedStartHours = StartTime.AddHours(startHour).ToString("hh:mm tt", CultureInfo.InvariantCulture);
			// Subtracting .Date values drops the time of day, so only calendar days are counted.
			var timeSpan = selectedEndDate.Date - selectedStartDate.Date;
			int totalDays = (int) timeSpan.TotalDays;
			totalDays++; //Since 2 dates given are inclusive we add a one day. ex, 12/1 - 12/2 should be 2 days
			Days = totalDays;
			FormattedStartTime = selectedStartDate.AddHours(startHour).ToString("MM/dd/yyyy");
		}

		/// <summary>
		/// Needs a non-empty list in which at least one pass has a StartTime and one has an
		/// EndTime. Min and Max skip nulls, and .Value throws if nothing is left.
		/// </summary>
		public BindableParkingPass (List<ParkingPass> parkingPasses)
		{
			var timeSpan = parkingPasses
			.Max(pp => pp.EndTime) - parkingPasses.Min(pp => pp.StartTime);
			StartTime = parkingPasses.Min(pp => pp.StartTime).Value;
			EndTime = parkingPasses.Max(pp => pp.EndTime).Value;
			FormattedDateCreated = parkingPasses.First().DateCreated?.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);

			// Id, plates and spot come from the first pass only.
			TenantInstantParkReservationId = parkingPasses.First().Id;
			// Here RegistrationPrice holds only the plates, never null. The callback constructor
			// adds a price instead.
			RegistrationPrice = parkingPasses.First().LicensePlates ?? "";
			Sector = parkingPasses.First().ParkingSpot;
			// Unlike the first constructor, this count is the truncated span with no +1. For
			// example, 09:00 to 09:00 two days later gives 2, and 09:00 to 08:00 two days later
			// (47 hours) gives 1.
			int totalDays = (int) timeSpan.Value.TotalDays;
			Days = totalDays;
			OverviewTimeBooked = EndTime.ToString("MM/dd/yyyy");
			FormattedStartTime = StartTime.ToString("MM/dd/yyyy");
			OverviewTimeHoursBooked = EndTime.ToString("hh:mm tt", CultureInfo.InvariantCulture);
			FormattedStartHours = StartTime.ToString("hh:mm tt", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Sets only the sector and the four date and hour strings. Both times must be non-null.
		/// </summary>
		public BindableParkingPass (ParkingPass domain)
		{
			Sector = domain.ParkingSpot;
			OverviewTimeBooked = domain.EndTime.Value.ToString("MM/dd/yyyy");

			FormattedStartTime = domain.StartTime.Value.ToString("MM/dd/yyyy");
			OverviewTimeHoursBooked = domain.EndTime.Value.ToString("hh:mm tt", CultureInfo.InvariantCulture);
			FormattedStartHours = domain.StartTime.Value.ToString("hh:mm tt", CultureInfo.InvariantCulture);
		}

		public BindableParkingPass (ParkingPass parkingPass, Func<BindableParkingPass, Task> onParkingPassTapped)
		{
			TenantInstantParkReservationId = parkingPass.Id;
			// The end is moved back one day so the last day shown is the last booked day. For
			// example, a start on the 5th and an end on the 7th gives a range ending on the 6th.
			// An end on the 6th gives the 5th, which equals the start, so a single day is shown.
			var endDate = parkingPass.EndTime.Value.Date.AddDays(-1);
			if (endDate != parkingPass.StartTime.Value.Date)
				TimeBooked = string.Format("{0:MMM dd} - {1:MMM dd}", parkingPass.StartTime.Value, endDate);
			else
				TimeBooked = endDate.ToString("MMM dd");
			Sector = parkingPass.ParkingSpot;
			_onParkingPassTapped = onParkingPassTapped;
			TappedCommand = new AsyncCommand(OnParkingPassTappedAsync);
			FormattedStartTime = parkingPass.StartTime.Value.ToString("MM/dd/yyyy");
			ProcessPaymentAmount(parkingPass);
		}
		#endregion

		#region Properties
		public string FormattedDateCreated {
			get { return _formattedDateCreated; }
			set
			{
				SetProperty(ref _formattedDateCreated, value);
			}
		}

		public string FormattedStartHours {
			get { return _formattedStartHours; }
			set
			{
				SetProperty(ref _formattedStartHours, value);
			}
		}

		public string FormattedStartTime {
			get { return _formattedStartTime; }
			set
			{
				SetProperty(ref _formattedStartTime, value);
			}
		}

		public DateTime StartTime{ get; set; }

		public DateTime EndTime{ get; set; }

		public ObservableCollectionFast<BindableVehicle> SelectedVehicles {get;set;}

		public int Days{ 
			get { return _days; }
			set
			{
				SetProperty(ref _days, value);
			}
		}

		public Guid TenantInstantParkReservationId{ get; set; }

		public string RegistrationPrice {
			get { return _registrationPrice; }
			set
			{
				SetProperty(ref _registrationPrice, value);
			}
		}

		public string Sector{ 
			get { return _sector; }
			set
			{
				SetProperty(ref _sector, value);
			}
		}

		public string OverviewTimeBooked { 
			get { return _overviewTimeBooked; } 
			set { 
				SetProperty(ref _overviewTimeBooked, value); 
			} 
		}

		public string OverviewTimeHoursBooked { 
			get { return _overviewTimeHoursBooked; } 
			set { 
				SetProperty(ref _overviewTimeHoursBooked, value); 
			} 
		}

		public ICommand TappedCommand { get; set; }

		public string TimeBooked { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// If TotalAmount fails to parse, total stays 0 and the text shows $0.00. For example,
		/// plates "ABC123" with amount "12.5" gives "ABC123 - $12.50".
		/// </summary>
		void ProcessPaymentAmount(ParkingPass parkingPass)
		{
			double total;
			double.TryParse(parkingPass.TotalAmount, out total);
			RegistrationPrice = string.Format("{0} - ${1:0.00}", parkingPass.LicensePlates, total);
		}

		/// <summary>
		/// Runs the stored callback with this pass.
		/// </summary>
		Task OnParkingPassTappedAsync()
		{
			return _onParkingPassTapped(this);
		}
		#endregion
	}
}
