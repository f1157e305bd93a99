/*
 * Stores the user's push-notification preference locally and subscribes or unsubscribes a per-user
 * Firebase topic. With no stored value the preference counts as on. UpdateNotificationsToggle only
 * writes the preference, so changing the subscription needs a separate
 * TogglePushNotificationSubscription call.
 */
using Zensano.Data;
using Zensano.Data.Storage;
using Zensano.Data.Security;
using CrossPushNotification = Plugin.FirebasePushNotification.CrossFirebasePushNotification;

namespace Zensano.Tenant.Domain.Services
{
    public class PushNotificationSettings : IPushNotificationSettings
    {
        private const string _pushNotificationsToggledKey = "push_notifications_toggled";
        private readonly ILocalStorage _localStorage;
        private readonly IUserContext _userContext;

        public PushNotificationSettings(ILocalStorage localStorage, IUserContext userContext)
        {
            _localStorage = localStorage;
            _userContext = userContext;
        }

        public bool GetNotificationsToggle()
        {
            if (!_localStorage.TryGetPreference(_pushNotificationsToggledKey, out bool result))
            {
                return true;
            }

            return result;
        }

        /// <summary>
        /// Applies the stored preference to the subscription, using the same default of true as
        /// GetNotificationsToggle.
        /// </summary>
        public void InitPushNotificationSubscription()
        {
            bool value;
            if (_localStorage.TryGetPreference(_pushNotificationsToggledKey, out bool result))
            {
                value = result;
            }
            else
            {
                value = true;
            }

            TogglePushNotificationSubscription(value);
        }

        public void TogglePushNotificationSubscription(bool subscribe)
        {
            var userId = _userContext.GetUserId();
            // The topic is the user id, an underscore and the configured suffix, so user id 42
            // gives "42_" followed by the suffix.
            string topic = $"{userId}_{ApplicationSettings.PushNotificationTopicSuffix}";

            if (subscribe)
            {
                CrossPushNotification.Current.Subscribe(topic);
            }
            else
            {
                CrossPushNotification.Current.Unsubscribe(topic);
            }
        }

        public bool UpdateNotificationsToggle(bool pushNotifications)
        {
            try
            {
                // The bool from TrySetPreference is ignored, so this returns false only when the
                // call throws.
                _localStorage.TrySetPreference(_pushNotificationsToggledKey, pushNotifications);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
