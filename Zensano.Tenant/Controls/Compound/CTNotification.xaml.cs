/*
 * Shows a transient toast popup whose view model carries the message, a background color chosen by
 * toast type, and a vertical placement chosen by position. The view model starts its own timer
 * when constructed, so the duration counts from creation rather than from when the popup appears;
 * duration must have a value. When the timer ends, the toast removes itself from the popup stack
 * on the main thread. CloseCommand lets the user dismiss it earlier.
 */
using SkiaSharp;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Autofac;
using Zensano.Data;

namespace Zensano.Tenant.Controls.Compound
{
    public partial class CTNotification : BindableRgPluginsPopupPage<CTNotificationViewModel>
    {
        public CTNotification(CTNotificationViewModel args) : base(args)
        {
            InitializeComponent();
            // Background taps neither close the toast nor get blocked, so the page underneath
            // stays usable while the toast shows.
            CloseWhenBackgroundIsClicked = false;
            BackgroundInputTransparent = true;
            BackgroundColor = Color.Transparent;
        }
    }

    public class CTNotificationViewModel : BaseViewModel
    {
        private Color _backgroundColor;
        private LayoutOptions _layoutOptions;
        private string _message;

        public CTNotificationViewModel(string message, Zensano.Data.ToastPosition position, ToastType type, TimeSpan? duration, Func<Task> onAction = null)
        {
            _message = message;
            OnAction = onAction;

            CloseCommand = new AsyncCommand(Close);
            // Only End maps to EndAndExpand; every other position gives StartAndExpand.
            _layoutOptions = position == ToastPosition.End ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand;
            _backgroundColor = GetBackgroundColor(type);
            // Thread.Sleep holds a pool thread for the whole duration, then the removal is
            // marshalled to the UI thread.
            Task.Run(async () =>
            {
                Thread.Sleep((int)duration.Value.TotalMilliseconds);
                await Device.InvokeOnMainThreadAsync(CloseIfShown);
            });
        }

        INavigationPage navigation => DIContainer.Instance.Resolve<INavigationPage>();

        public Color BackgroundColor { get { return _backgroundColor; } }
        public LayoutOptions LayoutOptions { get { return _layoutOptions; } }

        public string Message { get { return _message; } }

        public Func<Task> OnAction { get; set; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// PopAsync removes the topmost popup, which is this toast only if nothing was pushed after
        /// it; errors are ignored.
        /// </summary>
        private async Task Close()
        {
            try
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch 
            {

            }
           
        }

        /// <summary>
        /// Matching on BindingContext removes only this toast's page; if it was already closed, no
        /// page matches and nothing happens.
        /// </summary>
        private async Task CloseIfShown()
        {
            try
            {
                foreach (var page in PopupNavigation.Instance.PopupStack)
                {
                    if (page.BindingContext == this)
                    {
                        await PopupNavigation.Instance.RemovePageAsync(page, true);
                        return;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Any type other than Error, Alert or Success falls back to Colors.Default.
        /// </summary>
        private Color GetBackgroundColor(ToastType type)
        {
            switch (type)
            {
                case ToastType.Error:
                    return Colors.LightRed;
                case ToastType.Alert:
                    return Colors.LightBlueColor;
                case ToastType.Success:
                    return Colors.LightGreen;
                default:
                    return Colors.Default;
            }
        }
    }
}
