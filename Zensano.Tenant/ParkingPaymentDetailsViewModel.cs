/*
 * Manages the customer's saved parking payment card. It loads the card when the page appears and
 * deletes it after a confirmation popup. A card can be added from typed fields that are checked
 * locally, or from a tokenization web page that returns the card details in a redirect URL. The
 * typed path reads CreditCard.CardNumber, ExpiryDate and Cvv, validates them and sends
 * CreditCardDetails to the payment service. After a successful save or delete the card is reloaded
 * or rebuilt, and HasCard tells the view whether a card exists.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;

using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;

using CreditCardValidator;

using Newtonsoft.Json;

using Xamarin.CommunityToolkit.ObjectModel;

using Xamarin.Forms;

namespace Zensano.Tenant
{
	public class ParkingPaymentDetailsViewModel : BaseViewModel, IDefaultControlTemplateUser
	{
		#region private fields

		private BindableCreditCard _creditCard;
		private string _validationError;
		private bool _isBusy;
		private bool _isLoading;
		private bool _hasCard;
		private readonly IPaymentService _paymentService;
		private readonly ILookupPropertyService _lookupPropertyService;
		private readonly IUserContext _userContext;
		private string _tokenizationUrl;

		#endregion

		#region constructors

		public ParkingPaymentDetailsViewModel(IPaymentService paymentService, IUserContext userContext, ILookupPropertyService lookupPropertyService)
		{
			_paymentService = paymentService;
			_lookupPropertyService = lookupPropertyService;
			_userContext = userContext;

			ValidateCreditCardCommand = new AsyncCommand(ValidateCreditCardAsync);
			OnDeleteCardTappedCommand = new AsyncCommand(OnDeleteCardTappedAsync);
			ClosePopupCommand = new AsyncCommand(ClosePopupAsync);
			DeleteCardCommand = new AsyncCommand(DeleteCardAsync);

			// Fetched once, at construction, for the tokenization web view.
			TokenizationUrl = _paymentService.GetCardTokenizationUrl();
		}

		#endregion

		#region public properties

		public string TokenizationUrl
		{
			get => _tokenizationUrl;
			set => SetProperty(ref _tokenizationUrl, value);
		}

		public bool IsLoading
		{
			get => _isLoading;
			set => SetProperty(ref _isLoading, value);
		}

		/// <summary>
		/// False when there is no current property.
		/// </summary>
		public bool IsTicketDisclaimerEnabled => _lookupPropertyService.GetCurrentProperty()?.IsTicketAppointmentDisclaimerEnabled ?? false;

		public bool HasCard
		{
			get => _hasCard;
			set => SetProperty(ref _hasCard, value);
		}

		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}

		public BindableCreditCard CreditCard
		{
			get => _creditCard;
			set => SetProperty(ref _creditCard, value);
		}

		public override string LeftIcon => Images.BlueLeftArrow18;
		public override EventHandler LeftIconClick => null;
		public override Color LeftIconColor => Color.Default;

		[LocalizedString]
		public override string PageTitle => LocalizedString("PaymentDetails");

		public ICommand ValidateCreditCardCommand { get; }
		public IAsyncCommand OnDeleteCardTappedCommand { get; }
		public IAsyncCommand ClosePopupCommand { get; }
		public IAsyncCommand DeleteCardCommand { get; }

		#endregion

		#region public methods

		public override async void OnAppearing()
		{
			base.OnAppearing();

			await LoadData();
		}

		private async Task LoadData()
		{
			// Any failure while loading shows a generic toast; IsLoading is cleared on both paths,
			// since OnAppearing is async void.
			try
			{
				IsLoading = true;
				await LoadBanquestCustomerCard();
				IsLoading = false;
			}
			catch
			{
				await ToastProvider.ShowGenericErrorToastAsync();
				IsLoading = false;
			}

		}

		public async Task SaveCardAsync(string url, WebView webView)
		{
			// The URL must carry an encodedCardDetails query value holding base64 of ASCII JSON
			// for CreditCardDetails; if that value is missing, Convert.FromBase64String throws and
			// nothing here catches it.
			var uri = new Uri(url);

			string queryStringValue = HttpUtility.ParseQueryString(uri.Query).Get("encodedCardDetails");
			var base64EncodedBytes = System.Convert.FromBase64String(queryStringValue);
			string jsonString = Encoding.ASCII.GetString(base64EncodedBytes);

			var card = JsonConvert.DeserializeObject<CreditCardDetails>(jsonString);

			var successfullySaved = await _paymentService.SaveCardInformationAsync(card);

			// Property changes, toasts and the reload run on the main thread; the web view is
			// reloaded after both success and failure.
			await Device.InvokeOnMainThreadAsync(async () =>
			{
				if (successfullySaved)
				{
					// Only the last four digits and the expiry are known here, so the rebuilt card
					// has no brand image.
					CreditCard = new BindableCreditCard(new Zensano.Data.CreditCard
					{
						CardLastFour = card.Last4,
						CardExpiryMonth = card.ExpiryMonth,
						CardExpiryYear = card.ExpiryYear
					});
					HasCard = true;
					await ToastProvider.ShowSuccessToastAsync(LocalizedString("PaymentCardSavedSuccess"));
				}
				else
				{
					await ToastProvider.ShowGenericErrorToastAsync();
				}

				webView.Reload();
			});
		}
		#endregion

		#region private methods

		private async Task LoadBanquestCustomerCard()
		{
			var card = await _paymentService.LoadPaymentCustomerCard();
			// HasCard is raised again explicitly after SetProperty.
			HasCard = card is not null;
			RaisePropertyChanged(nameof(HasCard));
			// A new BindableCreditCard is built even when no card exists, so after a successful
			// load CreditCard is not null and can serve as the entry form.
			CreditCard = new BindableCreditCard(card);
		}

		private async Task OnDeleteCardTappedAsync()
		{
			// The popup receives this view model.
			var popup = new CardDeletionConfirmationPopup(this);
			await NavPage.PushRgPluginsModalAsync(popup, false);
		}

		private async Task ClosePopupAsync()
		{
			await NavPage.PopRgPluginsModalAsync();
		}

		private async Task DeleteCardAsync()
		{
			if (!(CreditCard is null))
			{
				// Execute starts closing the popup without awaiting it, so the delete request runs
				// alongside the dismissal.
				ClosePopupCommand.Execute(null);

				if (await _paymentService.DeleteCardAsync())
				{
					await ToastProvider.ShowSuccessToastAsync(LocalizedString("RemoveCardSuccess"));
					// If the service no longer returns a card, reloading sets HasCard to false and
					// replaces CreditCard with an empty form object.
					await LoadBanquestCustomerCard();
					RaisePropertyChanged(nameof(CreditCard));
				}
				else
				{
					await ToastProvider.ShowErrorToastAsync(LocalizedString("RemoveCardFailure"));
				}
			}
		}

		/// <summary>
		/// Runs three checks in order: number, then expiry, then security code. Each failure stores
		/// a localized message in _validationError, shows it, clears IsBusy and returns before
		/// anything is sent.
		/// </summary>
		private async Task ValidateCreditCardAsync()
		{
			IsBusy = true;
			_validationError = string.Empty;

			// Check if the Credit Card number is valid
			string creditCardNumber = string.Empty;
			bool creditCardNumberIsValid = false;
			if (!string.IsNullOrEmpty(CreditCard.CardNumber))
			{
				creditCardNumber = StringExtensions.digitsRegex.Replace(CreditCard.CardNumber, "");
				var detector = new CreditCardValidator.CreditCardDetector(creditCardNumber);
				// The number passes only if the detector recognises a brand and IsValid succeeds.
				creditCardNumberIsValid = detector.Brand != CardIssuer.Unknown && detector.IsValid();
			}

			if (!creditCardNumberIsValid)
			{
				_validationError = LocalizedString("CreditCardNumberIsInvalid");
				await ToastProvider.ShowErrorToastAsync(_validationError);
				IsBusy = false;
				return;
			}

			// Check if the Credit Card expiration month/year is valid
			DateTime currentDate = DateTime.UtcNow;
			// The parse result is ignored; if parsing fails, ccExpirationDate keeps
			// DateTime.MinValue, which is earlier than any current month and so is reported as an
			// expired card.
			DateTime.TryParseExact(CreditCard.ExpiryDate, new[] { "MM/yy", "MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var ccExpirationDate);

			// Ensure that the card has not expired
			bool creditCardInDate = new DateTime(currentDate.Year, currentDate.Month, 1) <= new DateTime(ccExpirationDate.Year, ccExpirationDate.Month, 1);

			// Both dates are reduced to the first of the month, so a card that expires this month
			// is still accepted: in March 2025, 03/25 passes and 02/25 fails.
			if (!creditCardInDate)
			{
				_validationError = LocalizedString("ExpiryDateInvalid");
				await ToastProvider.ShowErrorToastAsync(_validationError);
				IsBusy = false;
				return;
			}

			// American Express needs a four-digit code and other brands need three; a null Cvv
			// counts as length zero.
			if ((CreditCard.Cvv?.Length ?? 0) != (new CreditCardValidator.CreditCardDetector(creditCardNumber).Brand == CardIssuer.AmericanExpress ? 4 : 3))
			{
				_validationError = LocalizedString("SecurityCodeInvalid");
				await ToastProvider.ShowErrorToastAsync(_validationError);
				IsBusy = false;
				return;
			}

			var user = _userContext.GetUserInfo();
			// Month and year are split at the slash the ExpiryDate getter inserts, so 09/25 gives
			// month 09 and year 25.
			var ccDetails = new CreditCardDetails
			{
				Number = creditCardNumber,
				ExpirationMonth = CreditCard.ExpiryDate.Substring(0, 2),
				ExpirationYear = CreditCard.ExpiryDate.Substring(3),
				CVV = CreditCard.Cvv,
				CardholderName = $"{user.FirstName} {user.LastName}"
			};

			// A failed save shows no toast; IsBusy is cleared either way.
			if (await _paymentService.SaveCardInformationAsync(ccDetails))
			{
				await ToastProvider.ShowSuccessToastAsync(LocalizedString("YourCardHasBeenSuccesfullyUpdated"));
				await LoadData();
			}

			IsBusy = false;
		}
		#endregion
	}
}
