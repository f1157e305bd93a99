/*
 * Backs the confirmation screen shown after a parking payment. The constructor takes the booked
 * reservations, sorts them by start time and wraps each one in a bindable pass for display. The
 * page header comes from base-class overrides, with a localized title. The "got it" command
 * navigates back to the root page, with IsBusy raised while the navigation runs.
 */
using Zensano.Tenant.Mobile.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Data;
using Plugin.FirebasePushNotification;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
	public class SuccessfulParkingPaymentViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        bool _isBusy;
        bool _isLoading;
        ObservableCollectionFast<BindableBookedParkingPass> _bookedReservations;
        public System.Guid ReservationIds;

        public SuccessfulParkingPaymentViewModel(
            IEnumerable<BookedReservation> bookedReservations)
        {
            GotItCommand = new AsyncCommand(GotItAsync);
            // Sorted ascending, so passes starting at 10:00 and 08:00 display 08:00 first; ToList
            // materializes the sequence once, before the collection is built.
            BookedReservations =
                new ObservableCollectionFast<BindableBookedParkingPass>(bookedReservations
                    .OrderBy(reservation => reservation.StartTime)
                    .Select(reservation => new BindableBookedParkingPass(reservation))
                    .ToList());
        }

        public ObservableCollectionFast<BindableBookedParkingPass> BookedReservations
        {
            get => _bookedReservations;
            set => SetProperty(ref _bookedReservations, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
	        set => SetProperty(ref _isLoading, value);
		}

	    public ICommand GotItCommand { get; }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override System.EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString] public override string PageTitle => LocalizedString("ParkingPassPayment");

		async Task GotItAsync()
		{
			// IsBusy stays true until the awaited pop has finished, then returns to false.
			IsBusy = true;

			await NavPage.PopToRootAsync(true, false);

			IsBusy = false;
		}
	}
}
