/*
 * Turns one keychain record into display-ready values for binding. The constructor copies the id,
 * name, kind and raw time range, and capitalises and joins the weekday names. It converts the
 * start and end timestamps to New York time and formats them as short date-time strings. Its two
 * commands do no work of their own: each passes this instance back to a callback supplied by the
 * owner, which decides what a tap or delete means.
 */
using Zensano.Data;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant
{
	public class BindableButterflyKeychain
	{
		#region Delegates

		private readonly Func<BindableButterflyKeychain, Task> _onButterflyKeychainTapped;
		private readonly Func<BindableButterflyKeychain, Task> _onKeychainDeleteTapped;

		#endregion

		#region constructors

		public BindableButterflyKeychain(ButterflyKeychainData butterflyKeychain, Func<BindableButterflyKeychain, Task> onButterflyKeychainTapped, Func<BindableButterflyKeychain, Task> onKeychainDeleteTapped)
		{
			// One zone lookup serves both the start and end conversions below.
			var easternZone = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");

			Id = butterflyKeychain.Id;
			Name = butterflyKeychain.Attributes.Name;

			// Upper-cases only the first letter of each weekday, so ["monday", "friday"] becomes
			// "Monday, Friday".
			Weekdays = string.Join(", ", butterflyKeychain.Attributes.Weekdays.Select(s => $"{ char.ToUpper(s[0])}{ s.Substring(1, s.Length - 1)}"));
			
			var startsAtUtc = DateTime.Parse(butterflyKeychain.Attributes.StartsAt);
			// The parsed value is first brought to UTC and then shifted to Eastern time, so the
			// shown time follows New York offsets including daylight saving.
			startsAtUtc = TimeZoneInfo.ConvertTimeFromUtc(startsAtUtc.ToUniversalTime(), easternZone);
			// "g" is the current culture's short date plus short time.
			StartTime = startsAtUtc.ToString("g");

			var endsAt = DateTime.Parse(butterflyKeychain.Attributes.EndsAt);
			endsAt = TimeZoneInfo.ConvertTimeFromUtc(endsAt.ToUniversalTime(), easternZone);
			EndTime = endsAt.ToString("g");

			// Only the number of related virtual keys is kept, not the keys themselves.
			VirtualKeys = butterflyKeychain.Relationships.VirtualKeys.Data.Count;

			Kind = butterflyKeychain.Attributes.Kind;
			TimeFrom = butterflyKeychain.Attributes.TimeFrom;
			TimeTo = butterflyKeychain.Attributes.TimeTo;

			_onButterflyKeychainTapped = onButterflyKeychainTapped;
			_onKeychainDeleteTapped = onKeychainDeleteTapped;

			//Commands
			TappedCommand = new AsyncCommand(OnKeychainTappedAsync);
			DeleteKeychainCommand = new AsyncCommand(DeleteKeychainAsync);
		}

		#endregion constructors

		#region properties

		public ICommand DeleteKeychainCommand { get; set; }

		public string EndTime { get; set; }

		public string Id { get; set; }

		public string Kind { get; set; }

		public string Name { get; set; }

		public string StartTime { get; set; }

		public ICommand TappedCommand { get; set; }

		public string TimeFrom { get; set; }

		public string TimeTo { get; set; }

		public int VirtualKeys { get; set; }

		public string Weekdays { get; set; }

		#endregion properties

		#region methods

		private Task DeleteKeychainAsync()
		{
			// Passing this lets one shared handler in the owner know which keychain was targeted.
			return _onKeychainDeleteTapped(this);
		}

		private Task OnKeychainTappedAsync()
		{
			return _onButterflyKeychainTapped(this);
		}

		#endregion methods
	}
}
