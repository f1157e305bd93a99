/*
 * Presents two notification switches and keeps them in step with local push settings and a remote
 * event-reminder status. The constructor starts Init on the main thread. Init loads the local
 * toggle through the property setter, then loads the remote reminder value, and shows a toast if
 * either step fails. Turning push notifications off also turns the event reminder off, and every
 * change to the reminder is sent to the service.
 */
using System;
using System.Threading.Tasks;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Zensano.Tenant
{
	public class NotificationsViewModel : BaseViewModel, IDefaultControlTemplateUser
	{
		#region enum

		private enum SwitchType
		{
			None,
			PushNotifications,
			Sound,
			ShowOnLockedScreen
		}

		#endregion

		#region private fields

		private readonly IPushNotificationSettings _pushNotificationSettings;

		private bool _isBusy;

		private bool _pushNotificationsIsToggled;
		private bool _eventReminderIsToggled;

		private readonly IPushNotificationService _pushNotificationService;

		#endregion

		#region constructors

		public NotificationsViewModel(IPushNotificationSettings pushNotificationSettings, IPushNotificationService pushNotificationService)
		{
			_pushNotificationSettings = pushNotificationSettings;
			_pushNotificationService = pushNotificationService;

			Init();
		}

		#endregion

		#region public properties

		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}

		public override string LeftIcon => Images.ArrowLeftIcon;
		public override EventHandler LeftIconClick => null;
		public override Color LeftIconColor => Color.Default;

		[LocalizedString]
		public override string PageTitle => LocalizedString("Notifications");

		#endregion

		#region public properties

		public bool PushNotificationsIsToggled
		{
			get => _pushNotificationsIsToggled;
			set
			{
				// PushNotificationSwitchToggled runs on every assignment, including the one from
				// Init, because the SetProperty result is not checked; it writes the value back to
				// settings and updates the subscription.
				SetProperty(ref _pushNotificationsIsToggled, value);
				PushNotificationSwitchToggled();

				if (!value)
				{
					EventReminderIsToggled = false;
				}
			}
		}

		public bool EventReminderIsToggled
		{
			get => _eventReminderIsToggled;
			set
			{
				// The change is applied later on the main thread, so the getter still returns the
				// old value right after assignment; assigning the current value makes no service
				// call.
				Device.BeginInvokeOnMainThread(async () =>
				{
					if (_eventReminderIsToggled != value)
					{
						SetProperty(ref _eventReminderIsToggled, value);
						await EventReminderSwitchToggled();
					}
				});
			}
		}

		#endregion

		private void Init()
		{
			Device.BeginInvokeOnMainThread(async () =>
			 {
				 IsBusy = true;
				 try
				 {
					 var isToggled = _pushNotificationSettings.GetNotificationsToggle();
					 PushNotificationsIsToggled = isToggled;
					 await FetchInitialEventReminderValueAsync();

				 }
				 catch
				 {
					 await Task.Run(async () =>
					 {
						 await ToastProvider.ShowErrorToastAsync(LocalizedString("ErrorLoadingNotificationSettings"));
					 });
				 }
				 finally
				 {
					 IsBusy = false;
				 }
			 });
		}

		public async Task FetchInitialEventReminderValueAsync()
		{
			// Sets the backing field directly and raises the change for EventReminderIsToggled
			// without going through its setter, so loading the stored status never sends a toggle
			// back to the service.
			SetProperty(ref _eventReminderIsToggled, await _pushNotificationService.GetEventReminderStatus(), nameof(EventReminderIsToggled));
		}

		#region private methods

		private void PushNotificationSwitchToggled()
		{
			// If storing the toggle fails, the subscription is left unchanged and an error toast
			// is shown, but the switch keeps its new value.
			if (!_pushNotificationSettings.UpdateNotificationsToggle(PushNotificationsIsToggled))
			{
				Task.Run(async () =>
				 {
					 await ToastProvider.ShowErrorToastAsync(LocalizedString("ErrorUpdatingNotificationSettings"));
				 });

				return;
			}

			_pushNotificationSettings.TogglePushNotificationSubscription(PushNotificationsIsToggled);
		}

		private async Task EventReminderSwitchToggled()
		{
			// On failure only a toast is shown, and the switch keeps the value the user set.
			if (!await _pushNotificationService.ToggleEventReminderAsync(EventReminderIsToggled))
			{
				await Task.Run(async () =>
				{
					await ToastProvider.ShowErrorToastAsync(LocalizedString("ErrorLoadingNotificationSettings"));
				});
			}
		}

		#endregion
	}
}
