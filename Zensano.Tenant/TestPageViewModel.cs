/*
 * Shows a diagnostics test page: on construction it probes internet access and three hosts through
 * the injected connectivity utility and publishes each result as a bindable text line
 * (Info1–Info4). The TestPopup command opens a confirmation popup. All popup models share one
 * response callback, which can chain a second popup when the user approves.
 */
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Domain;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class TestPageViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        /// <summary>
        /// Connectivity probe supplied by the constructor; it must be assigned before GetInfoLine
        /// runs, since the queued lambda reads it.
        /// </summary>
        readonly IHostConnectivityUtil _hostConnectivityUtil;

        private string _GPSLocationInfo;
        private string _info1;
        private string _info2;
        private string _info3;
        private string _info4;

        /// <summary>
        /// Popup pushed by PopupResponse after an approval. Because it uses the same callback,
        /// approving it pushes another copy of itself.
        /// </summary>
        private CTConfirmationPopupViewModel Dialog_1()
        {
            return new CTConfirmationPopupViewModel(PopupResponse)
            {
                DialogCornerRadius = 10,

                ApprovalButtonImage = Images.BellIcon16,
                ApprovalButtonText = "Yes",

                IsDenyingButtonEnabled = true,
                DenyingButtonText = "No",
                DenyingButtonImage = Images.IconLock18,

                ButtonWidth = 80,

                Title = "After hours emergency",
                Message = "If this is an after-hours emergency,\nplease call your property directly.",

                AfterMessageBoldText = "+000 55 55 01 00",
                HeaderImage = Images.BotCongratulations164,
                BackdropDisabled = true
            };
        }

        /// <summary>
        /// Popup opened by the TestPopup command. Approving ("Call") leads PopupResponse to push
        /// the Dialog_1 popup, while "Proceed" is the denying button and, by PopupResponse's check,
        /// opens nothing further.
        /// </summary>
        private CTConfirmationPopupViewModel Dialog_2()
        {
            return new CTConfirmationPopupViewModel(PopupResponse)
            {
                ApprovalButtonImage = Images.IcCall23,
                ApprovalButtonText = "Call",

                IsDenyingButtonEnabled = true,
                DenyingButtonText = "Proceed",
                ButtonWidth = 80,

                Title = "After hours emergency",
                Message = "If this is an after-hours emergency,\nplease call your property directly.",

                AfterMessageBoldText = "(555) 010-0100\n",

                BackdropDisabled = true
            };

        }

        /// <summary>
        /// Variant with only the approval button and no backdrop setting.
        /// </summary>
        private CTConfirmationPopupViewModel Dialog_3()
        {
            return new CTConfirmationPopupViewModel(PopupResponse)
            {
                ApprovalButtonText = "Ok",
                ButtonWidth = 80,

                Title = "Title",
                Message = "Some short message."
            };
        }

        private CTConfirmationPopupViewModel Dialog_4()
        {
            return new CTConfirmationPopupViewModel(PopupResponse)
            {

            };
        }

        /// <summary>
        /// Queues the checks on the UI thread so the Info setters raise change notifications there.
        /// The async lambda returns at the first await, so the constructor is not blocked.
        /// </summary>
        private void GetInfoLine()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                Info1 = _hostConnectivityUtil.IsInternetConnectionAvailable() ? "Internet connected" : "No intenet connection";

                var url1 = "https://google.com";
                var url2 = "localhost";

                // The awaits run one after another, so Info2, Info3 and Info4 fill in sequence and
                // each waits for the previous probe to finish.
                Info2 = url1 + " <= " + (await _hostConnectivityUtil.IsRemoteHostReachableAsync(url1, 80) ? "Reachable" : "Unreachable");
                // The LAN check takes only a host name and no port, unlike the remote checks that
                // use port 80.
                Info3 = url2 + " <= " + (await _hostConnectivityUtil.IsLANHostReachableAsync(url2) ? "Reachable" : "Unreachable");

                var url3 = "portal.rentpayment.com";
                Info4 = "RentPayment <= " + (await _hostConnectivityUtil.IsRemoteHostReachableAsync(url3, 80) ? "Reachable" : "Unreachable");
            });

        }

        /// <summary>
        /// The command is created before GetInfoLine, so it already exists while the probes are
        /// still pending.
        /// </summary>
        public TestPageViewModel(IHostConnectivityUtil hostConnectivityUtil)
        {
            _hostConnectivityUtil = hostConnectivityUtil;

            TestPopup = new AsyncCommand(HandleTestPopup);

            GetInfoLine();
        }

        /// <summary>
        /// Pushes the Dialog_2 popup modally with animation turned off.
        /// </summary>
        async Task HandleTestPopup() => await NavPage.PushModalAsync(new CTConfirmationPopup(Dialog_2()), false);

        /// <summary>
        /// Shared callback for every popup built here. Only an Approved response pushes the
        /// Dialog_1 popup, and any other response is ignored.
        /// </summary>
        async Task PopupResponse(CTConfirmationResponse dialogResponse)
        {
            if (dialogResponse == CTConfirmationResponse.Approved)
            {
                await NavPage.PushModalAsync(new CTConfirmationPopup(Dialog_1()), false);
            }
        }

        public string GPSLocationInfo
        {
            get => _GPSLocationInfo;
            // SetProperty stores the value and notifies bindings, which lets results written later
            // by GetInfoLine show up on screen.
            set => SetProperty(ref _GPSLocationInfo, value);
        }
        public string Info1
        {
            get => _info1;
            set => SetProperty(ref _info1, value);
        }
        public string Info2
        {
            get => _info2;
            set => SetProperty(ref _info2, value);
        }
        public string Info3
        {
            get => _info3;
            set => SetProperty(ref _info3, value);
        }
        public string Info4
        {
            get => _info4;
            set => SetProperty(ref _info4, value);
        }

        #region override properties
        public override string LeftIcon => Images.BlueLeftArrow18;
        /// <summary>
        /// Returns null, so no click handler is supplied for the left icon.
        /// </summary>
        public override System.EventHandler LeftIconClick { get { return null; } }
        public override Color LeftIconColor => Color.Default;
        public override string PageTitle => "Resident App Test Page";

        public ICommand TestPopup { get; }
        #endregion
    }
}
