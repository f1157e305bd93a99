/*
 * Backs the log-out page by supplying its title and back-arrow icon and a command that asks the
 * running App to log the user out. IsLoggingOut is raised before that call and lowered after it
 * completes, so a bound view can show progress while it runs.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class LogOutViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private bool _isLoggingOut;

        public LogOutViewModel()
        {

            LogOutCommand = new AsyncCommand(HandleLogOutCommand);
        }

        public override string LeftIcon => Images.BlueLeftArrow18;

        /// <summary>
        /// The default value is a null handler, so this page supplies no click action of its own
        /// for the left icon.
        /// </summary>
        public override EventHandler LeftIconClick => default;

        public override Color LeftIconColor => Color.Default;

        public ICommand LogOutCommand { get; }

        [LocalizedString]
        public override string PageTitle => LocalizedString(nameof(Global.Logout));

        public bool IsLoggingOut
        {
            get => _isLoggingOut;
            set => SetProperty(ref _isLoggingOut, value);
        }

        private async Task HandleLogOutCommand()
        {
            IsLoggingOut = true;
            await (Xamarin.Forms.Application.Current as App).LogOutUserAsync();
            IsLoggingOut = false;
        }
    }
}
