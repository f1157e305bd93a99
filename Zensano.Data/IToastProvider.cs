/*
 * Shows short messages as error, generic-error or success toasts. Every method defaults to closing
 * on its own at the bottom, with no action callback. The two error methods that take
 * appendSupportContactInfo default it to true.
 */
using System;
using System.Threading.Tasks;

namespace Zensano.Data
{
    public interface IToastProvider
    {
        Task ShowCustomErrorToastAsync(string message, bool autoClose = true, ToastPosition position = ToastPosition.Bottom, Func<Task> onAction = null);

        /// <summary>
        /// responseType takes a value of any enum, such as a PaymentServiceResultType, so result
        /// codes from different services can be passed through one parameter.
        /// </summary>
        Task ShowErrorToastAsync(string message, bool autoClose = true, ToastPosition position = ToastPosition.Bottom, Func<Task> onAction = null, bool appendSupportContactInfo = true, System.Enum responseType = null);

        Task ShowGenericErrorToastAsync(bool autoClose = true, ToastPosition position = ToastPosition.Bottom, Func<Task> onAction = null, bool appendSupportContactInfo = true);

        Task ShowSuccessToastAsync(string message, bool autoClose = true, ToastPosition position = ToastPosition.Bottom, Func<Task> onAction = null);
    }

    public enum ToastPosition
    {
        Top,
        Bottom,
        End
    }

    public enum ToastType
    {
        Error,
        Alert,
        Success
    }
}
