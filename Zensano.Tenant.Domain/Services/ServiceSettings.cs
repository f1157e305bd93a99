/*
 * Declares settings contracts for the location permission flag and for the push notification
 * toggle and subscription.
 */
namespace Zensano.Tenant.Domain.Services
{
    public interface ILocationSettings
    {
        bool IsPermissionLocationWhenInUseSet();

        bool TrySetIsPermissionLocationWhenInUseSet(bool isPermissionSet);
    }

    public interface IPushNotificationSettings
    {
        bool GetNotificationsToggle();

        void InitPushNotificationSubscription();

        void TogglePushNotificationSubscription(bool subscribe);

        bool UpdateNotificationsToggle(bool pushNotifications);
    }
}
