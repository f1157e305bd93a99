using Autofac;
using Zensano.Data;
using Zensano.Data.Domain;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Zensano.Tenant.Modules;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Zensano.Tenant
{
    /// <summary>
    /// Drives both the chat and notifications tabs, which share one Messages list with the newest
    /// item at index 0.
    /// </summary>
    public class ChatPageViewModel : BaseViewModel, IUserProfileControlTemplateUser, IDefaultControlTemplateUser
    {
        private readonly IChatService _chatService;
        private readonly IContentModeratorService _contentModeratorService;
        private readonly IKeyboardService _keyboardHelper;
        private readonly ILookupPropertyService _lookupPropertyService;
        private readonly INotificationService _notificationService;
        private readonly IPushNotificationService _pushNotificationService;
        private readonly IUserContext _userContext;
        private readonly IUserService _userService;
        private readonly BindableChatMessageActions _chatMessageActions;

        /// <summary>
        /// Messages are fetched 15 per page. _pageNumber counts pages already requested.
        /// </summary>
        private const int _pageSize = 15;
        /// <summary>
        /// The 8-hour threshold decides when the disclaimer is shown.
        /// </summary>
        private const int _systemMessageReceivedTimeOffsetInHours = 8;
        private int _pageNumber = 0;
        /// <summary>
        /// Holds incoming messages that arrived while the last item was not visible, until
        /// LoadEnqueuedMessages inserts them.
        /// </summary>
        private Queue<BindableChatHistoryItem> _delayedMessages;
        private bool _hasMoreChatHistory = false;
        /// <summary>
        /// Both ages start at the threshold, so the disclaimer logic counts no message as recent at
        /// first.
        /// </summary>
        private int _lastMessageReceivedBeforeHours = _systemMessageReceivedTimeOffsetInHours;
        private int _lastMessageSentBeforeHours = _systemMessageReceivedTimeOffsetInHours;
        private bool _rememberTaskIsVisible = false;
        private bool _skipFirstRefresh = false;
        private ChatPageTab _tabSelector = ChatPageTab.Chat;
        private bool _isAppearing;
        private bool _isDisplayingTickets;
        private bool _isLoading;
        private bool _isInputFieldVisible;
        private bool _isMessageInputGridEnabled;
        private bool _isTabSelectorVisible;
        private bool _isUserProfilePhotoSelected;
        private bool _isVisibleDisclaimer;
        private bool _lastItemIsVisible;
        private Type _listItemType;
        private string _message;
        private double _messageInputGridOpacity;
        private bool _navbarPropertyInfoVisible;
        private bool _newMessageFrameIsVisible;
        private string _propertyAbbreviation;
        private bool _propertyAbbreviationLongerThanThreeChars;
        private bool _propertyImageSourceIsValid;
        private Uri _propertyPhotoSource;
        private BindablePushNotificationCount _pushNotificationCount;
        private Uri _selectedProfilePhotoSource;
        private BindableUserProperty _selectedProperty;
        private BindableTicket _selectedTask;
        private bool _sendingMessage;
        private double _sendMessageCircleOpacity;
        private bool _showTypingIndicator;
        private bool _taskIsSelected;
        private bool _unreadChatMessageNotifications;
        private bool _unreadTenantNotifications;
        private string _userInitials;

        public event Action OnChatClosed;

        public event Action ScrollToNewMessage;

        public ChatPageViewModel(
            IChatService chatService,
            TaskReferenceViewModel taskReferenceViewModel,
            IUserService userService,
            IKeyboardService keyboardHelper,
            INotificationService notificationService,
            IContentModeratorService contentModeratorService,
            IPushNotificationService pushNotificationService,
            ILookupPropertyService lookupPropertyService,
            IUserContext userContext)
        {
            _chatService = chatService;
            TaskReferenceViewModel = taskReferenceViewModel;
            _userService = userService;
            _keyboardHelper = keyboardHelper;
            _notificationService = notificationService;
            _contentModeratorService = contentModeratorService;
            _pushNotificationService = pushNotificationService;
            _lookupPropertyService = lookupPropertyService;
            _userContext = userContext;
            _chatMessageActions = new BindableChatMessageActions(RequireHumanAgentAsync, ResendMessage);

            // Wrapped in a guard so overlapping history loads from this command are not started.
            LoadMoreChatHistoryCommand = new AsyncCommand(
                ViewUtil.GuardAsyncCommandMethod(() => LoadChatHistory()));

            TaskReferenceCommand = new AsyncCommand(async () =>
            {
                await TaskReferenceAsync();
            });

            OpenUserProfileCommand = new AsyncCommand(async () =>
            {
                await HandleOpenUserProfileAsync();
            });

            TabSelectorCommand = new AsyncCommand<ChatPageTab>(async (ChatPageTab tab) =>
            {
                await ViewUtil.GuardAsyncCommandMethod(
                    (ChatPageTab tab) => HandleSelectedTab(tab), tab);
            });

            SendMessageCommand = new AsyncCommand(async () =>
            {
                 await SendMessageAsync(Message);
            });

            GoToNewMessageCommand = new Command(GoToNewMessage);

            LoadChatHistoryCommand = new AsyncCommand(LoadChatHistory);

            RemoveSelectedTaskCommand = new Command(
                                            execute: () =>
                                            {
                                                TaskIsSelected = false;
                                                _rememberTaskIsVisible = false;
                                                SelectedTask = null;
                                            });

            // Removes the photo from the attachments of the message being written.
            SelectPhotoToRemoveCommand = new Command<BindablePhotoSource>(
                                            execute: (BindablePhotoSource photo) =>
                                            {
                                                SelectedPhotos.Remove(photo);
                                            });
        }

        public Command GoToNewMessageCommand { get; }

        public ICommand LoadChatHistoryCommand { get; }

        public ICommand LoadMoreChatHistoryCommand { get; }

        public ICommand OpenUserProfileCommand { get; }

        public Command RemoveSelectedTaskCommand { get; }

        public Command<BindablePhotoSource> SelectPhotoToRemoveCommand { get; }

        public ICommand SendMessageCommand { get; }

        public IAsyncCommand<ChatPageTab> TabSelectorCommand { get; }

        public ICommand TaskReferenceCommand { get; }

        [LocalizedString]
        public override string PageTitle => LocalizedString("Chat");

        public override bool UserIconFrameIsVisible => true;

        public ChatPageTab InitialTab { get; set; }

        public bool IsChatPageStarted { get; set; }

        /// <summary>
        /// These values come from _tabSelector, so RefreshChatSelector must raise their changes
        /// whenever it is set.
        /// </summary>
        public bool IsChatTabSelected => _tabSelector == ChatPageTab.Chat;

        public bool IsDisplayingUserProfile { get; set; } = false;

        public bool IsNotificationsTabSelected => _tabSelector == ChatPageTab.Notifications;

        public bool IsViewingExternalScreen { get; set; } = false;

        /// <summary>
        /// This list is replaced with new instances, not cleared. Bindings only see a replacement
        /// after RaisePropertyChanged(nameof(Messages)).
        /// </summary>
        public ObservableCollectionFast<BindableChatHistoryItem> Messages { get; private set; }

        public ObservableCollectionFast<BindablePhotoSource> SelectedPhotos { get; private set; }

        public TaskReferenceViewModel TaskReferenceViewModel { get; }

        public bool IsAppearing
        {
            get => _isAppearing;
            set => SetProperty(ref _isAppearing, value);
        }

        public bool IsDisplayingTickets
        {
            get => _isDisplayingTickets;
            set => SetProperty(ref _isDisplayingTickets, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsInputFieldVisible
        {
            get => _isInputFieldVisible;
            set => SetProperty(ref _isInputFieldVisible, value);
        }

        public bool IsMessageInputGridEnabled
        {
            get => _isMessageInputGridEnabled;
            set => SetProperty(ref _isMessageInputGridEnabled, value);
        }

        public bool IsTabSelectorVisible
        {
            get => _isTabSelectorVisible;
            set => SetProperty(ref _isTabSelectorVisible, value);
        }

        public bool IsUserProfilePhotoSelected
        {
            get => _isUserProfilePhotoSelected;
            set => SetProperty(ref _isUserProfilePhotoSelected, value);
        }

        public bool IsVisibleDisclaimer
        {
            get => _isVisibleDisclaimer;
            set => SetProperty(ref _isVisibleDisclaimer, value);
        }

        public bool LastItemIsVisible
        {
            get => _lastItemIsVisible;
            set => SetProperty(ref _lastItemIsVisible, value);
        }

        public Type ListItemType
        {
            get => _listItemType;
            set => SetProperty(ref _listItemType, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public double MessageInputGridOpacity
        {
            get => _messageInputGridOpacity;
            set => SetProperty(ref _messageInputGridOpacity, value);
        }

        public bool NavbarPropertyInfoVisible
        {
            get => _navbarPropertyInfoVisible;
            set => SetProperty(ref _navbarPropertyInfoVisible, value);
        }

        public bool NewMessageFrameIsVisible
        {
            get => _newMessageFrameIsVisible;
            set => SetProperty(ref _newMessageFrameIsVisible, value);
        }

        public string PropertyAbbreviation
        {
            get => _propertyAbbreviation;
            set => SetProperty(ref _propertyAbbreviation, value);
        }

        public bool PropertyAbbreviationLongerThanThreeChars
        {
            get => _propertyAbbreviationLongerThanThreeChars;
            set => SetProperty(ref _propertyAbbreviationLongerThanThreeChars, value);
        }

        public bool PropertyImageSourceIsValid
        {
            get => _propertyImageSourceIsValid;
            set => SetProperty(ref _propertyImageSourceIsValid, value);
        }

        public Uri PropertyPhotoSource
        {
            get => _propertyPhotoSource;
            set => SetProperty(ref _propertyPhotoSource, value);
        }

        public BindablePushNotificationCount PushNotificationCount
        {
            get => _pushNotificationCount;
            set => SetProperty(ref _pushNotificationCount, value);
        }

        public Uri SelectedProfilePhotoSource
        {
            get => _selectedProfilePhotoSource;
            set => SetProperty(ref _selectedProfilePhotoSource, value);
        }

        public BindableUserProperty SelectedProperty
        {
            get => _selectedProperty;
            set => SetProperty(ref _selectedProperty, value);
        }

        public BindableTicket SelectedTask
        {
            get => _selectedTask;
            set => SetProperty(ref _selectedTask, value);
        }

        public bool SendingMessage
        {
            get => _sendingMessage;
            set => SetProperty(ref _sendingMessage, value);
        }

        public double SendMessageCircleOpacity
        {
            get => _sendMessageCircleOpacity;
            set => SetProperty(ref _sendMessageCircleOpacity, value);
        }

        public bool ShowTypingIndicator
        {
            get => _showTypingIndicator;
            set => SetProperty(ref _showTypingIndicator, value);
        }

        public bool TaskIsSelected
        {
            get => _taskIsSelected;
            set => SetProperty(ref _taskIsSelected, value);
        }

        public bool UnreadChatMessageNotifications
        {
            get => _unreadChatMessageNotifications;
            set => SetProperty(ref _unreadChatMessageNotifications, value);
        }

        public bool UnreadTenantNotifications
        {
            get => _unreadTenantNotifications;
            set => SetProperty(ref _unreadTenantNotifications, value);
        }

        public string UserInitials
        {
            get => _userInitials;
            set => SetProperty(ref _userInitials, value);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Returning from a pushed screen keeps the current chat state and clears the flags
            // that protected it.
            if (IsDisplayingTickets || IsViewingExternalScreen)
            {
                IsViewingExternalScreen = false;
                IsDisplayingTickets = false;

                return;
            }

            SetChatToDefault();

            // These handlers are removed in OnDisappearing under the same guard, so they are added
            // once per visit.
            _keyboardHelper.SendMessageAction += SendMessage;

            TaskReferenceViewModel.SelectTask += TaskReferenceViewModel_OnTaskSelected;

            // The steps run in order: user and property info, push counts, marking chat seen,
            // subscribing, connecting, and finally loading the first tab.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoadUserInfo();

                await LoadPropertyInfo();

                await GetPushNotifications();

                await MarkPushNotificationAsSeen(ChatPageTab.Chat);

                var broadcastService = BroadcastServiceHandler.GetBroadcastService();

                // Handlers are attached before Connect, so events raised once the connection is up
                // reach them.
                broadcastService.OnNewMessage += BroadcastService_OnNewMessage;
                broadcastService.OnNewNotification += BroadcastService_OnNewNotificationMessage;
                broadcastService.OnMessageSent += BroadcastService_OnMessageSent;

                await BroadcastServiceHandler.Connect(false);

                if (InitialTab != ChatPageTab.None)
                {
                    // The initial tab is used once. It is reset to None before handling, so later
                    // appearances open on chat.
                    var initialTab = InitialTab;
                    InitialTab = ChatPageTab.None;
                    await HandleSelectedTab(initialTab);
                    return;
                }

                await LoadChatHistory();
            });
        }

        public override void OnDisappearing()
        {
            // While another screen is pushed on top, the handlers and state are kept for when the
            // user returns.
            if (IsDisplayingTickets || IsViewingExternalScreen)
            {
                return;
            }

            _keyboardHelper.SendMessageAction -= SendMessage;

            TaskReferenceViewModel.SelectTask -= TaskReferenceViewModel_OnTaskSelected;

            var broadcastService = BroadcastServiceHandler.GetBroadcastService();

            broadcastService.OnNewMessage -= BroadcastService_OnNewMessage;
            broadcastService.OnNewNotification -= BroadcastService_OnNewNotificationMessage;
            broadcastService.OnMessageSent -= BroadcastService_OnMessageSent;

            // Subscribers are notified before the state is reset.
            OnChatClosed?.Invoke();

            SetChatToDefault();

            base.OnDisappearing();
        }

        private void BroadcastService_OnMessageSent(TenantChatMessageSentResult sentResult)
        {
            // This runs off the main thread. A failed send shows a toast and the message is still
            // updated to its failed state.
            Task.Run(async () =>
            {
                if (!sentResult.Success)
                {
                    await MessageFailedToSendAsync();
                }

                var messageSent = await GetMessageByInternalIdAsync(sentResult.InternalId);
                messageSent.IsLoading = false;
                messageSent.FailedToSend = !sentResult.Success;
                // Messages sent with the typing indicator suppressed never switch it on.
                if (!messageSent.SuppressTypingIndicator)
                {
                    ShowTypingIndicator = sentResult.ShowTypingIndicator;
                }
            });
        }

        private void BroadcastService_OnNewMessage(TenantChatPushNotificationMessage notification)
        {
            // The typing indicator is cleared for every incoming message, even on the
            // notifications tab.
            ShowTypingIndicator = false;

            if (IsNotificationsTabSelected)
            {
                return;
            }

            if (!LastItemIsVisible)
            {
                NewMessageFrameIsVisible = true;
            }

            // The TryParse result is not checked. chatbotResponse is passed on whatever its value.
            ChatbotResponseMessage.TryParse(notification.AdditionalInformation, out var chatbotResponse);

            var chatMessage = new ChatMessageDto
            {
                IsSentBySystem = true,
                Message = notification.Message,
                AskForHumanAgent = notification.AskForHumanAgent,
                SenderDisplayName = notification.SenderDisplayName,
            };

            // The message is added without awaiting, so the read receipt below does not wait for
            // it.
            _ = AddMessageToChatHistory(chatMessage, notification.Photos, chatbotResponse);

            // The message is marked read even when it is only queued.
            Task.Run(async () =>
            {
                await _chatService.MarkAsReadAsync(notification.Id);
            });
        }

        private void BroadcastService_OnNewNotificationMessage(TenantNotificationPushNotificationMessage notification)
        {
            // Notifications are inserted only while the notifications tab is open. Otherwise they
            // are not added here.
            if (!IsNotificationsTabSelected)
            {
                return;
            }

            if (!LastItemIsVisible)
            {
                NewMessageFrameIsVisible = true;
            }

            var notificationMessage = new NotificationMessage
            {
                Attachments = notification.Attachments,
                DateCreated = notification.DateCreated,
                DateUpdated = notification.DateCreated,
                Id = notification.Id,
                Message = notification.Message,
                Subject = notification.Subject
            };

            var message = new BindableNotificationMessage(notificationMessage, KeepChatTab);

            // Index 0 holds the newest item.
            Messages.Insert(0, message);
        }

        public void SetChatToDefault()
        {
            // SetVariablesDefaultValue writes backing fields without change notifications. The
            // public setters below then raise them for the values the view needs.
            SetVariablesDefaultValue();

            _tabSelector = ChatPageTab.Chat;

            RefreshChatSelector();

            ShowTypingIndicator = false;

            IsViewingExternalScreen = false;

            IsDisplayingTickets = false;

            IsInputFieldVisible = true;

            IsMessageInputGridEnabled = true;

            MessageInputGridOpacity = 1;

            NewMessageFrameIsVisible = false;

            // This overrides the false written by SetVariablesDefaultValue, so history can load
            // again.
            _hasMoreChatHistory = true;

            SendMessageCircleOpacity = 1;

            IsAppearing = true;

            _pageNumber = 0;

            LastItemIsVisible = true;

            // Also overrides the reset above, where it was set to false.
            _skipFirstRefresh = true;

            ListItemType = typeof(BindableChatMessage);
        }

        private void SetVariablesDefaultValue()
        {
            IsViewingExternalScreen = false;

            _isAppearing = false;

            _isInputFieldVisible = false;

            _isMessageInputGridEnabled = false;

            _isTabSelectorVisible = false;

            _isDisplayingTickets = false;

            _isLoading = false;

            _isUserProfilePhotoSelected = false;

            _navbarPropertyInfoVisible = false;

            _hasMoreChatHistory = false;

            _unreadChatMessageNotifications = false;

            _unreadTenantNotifications = false;

            _propertyImageSourceIsValid = false;

            _lastItemIsVisible = false;

            _newMessageFrameIsVisible = false;

            _sendingMessage = false;

            _skipFirstRefresh = false;

            _propertyAbbreviation = string.Empty;

            _userInitials = string.Empty;

            _messageInputGridOpacity = 0;

            _sendMessageCircleOpacity = 0;

            _lastMessageReceivedBeforeHours = _systemMessageReceivedTimeOffsetInHours;

            _lastMessageSentBeforeHours = _systemMessageReceivedTimeOffsetInHours;

            _selectedProperty = null;

            _pushNotificationCount = null;

            _selectedProfilePhotoSource = null;

            _propertyPhotoSource = null;

            // A new collection is assigned without a change notification. LoadChatHistory raises
            // it when IsAppearing is true.
            Messages = new ObservableCollectionFast<BindableChatHistoryItem>();

            SelectedPhotos = new ObservableCollectionFast<BindablePhotoSource>();

            _delayedMessages = new Queue<BindableChatHistoryItem>();

            IsVisibleDisclaimer = false;
        }

        public void TaskReferenceViewModel_OnTaskSelected(BindableTicket bindableTicket)
        {
            // The task stays remembered until it is sent or removed, and it is restored when the
            // chat tab reloads.
            SelectedTask = bindableTicket;

            _rememberTaskIsVisible = true;

            TaskIsSelected = _rememberTaskIsVisible;

            ScrollToNewMessage?.Invoke();
        }

        private async Task TaskReferenceAsync()
        {
            // This flag stops the chat's appear and disappear handlers from resetting state while
            // the task screen is open.
            IsDisplayingTickets = true;

            var viewController = PageResolver.ResolvePage(TaskReferenceViewModel);
            await NavPage.PushPageAsync(viewController, true);
        }

        public async Task LoadPropertyInfo()
        {
            // Any exception, including one from the property lookup, sends the app to the PIN
            // entry page.
            try
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    var selectedProperty = _lookupPropertyService.GetCurrentProperty();
                    SelectedProperty = new BindableUserProperty(selectedProperty);
                    PropertyAbbreviation = SelectedProperty.PropertyAbbreviation;
                    // This is true for abbreviations of three or more characters, so "ABC" counts.
                    PropertyAbbreviationLongerThanThreeChars = PropertyAbbreviation.Length >= 3;
                    PropertyPhotoSource = SelectedProperty.PropertyImage;
                    PropertyImageSourceIsValid = SelectedProperty.ImageSourceIsValid;
                    NavbarPropertyInfoVisible = true;
                });
            }
            catch
            {
                (Application.Current as App).ShowEnterPinPage();
            }
        }

        public async Task LoadUserInfo()
        {
            // Any failure while loading user info also sends the app to the PIN entry page.
            try
            {
                var userInfo = _userContext.GetUserInfo();
                UserInitials = userInfo.GetInitials();

                var profilePhotoId = await _userService.GetProfilePhotoIdAsync();

                // IsUserProfilePhotoSelected is true only when there is no profile photo id.
                if (profilePhotoId != null)
                {
                    var photoSource = new Uri(_userService.GetTenantUserPhotoUrl(profilePhotoId.Value));
                    SelectedProfilePhotoSource = photoSource;
                    IsUserProfilePhotoSelected = false;
                }
                else
                {
                    IsUserProfilePhotoSelected = true;
                }
            }
            catch
            {
                (Application.Current as App).ShowEnterPinPage();
            }
        }

        private async Task HandleOpenUserProfileAsync()
        {
            IsDisplayingTickets = true;
            // Tells the page to reload user info when it appears again.
            IsDisplayingUserProfile = true;

            var page = DIContainer.Instance.Resolve<UserProfileViewModel>();
            var viewController = PageResolver.ResolvePage(page);
            await NavPage.PushPageAsync(viewController, true);
        }

        private async Task HandleSelectedTab(ChatPageTab tab)
        {
            // Re-selecting the current tab, or switching while a message is being sent, is ignored
            // unless IsAppearing is set.
            if (_tabSelector == tab || SendingMessage)
            {
                if (!IsAppearing)
                {
                    return;
                }
            }

            ShowTypingIndicator = false;

            _tabSelector = tab;

            _skipFirstRefresh = true;

            // IsAppearing makes LoadChatHistory start from a new list and show the tab selector
            // when done.
            IsAppearing = true;

            Messages = new ObservableCollectionFast<BindableChatHistoryItem>();
            RaisePropertyChanged(nameof(Messages));

            _hasMoreChatHistory = true;

            RefreshChatSelector();

            SetInputFieldVisibility(tab == ChatPageTab.Chat);

            switch (tab)
            {
                case ChatPageTab.Chat:
                    await LoadFirstPage(typeof(BindableChatMessage));
                    break;
                case ChatPageTab.Notifications:
                    await LoadFirstPage(typeof(BindableNotificationMessage));
                    break;
            }

            await MarkPushNotificationAsSeen(tab);
        }

        private void KeepChatTab()
        {
            // Keeps the chat state when a notification opens another screen.
            IsDisplayingTickets = true;
        }

        private void RefreshChatSelector()
        {
            RaisePropertyChanged(nameof(IsChatTabSelected));
            RaisePropertyChanged(nameof(IsNotificationsTabSelected));
        }

        public async Task GetPushNotifications()
        {
            try
            {
                var pushNotificationCount = await _pushNotificationService.GetPushNotificationCountAsync(seen: false, propertyId: "");

                PushNotificationCount = new BindablePushNotificationCount(pushNotificationCount);

                // The unread flags are only set here. MarkPushNotificationAsSeen or a reset clears
                // them.
                if (PushNotificationCount.ChatMessageNotificationCount > 0)
                {
                    UnreadChatMessageNotifications = true;
                }

                if (PushNotificationCount.TenantNotificationCount > 0)
                {
                    UnreadTenantNotifications = true;
                }
            }
            catch { }
        }

        public async Task MarkPushNotificationAsSeen(ChatPageTab item)
        {
            if (PushNotificationCount == null)
            {
                return;
            }

            if (item == ChatPageTab.Chat && PushNotificationCount.ChatMessageNotificationCount > 0)
            {
                var pushNotificationCountId = PushNotificationCount.ChatMessageNotificationCountId.ToString();
                var success = await _pushNotificationService.MarkPushNotificationAsSeenAsync(pushNotificationCountId);

                if (success)
                {
                    // The total is reduced by the category's count before that count is zeroed.
                    // For example, a total of 5 with 2 chat items leaves 3.
                    PushNotificationCount.TotalChatMessageCount -= PushNotificationCount.ChatMessageNotificationCount;
                    PushNotificationCount.ChatMessageNotificationCount = 0;
                    UnreadChatMessageNotifications = false;
                }
            }
            else if (item == ChatPageTab.Notifications && PushNotificationCount.TenantNotificationCount > 0)
            {
                var pushNotificationCountId = PushNotificationCount.TenantNotificationCountId.ToString();
                var success = await _pushNotificationService.MarkPushNotificationAsSeenAsync(pushNotificationCountId);

                if (success)
                {
                    // Notification counts are also taken from TotalChatMessageCount.
                    PushNotificationCount.TotalChatMessageCount -= PushNotificationCount.TenantNotificationCount;
                    PushNotificationCount.TenantNotificationCount = 0;
                    UnreadTenantNotifications = false;
                }
            }
        }

        public void LoadEnqueuedMessages()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Each dequeued item goes to index 0, so queuing A then B leaves B at the top and
                // A under it.
                while (_delayedMessages.Count > 0)
                {
                    Messages.Insert(0, _delayedMessages.Dequeue());
                }
            });
        }

        /// <summary>
        /// Returns the InternalId of the last item added here. That is the message, or the date
        /// separator if the message was queued, or null.
        /// </summary>
        private Task<Guid?> AddMessageToChatHistory(
            ChatMessageDto chatMessage,
            List<byte[]> photos = null,
            ChatbotResponseMessage chatbotResponse = null,
            bool suppressTypingIndicator = false)
        {
            Guid? newMessageId = default;
            var messageId = new TaskCompletionSource<Guid?>();

            if (Messages == null)
            {
                return messageId.Task;
            }

            // Creation time is set here, overwriting any value the caller gave.
            chatMessage ??= new ChatMessageDto();

            chatMessage.DateCreated = DateTime.Now;

            var newChatHistoryItems = new List<BindableChatHistoryItem>();

            // A "today" separator is detected by its localized label, compared case-insensitively.
            var todayDateSeparator = Messages.Any(p => p.IsDateSeparator && p.DateCreated.Equals(LocalizedString("TodayFirstCapitalized"), StringComparison.InvariantCultureIgnoreCase));
            if (!todayDateSeparator)
            {
                var chatDateSeparatorItem = new ChatDateSeparatorItem(chatMessage.DateCreated.Date);
                var todayMessage = new BindableChatDateSeparator(chatDateSeparatorItem);
                newChatHistoryItems.Add(todayMessage);
                newMessageId = todayMessage.InternalId;
            }

            if (chatMessage.IsSentBySystem)
            {
                var newMessage = ChatMessage.CreateReceivedMessage(chatMessage, photos, false);

                // This is the age in whole hours, so a message created within the last hour gives
                // 0.
                _lastMessageReceivedBeforeHours = (int)(DateTime.Now - newMessage.DateCreated).TotalHours;
                var bindableMessage = new BindableChatMessage(
                    _chatService,
                    newMessage,
                    null,
                    chatbotResponse,
                    _chatMessageActions
                );
                // While the user is scrolled away, incoming messages are queued rather than shown.
                if (!LastItemIsVisible)
                {
                    _delayedMessages.Enqueue(bindableMessage);
                }
                else
                {
                    newChatHistoryItems.Add(bindableMessage);
                    newMessageId = bindableMessage.InternalId;
                }
            }
            else
            {
                var newMessage = ChatMessage.CreateSentMessage(chatMessage, SelectedPhotos?.Select(p => p.FileParameter?.File).ToList(), TaskIsSelected, suppressTypingIndicator);
                var bindableMessage = new BindableChatMessage(
                    _chatService,
                    newMessage,
                    SelectedTask,
                    null,
                    _chatMessageActions
                );

                newChatHistoryItems.Add(bindableMessage);
                newMessageId = bindableMessage.InternalId;
                // Stays in the loading state until BroadcastService_OnMessageSent reports the
                // outcome.
                bindableMessage.IsLoading = true;
                _lastMessageSentBeforeHours = (int)(DateTime.Now - newMessage.DateCreated).TotalHours;
            }

            // The disclaimer is recalculated before the new items are actually inserted.
            SetDisclaimerVisibility();

            try
            {
                // The id is available to the caller before the items reach Messages, because
                // insertion is posted to the main thread.
                messageId.TrySetResult(newMessageId);
            }
            catch (Exception ex)
            {
                messageId.TrySetException(ex);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var chatItem in newChatHistoryItems)
                {
                    // A separator for the same day that is already in the list is removed before
                    // the new one goes in.
                    SetMessageTimestampVisibility(chatItem);

                    Messages.Insert(0, chatItem);
                }

                // Auto-scroll happens only when the new-message banner is hidden.
                if (!NewMessageFrameIsVisible)
                {
                    ScrollToNewMessage?.Invoke();
                }

                EnableDisableInputField();
            });

            return messageId.Task;
        }

        private async Task<BaseResponse<IChatHistoryItem>> GetChatHistoryAsync()
        {
            if (IsChatTabSelected)
            {
                // The remembered task is shown only on the chat tab.
                TaskIsSelected = _rememberTaskIsVisible;
                return await _chatService.GetChatHistory(_pageNumber, _pageSize);
            }
            else if (IsNotificationsTabSelected)
            {
                TaskIsSelected = false;
                return await _notificationService.FindNotificationChatMessagesAsync(_pageNumber, _pageSize);
            }

            return null;
        }

        private Task<BindableChatMessage> GetMessageByInternalIdAsync(Guid? id)
        {
            var message = new TaskCompletionSource<BindableChatMessage>();
            message.TrySetResult((BindableChatMessage)Messages.FirstOrDefault(m => m.InternalId == id));

            return message.Task;
        }

        private void GoToNewMessage()
        {
            LoadEnqueuedMessages();
            ScrollToNewMessage?.Invoke();
            NewMessageFrameIsVisible = false;
        }

        private async Task LoadChatHistory()
        {
            // A load already in progress, or having no more pages, makes this a no-op.
            if (IsLoading || !_hasMoreChatHistory)
            {
                return;
            }

            IsLoading = true;

            if (IsAppearing)
            {
                Messages = new ObservableCollectionFast<BindableChatHistoryItem>();
                RaisePropertyChanged(nameof(Messages));
            }
            else
            {
                if (_skipFirstRefresh)
                {
                    _skipFirstRefresh = false;
                    IsLoading = false;
                    IsTabSelectorVisible = true;
                }
            }

            // The page number is increased before fetching, so the first request asks for page 1.
            _pageNumber++;

            await LoadMessageHistoryAsync();
        }

        private async Task LoadFirstPage(Type type)
        {
            ListItemType = type;
            // Resetting to 0 makes the next load request page 1.
            _pageNumber = 0;
            NewMessageFrameIsVisible = false;
            await LoadChatHistory();
        }

        private async Task LoadMessageHistoryAsync()
        {
            try
            {
                var chatHistory = await GetChatHistoryAsync();

                // Service items are reversed before being appended, so they reach Messages in
                // reverse service order.
                var chatHistoryItems = chatHistory.Item.Select(item => MapChatHistoryItem(item)).Reverse().ToList();

                Device.BeginInvokeOnMainThread(() =>
                {
                    // More pages remain while the total exceeds pages × 15. With 40 records, page
                    // 2 gives 40 > 30 (more) and page 3 gives 40 > 45 (none).
                    _hasMoreChatHistory = chatHistory.TotalRecords > _pageSize * _pageNumber;

                    foreach (var chatHistoryItem in chatHistoryItems)
                    {
                        SetMessageTimestampVisibility(chatHistoryItem);
                        Messages.Add(chatHistoryItem);
                    }

                    SetDisclaimerVisibility();
                });
            }
            catch
            {
            }
            finally
            {
                // Whether or not the fetch succeeded, the list is refreshed, loading ends and the
                // input state is recalculated.
                Device.BeginInvokeOnMainThread(() =>
                {
                    RaisePropertyChanged(nameof(Messages));

                    if (IsAppearing)
                    {
                        // After the first page, IsAppearing is cleared so later loads append
                        // instead of replacing the list.
                        IsAppearing = false;
                        IsTabSelectorVisible = true;
                    }

                    IsLoading = false;

                    EnableDisableInputField();
                });
            }
        }

        private BindableChatHistoryItem MapChatHistoryItem(IChatHistoryItem item)
        {
            switch (item.Type)
            {
                case ChatItemType.ChatMessage:
                    var chatMessage = item as ChatMessage;

                    CalculateLastMessageSentReceived(chatMessage);

                    ChatbotResponseMessage.TryParse(chatMessage.AdditionalInformation, out var chatbotResponse);

                    // The ticket is built from only the id and subject stored on the message.
                    var bindableTicket = chatMessage.TicketId.HasValue ? new BindableTicket(new Ticket() { Id = chatMessage.TicketId.Value, Subject = chatMessage.TicketSubject }, null, null) : null;

                    return new BindableChatMessage(_chatService, chatMessage, bindableTicket, chatbotResponse, _chatMessageActions);
                case ChatItemType.ChatDateSeparator:
                    return new BindableChatDateSeparator(item as ChatDateSeparatorItem);
                case ChatItemType.ChatTenantNotification:
                    return new BindableNotificationMessage(item as NotificationMessage, KeepChatTab);

                default:
                    return null;
            }
        }

        public void SendMessage()
        {
            // The send runs off the calling thread.
            Task.Run(async () =>
            {
                await SendMessageAsync(Message);
            });
        }

        private async Task MessageFailedToSendAsync()
        {
            await ToastProvider.ShowErrorToastAsync(LocalizedString("ChatMessageFailedToSent"));
        }

        private async Task<(bool, string)> ProcessMessageContentModerationAsync(string text)
        {
            var curseWordsFiltered = await _contentModeratorService.ModerateTextAsync(text);

            // A moderation error shows a toast, and the caller then abandons the send.
            if (curseWordsFiltered.ResponseType == ContentModeratorResponseType.Error)
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString("AzureContentModeratorError"));
                return (false, null);
            }

            return (true, curseWordsFiltered.Message);
        }

        private async Task SendMessageAsync(string text, bool? requireHumanAgent = null)
        {
            // Nothing is sent without text, photos or a selected task.
            if (string.IsNullOrEmpty(text) && !SelectedPhotos.Any() && !TaskIsSelected)
            {
                return;
            }

            SendingMessage = true;
            ShowTypingIndicator = false;

            bool abortMessageSend = false;

            // Text is moderated only when a task is also selected, and the moderated text replaces
            // the original.
            if (!string.IsNullOrEmpty(text) && TaskIsSelected)
            {
                SendMessageCircleOpacity = 0.4;

                (bool success, string result) = await ProcessMessageContentModerationAsync(text);
                abortMessageSend = !success;

                if (!abortMessageSend)
                {
                    text = result;
                }
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // && binds tighter than ||, so this is abort OR (no text AND no task). A
                    // message with only photos also stops here.
                    if (abortMessageSend || string.IsNullOrEmpty(text) && !TaskIsSelected)
                    {
                        SendingMessage = false;
                        SendMessageCircleOpacity = 1;
                        return;
                    }

                    var messageToSend = new SendChatMessageDto
                    {
                        Message = text ?? string.Empty,

                        TicketId = SelectedTask?.Id,

                        RequireHumanAgent = requireHumanAgent
                    };

                    var chatMessage = new ChatMessageDto
                    {
                        IsSentBySystem = false,
                        Message = messageToSend.Message,
                    };

                    // Replies to the human-agent question do not switch the typing indicator on.
                    bool suppress = requireHumanAgent.HasValue;

                    // The local item is added first, and its InternalId links the later sent
                    // result back to it.
                    var messageId = await AddMessageToChatHistory(chatMessage, suppressTypingIndicator: suppress);

                    ClearChatMessageEntry();

                    messageToSend.PropertyId = SelectedProperty.Id;

                    Task.Run(async () =>
                    {
                        // The send runs without awaiting. Its outcome arrives through
                        // BroadcastService_OnMessageSent under the same id.
                        await _chatService.SendChatMessageAsync(messageToSend, messageId.Value);
                    });

                    RaisePropertyChanged(nameof(Messages));
                }
                catch
                {
                    await MessageFailedToSendAsync();
                }
                finally
                {
                    SendMessageCircleOpacity = 1;

                    SendingMessage = false;
                }
            });
        }

        private async Task ResendMessage(Guid internalId)
        {
            var message = await GetMessageByInternalIdAsync(internalId);
            if (message == null)
            {
                return;
            }

            // The message moves to the top, as the newest, and shows as loading again.
            Messages.Remove(message);
            Messages.Insert(0, message);
            message.IsLoading = true;
            message.FailedToSend = false;
            message.RefreshItemData();

            Task.Run(async () =>
                await _chatService.SendChatMessageAsync(new SendChatMessageDto
                {
                    Message = message.Message,
                    PropertyId = SelectedProperty.Id,
                    TicketId = message.BindableTicket?.Id
                }, internalId));
        }

        public void ClearChatMessageEntry()
        {
            Message = string.Empty;
            SelectedTask = null;
            TaskIsSelected = false;
            _rememberTaskIsVisible = false;
        }

        private void CalculateLastMessageSentReceived(ChatMessage chatMessage)
        {
            // This is the message's age measured from now.
            var lastDate = DateTime.Now - chatMessage.DateCreated;

            if (chatMessage.IsIncomingMessage)
            {
                // Initial messages are ignored. Both ages only ever move toward the most recent
                // message.
                if (!chatMessage.IsInitialMessage && lastDate.TotalHours < _lastMessageReceivedBeforeHours)
                {
                    _lastMessageReceivedBeforeHours = (int)lastDate.TotalHours;
                }
            }
            else if (lastDate.TotalHours < _lastMessageSentBeforeHours)
            {
                _lastMessageSentBeforeHours = (int)lastDate.TotalHours;
            }
        }

        private void EnableDisableInputField()
        {
            if (!IsChatTabSelected)
            {
                return;
            }

            // The newest chat message decides. If it requires confirmation, input is disabled and
            // dimmed to 0.4.
            var requireConfirmation = (Messages.FirstOrDefault(item => item is BindableChatMessage) as BindableChatMessage)?.RequireConfirmation == true;

            IsMessageInputGridEnabled = !requireConfirmation;
            MessageInputGridOpacity = requireConfirmation ? 0.4 : 1;
        }

        private void SetInputFieldVisibility(bool isVisible)
        {
            IsInputFieldVisible = isVisible;
        }

        private void SetDisclaimerVisibility()
        {
            // Shown on the chat tab when the last reply is at least 8 hours old and the last sent
            // message is under 8 hours old. For example, received 10 h ago and sent 1 h ago shows
            // it.
            IsVisibleDisclaimer = _lastMessageReceivedBeforeHours >= _systemMessageReceivedTimeOffsetInHours
                && _lastMessageSentBeforeHours < _systemMessageReceivedTimeOffsetInHours
                && IsChatTabSelected;
        }

        private void SetMessageTimestampVisibility(BindableChatHistoryItem chatHistoryItem)
        {
            if (chatHistoryItem.Type == ChatItemType.ChatDateSeparator)
            {
                // The separator nearest the end of the list with the same date label is removed,
                // leaving only the one being added.
                var message = Messages.LastOrDefault(m => m.Type == ChatItemType.ChatDateSeparator);

                if (message != null && message.DateCreated == chatHistoryItem.DateCreated)
                {
                    Messages.Remove(message);
                }
            }
        }


        private async Task RequireHumanAgentAsync(bool requireHumanAgent)
        {
            // The answer is sent as the text "Yes" or "No", together with the flag.
            var message = requireHumanAgent ? "Yes" : "No";
            await SendMessageAsync(message, requireHumanAgent);
        }

        /// <summary>
        /// This is false when no handler is attached, because a null length compared with 0 is
        /// false.
        /// </summary>
        public bool IsChatClosedInitialized() => OnChatClosed?.GetInvocationList().Length > 0;
    }
}
