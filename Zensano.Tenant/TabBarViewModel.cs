/*
 * Holds tab bar state: the selected tab, the unread push notification counts shown as badges, and
 * the click handling that routes a tab press to the subscribed handler. A tap runs
 * TabItemClickCommand, which calls SelectTab. SelectTab applies per-tab guards and raises
 * OnTabItemClick. It then updates the page-started flags shared with MaintenancePageViewModel and
 * the container-resolved ChatPageViewModel, and marks the tab's notifications as seen in the
 * background. Counts are loaded from the push notification service by InitAsync, which runs on
 * appearing and on ReloadUI.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class TabBarViewModel : BaseViewModel
    {
        private readonly IPushNotificationService _pushNotificationService;

        private ChatPageViewModel _chatPageViewModel;
        private BindablePushNotificationCount _pushNotificationCount;
        private TabItemType _selected;
        private Action<TabItemType> _onTabItemClick;

        public BindablePushNotificationCount PushNotificationCount
        {
            get => _pushNotificationCount;
            set => SetProperty(ref _pushNotificationCount, value, nameof(PushNotificationCount));
        }

        public TabItemType Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value, nameof(Selected));
        }

        public IAsyncCommand<TabItemType> TabItemClickCommand { get; }

        public INavigationPage NavigationPage => NavPage;

        /// <summary>
        /// Holds at most one handler. Adding a handler that is not already stored replaces the
        /// current one rather than combining with it. Removing only acts when the given handler is
        /// present.
        /// </summary>
        public event Action<TabItemType> OnTabItemClick
        {
            add
            {
                if (_onTabItemClick == null || !_onTabItemClick.GetInvocationList().Contains(value))
                    _onTabItemClick = value;
            }
            remove
            {
                if (_onTabItemClick != null && _onTabItemClick.GetInvocationList().Contains(value))
                    _onTabItemClick -= value;
            }
        }

        public TabBarViewModel(IPushNotificationService pushNotificationService)
        {
            _pushNotificationService = pushNotificationService;
            // Resolved once from the container. SelectTab and ReloadUI read and reset its
            // IsChatPageStarted flag.
            _chatPageViewModel = DIContainer.Instance.Resolve<ChatPageViewModel>();

            // The command runs SelectTab synchronously and returns an already completed task.
            TabItemClickCommand = new AsyncCommand<TabItemType>(item =>
            {
                SelectTab(item);
                return Task.CompletedTask;
            });
        }

        public async Task InitAsync()
        {
            // Any failure is swallowed, leaving PushNotificationCount at its previous value, which
            // is null before the first success.
            try
            {
                var pushCount = await _pushNotificationService.GetPushNotificationCountAsync(false, "");

                // A new wrapper instance replaces the old one, so the change is raised for the
                // whole badge object.
                PushNotificationCount = new BindablePushNotificationCount(pushCount);
            }
            catch { }
        }

        public async Task MarkPushNotificationAsSeen(TabItemType item)
        {
            if (PushNotificationCount != null)
            {
                // Only the branch for the given tab runs, and only when its count is positive.
                // Local counts change only when the service reports success.
                if (item == TabItemType.Chat &&
                    PushNotificationCount.ChatMessageNotificationCount > 0 &&
                    PushNotificationCount.TotalChatMessageCount > 0)
                {
                    var notificationId = PushNotificationCount.ChatMessageNotificationCountId.ToString();

                    if (await _pushNotificationService.MarkPushNotificationAsSeenAsync(notificationId))
                    {
                        // Subtracts this notification's count from the chat total. For example, a
                        // total of 5 with a notification count of 2 leaves 3.
                        PushNotificationCount.TotalChatMessageCount -= PushNotificationCount.ChatMessageNotificationCount;
                    }
                }
                else if (item == TabItemType.Rent &&
                         PushNotificationCount.RentChargesCount > 0)
                {
                    var notificationId = PushNotificationCount.RentChargesCountId.ToString();

                    if (await _pushNotificationService.MarkPushNotificationAsSeenAsync(notificationId))
                    {
                        PushNotificationCount.RentChargesCount = 0;
                    }
                }
                else if (item == TabItemType.Maintenance &&
                         PushNotificationCount.RequestUpdateCount > 0)
                {
                    var notificationId = PushNotificationCount.RequestUpdateCountId.ToString();

                    if (await _pushNotificationService.MarkPushNotificationAsSeenAsync(notificationId))
                    {
                        PushNotificationCount.RequestUpdateCount = 0;
                    }
                }
                else if (item == TabItemType.MyCasa &&
                         PushNotificationCount.TotalMyCasaNotificationCount > 0)
                {
                    // The MyCasa badge is cleared using the lease notification id. On success both
                    // the lease count and the MyCasa total go to zero.
                    var notificationId = PushNotificationCount.LeaseNotificationCountId.ToString();

                    if (await _pushNotificationService.MarkPushNotificationAsSeenAsync(notificationId))
                    {
                        PushNotificationCount.LeaseNotificationCount = 0;
                        PushNotificationCount.TotalMyCasaNotificationCount = 0;
                    }
                }
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Fire-and-forget on the thread pool, so appearing does not wait for the counts to
            // load.
            Task.Run(async () => await InitAsync());
        }

        public void ReloadUI()
        {
            Task.Run(async () => await InitAsync());
            // Clearing the flag lets the next Chat tap pass the guard in SelectTab.
            _chatPageViewModel.IsChatPageStarted = false;
        }

        public void SelectTab(TabItemType item)
        {
            // Tapping the tab that is already selected does nothing.
            if (item == Selected)
                return;

            switch (item)
            {
                case TabItemType.None:
                    return;
                case TabItemType.Maintenance:
                    // Maintenance and Chat are ignored while their page-started flag is set.
                    // Otherwise the flag is set before the handler is raised.
                    if (MaintenancePageViewModel.IsMaintenancePageStarted)
                        return;
                    MaintenancePageViewModel.IsMaintenancePageStarted = true;
                    break;
                case TabItemType.Chat:
                    if (_chatPageViewModel.IsChatPageStarted)
                        return;
                    _chatPageViewModel.IsChatPageStarted = true;
                    break;
                case TabItemType.Home:
                    var navBar = DIContainer.Instance.Resolve<NavBarViewModel>();
                    // Marshals the title reset to the main thread before the handler runs.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        navBar.Title = string.Empty;
                    });
                    break;
            }

            _onTabItemClick?.Invoke(item);

            // Choosing any other tab clears the Maintenance flag so Maintenance can be opened
            // again later.
            if (item != TabItemType.Maintenance)
                MaintenancePageViewModel.IsMaintenancePageStarted = false;


            // Selected is assigned only for tabs other than Chat. After choosing Chat, Selected
            // keeps the previous tab, and a repeated Chat tap is stopped by IsChatPageStarted
            // instead of the Selected check.
            if (item != TabItemType.Chat)
            {
                _chatPageViewModel.IsChatPageStarted = false;
                Selected = item;
            }

            // Marks the tab's notifications as seen in the background without awaiting the result.
            Task.Run(async () => await MarkPushNotificationAsSeen(item));
        }
    }
}
