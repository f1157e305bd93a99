/*
 * Creates this view model through the Autofac container and submits an instant parking
 * reservation. ResolveInstance hands its four arguments to the container as typed parameters,
 * which are matched to constructor parameters by type. ProceedAsync checks that a payment card is
 * on file and sends the reservation with its invoice. On success it pushes a page for the returned
 * data.
 */
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Zensano.Tenant
{
    public partial class InstantParkReceiptViewModel
    {
        /// <summary>
        /// Typed parameters are matched by type, so the constructor needs one parameter each of
        /// bool, Guid?, StartEndDatetime and the vehicle collection.
        /// </summary>
        public static InstantParkReceiptViewModel ResolveInstance(bool isPaymentRequest, Guid? parkingPassId, StartEndDatetime startEndDatetime = null, ObservableCollectionFast<BindableVehicle> selectedVehicles = null)
        {
            return DIContainer.Instance.Resolve<InstantParkReceiptViewModel>(
                new TypedParameter(typeof(bool), isPaymentRequest),
                new TypedParameter(typeof(Guid?), parkingPassId),
                new TypedParameter(typeof(StartEndDatetime), startEndDatetime),
                new TypedParameter(typeof(ObservableCollectionFast<BindableVehicle>), selectedVehicles));
        }

        private async Task ProceedAsync()
        {
            // Does nothing while a request is running or until ReadAndAgree is set.
            if (IsBusy || !ReadAndAgree)
                return;

            var card = await _paymentService.LoadPaymentCustomerCard();
            // Without a saved card the user is sent to enter payment details instead, and no
            // reservation is made.
            if (card == null)
            {
                await ParkingPaymentDetailsAsync();
                return;
            }

            // The disclaimer and the busy flag stay on only around the create call, and both are
            // cleared before the result is examined.
            ShowReservationDisclaimer = true;
            IsBusy = true;

            // The selected dates and the current property id are read with .Value, so each must be
            // set by now or this throws. The invoice amount is the price less tax: a price of
            // 12.50 with tax of 1.25 gives Amount "11.25" and Tax "1.25".
            var createParkingReservationArgs = new CreateTenantInstantParkReservationArgs
            {
                TenantInstantParkReservation = new TenantInstantParkReservation
                {
                    StartTime = _selectedStartDate.Value,
                    EndTime = _selectedEndDate.Value,
                    PropertyId = _userContext.GetCurrentPropertyId().Value,
                },
                VehicleIds = _selectedVehicles.Select(v => v.Id).ToList(),
                TenantInstantParkInvoice = new TenantInstantParkInvoice
                {
                    PriceTypeId = _priceTypeId,
                    Amount = $"{(_price - _taxAmount):0.00}",
                    Tax = $"{_taxAmount:0.00}",
                },
                TotalAmount = totalAmount,
                TaxAmount = _taxAmount,
            };

            var response = await _instantParkService.CreateInstantParkReservationAsync(createParkingReservationArgs);

            ShowReservationDisclaimer = false;
            IsBusy = false;

            if (response?.IsSuccess != true || response.Data == null)
            {
                // A failed response that carries an Error gets no toast here. Only failures
                // without one show the generic message.
                if (response?.Error == null)
                    await ToastProvider.ShowErrorToastAsync(LocalizedString("CreatingReservationError"));
                return;
            }

            // The reservation data is handed to the success page, which is pushed onto the
            // navigation stack.
            var viewModel = new SuccessfulParkingPaymentViewModel(response.Data);
            var page = PageResolver.ResolvePage(viewModel);
            await NavPage.PushPageAsync(page);
        }
    }
}
