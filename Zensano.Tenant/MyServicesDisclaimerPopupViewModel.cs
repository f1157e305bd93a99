/*
 * Drives a disclaimer popup. Confirming closes the popup and, if "do not show again" is set,
 * disables the disclaimer on the service and stores the returned user info. It then pushes the
 * services page. Cancelling only closes the popup.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant;

public class MyServicesDisclaimerPopupViewModel : BaseViewModel
{
    private bool _isAgreementUnderstood;
    private bool _doNotShowAgain;
    private bool _isBusy;
    private IMyServices _myServices;
    private IUserContext _userContext;
    public MyServicesDisclaimerPopupViewModel(IMyServices myServices, IUserContext userContext)
    {
        _myServices = myServices;
        _userContext = userContext;
        MyServicesCommand = new AsyncCommand(HandleMyServicesCommand);
        CancelPopupCommand = new AsyncCommand(CancelMyServicesDisclaimerAsync);
    }

    public ICommand CancelPopupCommand { get; }

    public ICommand MyServicesCommand { get; }

    public ICommand ToggleIUnderstandAgreementCommand { get; }

    public ICommand DoNotShowAgainCommand { get; }

    public bool IsAgreementUnderstood
    {
        get => _isAgreementUnderstood;
        set => SetProperty(ref _isAgreementUnderstood, value);
    }

    public bool DoNotShowAgain
    {
        get => _doNotShowAgain;
        set => SetProperty(ref _doNotShowAgain, value);
    }

    public bool IsBusy
    {
        get => _isBusy;
        set => SetProperty(ref _isBusy, value);
    }

    private async Task CancelMyServicesDisclaimerAsync() => await PopupNavigation.Instance.PopAsync();

    private async Task HandleMyServicesCommand()
    {
        // The popup is popped first, so it is already gone if the disable call or navigation below
        // throws.
        await CancelMyServicesDisclaimerAsync();
        if (DoNotShowAgain == true)
        {
            // The user info returned by the disable call is handed to the user context.
            var userInfo = await _myServices.DisableServicesDisclaimerAsync();
            _userContext.TrySetUserInfo(userInfo);
        }

        // A new page and view model from the container are created on each confirmation.
        var myServices = new MyServicesPage(DIContainer.Instance.Resolve<MyServicesViewModel>());
        await NavPage.PushPageAsync(myServices, true);
    }
}
