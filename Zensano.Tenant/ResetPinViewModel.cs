/*
 * View model for a reset-PIN page. Its command starts the app's reset-PIN flow on the main thread,
 * and showing the page sends a status-bar message.
 */
using System;
using System.Threading.Tasks;
using Zensano.Data;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class ResetPinViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        public ResetPinViewModel(IToastProvider toastProvider)
        {
            ToastProvider = toastProvider;

            // The method is wrapped by ViewUtil.GuardAsyncCommandMethod before being given to
            // AsyncCommand.
            ResetPinCommand = new AsyncCommand(ViewUtil.GuardAsyncCommandMethod(GoToResetPinAsync));
        }

        protected IToastProvider ToastProvider { get; set; }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString]
        public override string PageTitle => LocalizedString("ResetPIN");

        public System.Windows.Input.ICommand ResetPinCommand { get; }

        async Task GoToResetPinAsync()
        {
            // Awaiting the main-thread call means the command's task finishes only after
            // StartResetPinflow has run.
            await Device.InvokeOnMainThreadAsync(() =>
            {
                (Application.Current as App).StartResetPinflow();
            });
        }

        public override void OnAppearing()
        {
            // The payload is the string "False" from bool.ToString(), sent before base.OnAppearing
            // runs.
            MessagingCenter.Send(false.ToString(), "SetStatusBarToLight");
            base.OnAppearing();
        }
    }
}
