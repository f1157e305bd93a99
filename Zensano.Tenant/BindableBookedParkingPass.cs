/*
 * Wraps a BookedReservation for display. It copies the parking name and formats the start and end
 * times once, as fixed invariant-culture strings with a 12-hour clock and AM/PM.
 */
using System.Globalization;
using Zensano.Data;

namespace Zensano.Tenant
{
	public class BindableBookedParkingPass : BaseViewModel
	{
		string _parkingSpot;
		string _endTime;
		string _startTime;

		public BindableBookedParkingPass(BookedReservation parkingPass)
		{
			ParkingSpot = parkingPass.ParkingName;
			// These strings are not recomputed, so later changes to the reservation are not shown.
			StartTime = parkingPass.StartTime.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);
			EndTime = parkingPass.EndTime.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);
		}

		public string StartTime {
			get { return _startTime; }
			set
			{
				SetProperty(ref _startTime, value);
			}
		}

		public string EndTime {
			get { return _endTime; }
			set
			{
				SetProperty(ref _endTime, value);
			}
		}

		public string ParkingSpot {
			get { return _parkingSpot; }
			set
			{
				SetProperty(ref _parkingSpot, value);
			}
		}
	}
}
