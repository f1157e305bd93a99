/*
 * Shows toast messages as popups pushed through the navigation page taken from the DI container.
 * Each public method builds the text, optionally localized and with a localized contact line
 * appended, and passes it to ShowToastInternalAsync. That method starts a new thread to push the
 * popup and returns a completed task at once, so awaiting callers do not wait for the toast to
 * appear.
 */
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Controls.Compound;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class ToastProvider : IToastProvider
    {
        /// <summary>
        /// Auto-closing toasts last four seconds; autoClose false passes a null duration instead.
        /// </summary>
        readonly TimeSpan _defaultDuration = TimeSpan.FromSeconds(4);

        /// <summary>
        /// Resolved again on every access rather than cached.
        /// </summary>
        private INavigationPage navigation => DIContainer.Instance.Resolve<INavigationPage>();

        private Task ShowToastInternalAsync(string message, ToastType type, bool autoClose, ToastPosition position, Func<Task> onAction)
        { 
            var thread = new Thread(async () => 
            {
                var notification = new CTNotification(new CTNotificationViewModel(message, position, type, autoClose ? _defaultDuration : (TimeSpan?)null, onAction));
                // The toast is pushed only when the current main page is an INavigationPage;
                // otherwise it is dropped without notice.
                if (Application.Current.MainPage is INavigationPage)
                    await navigation.PushRgPluginsModalAsync(notification, true);

            });

            thread.Start();
            // Completes before the toast is created on the other thread.
            return Task.CompletedTask;
        }

        public Task ShowCustomErrorToastAsync(string message, bool autoClose = true, ToastPosition position = ToastPosition.Bottom, Func<Task> onAction = null)
            => ShowToastInternalAsync(message, ToastType.Error, autoClose, position, onAction);

        public Task ShowErrorToastAsync(string message, bool autoClose = true, ToastPosition position = ToastPosition.Bottom, Func<Task> onAction = null, bool appendSupportContactInfo = true, Enum responseType = null)
        {
            if (responseType != null)
            {
                try
                {
                    // The enum's type and value form the key, so value Foo of an enum named Bar
                    // looks up "Bar.Foo" and replaces the passed message; a failed lookup falls
                    // back to the generic toast.
                    message = LocalizedString($"{responseType.GetType().Name}.{responseType}");
                }
                catch
                {
                    return ShowGenericErrorToastAsync();
                }
            }

            // With appendSupportContactInfo true, a newline, the localized contact text and the
            // support address follow the message.
            return ShowToastInternalAsync(message + (appendSupportContactInfo ? " \n" + LocalizedString(nameof(Global.ContactUsAt)) + " support@helpdesk.example" : string.Empty), ToastType.Error, autoClose, position, onAction);
        }

        public Task ShowGenericErrorToastAsync(bool autoClose = true, ToastPosition position = ToastPosition.Bottom, Func<Task> onAction = null, bool appendSupportContactInfo = true)
            => ShowToastInternalAsync((LocalizedString(nameof(Global.SomethingWentWrongQuestion))) + (appendSupportContactInfo ? " " + LocalizedString(nameof(Global.ContactUsAt)) + " support@helpdesk.example" : string.Empty), ToastType.Error, autoClose, position, onAction);

        public Task ShowSuccessToastAsync(string message, bool autoClose = true, ToastPosition position = ToastPosition.Bottom, Func<Task> onAction = null)
            => ShowToastInternalAsync(message, ToastType.Success, autoClose, position, onAction);


        private string LocalizedString(string nameofKey)
        {
            // Throws when GetString returns null for the key, since Value is read without a check.
            return ResourceLoader.Instance.GetString(nameofKey).Value;
        }
    }
}
