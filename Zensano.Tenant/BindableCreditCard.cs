/*
 * Turns a stored card record into bindable display and entry fields for the payment screen. The
 * constructor copies the record, picks a brand image, and builds a masked number and an MMYY
 * expiry string. With no record it sets only TypeName, so the object serves as an empty entry
 * form. CardNumber and ExpiryDate store the raw typed text and reformat it on every read.
 */
using System;

using Zensano.Data;
using Zensano.Tenant.Domain;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Zensano.Tenant
{
	public class BindableCreditCard : BaseViewModel
	{
		public BindableCreditCard(CreditCard domain)
		{
			if (domain is not null)
			{
				TypeName = domain.TypeName;
				TypeId = domain.TypeId;
				LastDigits = domain.LastDigits;
				IsDefault = domain.IsDefault;
				if (domain.Type.HasValue)
				{
					ImageSource creditCardImageSource = null;

					// An unlisted brand leaves the image null, as does a record with no Type.
					switch (domain.Type!.Value)
					{
						case CreditCardType.Visa:
							creditCardImageSource = Images.CardVisaSource;
							break;
						case CreditCardType.MasterCard:
							creditCardImageSource = Images.CardMastercardSource;
							break;
						case CreditCardType.AmericanExpress:
							creditCardImageSource = Images.CardAmexSource;
							break;
						case CreditCardType.DinersClub:
							creditCardImageSource = Images.CardDinersSource;
							break;
						case CreditCardType.Discover:
							creditCardImageSource = Images.CardDiscoverSource;
							break;
						case CreditCardType.Jcb:
							creditCardImageSource = Images.CardJCBSource;
							break;
						case CreditCardType.UnionPay:
							creditCardImageSource = Images.CardUnionPaySource;
							break;
						case CreditCardType.Maestro:
							creditCardImageSource = Images.CardMaestroSource;
							break;
					}
					CreditCardImageSource = creditCardImageSource;
				}

				// Last digits such as 1234 are left-padded with asterisks to 16 characters, then
				// passed through AddSpaceAfterNChar(1).
				ExistingCreditCardNumber = domain.CardLastFour.PadLeft(16, '*').AddSpaceAfterNChar(1);
				// These replace the TypeName and LastDigits copied above, so TypeName ends as
				// nameof(CreditCard) and LastDigits comes from CardLastFour.
				TypeName = nameof(CreditCard);
				LastDigits = domain.CardLastFour;

				// Single-digit months get a leading zero: month 3, year 2027 gives 0327, which the
				// ExpiryDate getter shows as 03/27; month 11 gives 1127.
				ExpiryDate = domain?.CardExpiryMonth.ToString().Length >= 2 ? $"{domain.CardExpiryMonth}{(domain.CardExpiryYear % 100)}" : $"0{domain.CardExpiryMonth}{(domain.CardExpiryYear % 100)}";
			}
			else
			{
				TypeName = nameof(CreditCard);
			}
		}

		public ImageSource CreditCardImageSource { get; }
		public string TypeName { get; set; }
		public string TypeId { get; set; }
		public string LastDigits { get; set; }
		public bool IsDefault { get; set; }

		private string _existingCreditCardNumber;
		public string ExistingCreditCardNumber
		{
			get => _existingCreditCardNumber;
			set => SetProperty(ref _existingCreditCardNumber, value);
		}

		private string _cardNumber;
		public string CardNumber
		{
			get
			{
				if (!string.IsNullOrEmpty(_cardNumber))
				{
					// Only the returned value is cleaned with digitsRegex and grouped with
					// AddSpaceAfterNChar(4); the stored text is left as typed.
					return StringExtensions.digitsRegex.Replace(_cardNumber, string.Empty).AddSpaceAfterNChar(4); ;
				}

				return _cardNumber;
			}
			set => SetProperty(ref _cardNumber, value);
		}

		private string _cvv;
		public string Cvv
		{
			get => _cvv;
			set => SetProperty(ref _cvv, value);
		}

		private string _expiryDate;
		public string ExpiryDate
		{
			get
			{
				if (!string.IsNullOrEmpty(_expiryDate))
				{
					string expiryDate = StringExtensions.digitsRegex.Replace(_expiryDate, string.Empty);
					// A cleaned value starting with 2 to 9 is read as a one-digit month and
					// prefixed, so 925 becomes 0925 and then 09/25; values starting with 0 or 1
					// stay as typed, so 1225 becomes 12/25.
					if (expiryDate.Length > 0 && !expiryDate.StartsWith("0") && !expiryDate.StartsWith("1"))
					{
						expiryDate = expiryDate.Insert(0, "0");
					}

					if (expiryDate.Length > 2)
					{
						expiryDate = expiryDate.Insert(2, "/");
					}

					return expiryDate;
				}

				return _expiryDate;
			}
			set => SetProperty(ref _expiryDate, value);
		}
	}
}
