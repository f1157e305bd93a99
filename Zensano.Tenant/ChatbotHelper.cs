/*
 * Maps a chatbot response's page-redirection value to the view model type, optional tab and page
 * name that BindableChatMessage uses for its linked-screen button. Null input yields null.
 * Otherwise the entity payload and the human-agent flag are always copied. An unmapped redirection
 * still returns an info object, but its ViewModelType is null, which disables the linked screen.
 */
namespace Zensano.Tenant
{
    public static class ChatbotHelper
    {
        public static ChatbotViewModelInfo GetViewModelInfo(Zensano.Data.ChatbotResponseMessage chatbotResponseData)
        {
            if (chatbotResponseData == null)
            {
                return null;
            }

            // HumanAgent becomes RequireConfirmation, and BindableChatMessage may still force that
            // flag to true for messages asking for a human agent.
            var viewModelInfo = new ChatbotViewModelInfo
            {
                Data = chatbotResponseData.Entity,
                RequireConfirmation = chatbotResponseData.HumanAgent
            };

            // Some cases share a view model and differ only by PageTab: Chat and
            // NotificationsChatTab both target ChatPageViewModel, and Lease and LeaseDocuments
            // both target LeaseViewModel. PageTab stores enum member names as strings, which
            // OpenLinkedScreenAsync parses back for the chat page.
            switch (chatbotResponseData.PageRedirection)
            {
                case Zensano.Data.ChatbotPageResult.ButterflyMx:
                    viewModelInfo.ViewModelType = typeof(ButterflyMXViewModel);
                    viewModelInfo.PageName = "ButterflyMX";
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.Chat:
                    viewModelInfo.ViewModelType = typeof(ChatPageViewModel);
                    viewModelInfo.PageTab = ChatPageTab.Chat.ToString();
                    // nameof yields the identifier text, so PageName here is "Chat", not a
                    // localized value.
                    viewModelInfo.PageName = nameof(Global.Chat);
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.Account:
                    viewModelInfo.ViewModelType = typeof(AccountViewModel);
                    viewModelInfo.PageName = "Edit Personal Data";
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.Events:
                    viewModelInfo.ViewModelType = typeof(EventsViewModel);
                    viewModelInfo.PageName = nameof(Global.Events);
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.LanguageSettings:
                    viewModelInfo.ViewModelType = typeof(LanguageSettingsViewModel);
                    viewModelInfo.PageName = "Language Settings";
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.Lease:
                    viewModelInfo.ViewModelType = typeof(LeaseViewModel);
                    viewModelInfo.PageTab = LeasePageTab.Details.ToString();
                    viewModelInfo.PageName = "Lease Details";
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.LeaseDocuments:
                    viewModelInfo.ViewModelType = typeof(LeaseViewModel);
                    viewModelInfo.PageTab = LeasePageTab.Documents.ToString();
                    viewModelInfo.PageName = "Documents";
                    return viewModelInfo;
                // Maintenance and RentDetails map to the two types that BindableChatMessage shows
                // inside the root page instead of pushing.
                case Zensano.Data.ChatbotPageResult.Maintenance:
                    viewModelInfo.ViewModelType = typeof(MaintenancePageViewModel);
                    viewModelInfo.PageName = nameof(Global.Maintenance);
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.MaintenanceNewTicket:
                    viewModelInfo.ViewModelType = typeof(MaintenanceNewRequestViewModel);
                    viewModelInfo.PageName = "New Ticket Request";
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.Notifications:
                    viewModelInfo.ViewModelType = typeof(NotificationsViewModel);
                    viewModelInfo.PageName = "Push Notifications";
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.NotificationsChatTab:
                    viewModelInfo.ViewModelType = typeof(ChatPageViewModel);
                    viewModelInfo.PageTab = ChatPageTab.Notifications.ToString();
                    viewModelInfo.PageName = nameof(Global.Notifications);
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.ParkingPaymentDetails:
                    viewModelInfo.ViewModelType = typeof(ParkingPaymentDetailsViewModel);
                    viewModelInfo.PageName = "Payment Details";
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.Permissions:
                    viewModelInfo.ViewModelType = typeof(EditPermissionsViewModel);
                    viewModelInfo.PageName = nameof(Global.Permissions);
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.InstantPark:
                    viewModelInfo.ViewModelType = typeof(InstantParkViewModel);
                    viewModelInfo.PageName = "Instant Park";
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.RentDetails:
                    viewModelInfo.ViewModelType = typeof(RentViewModel);
                    viewModelInfo.PageName = nameof(Global.Rent);
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.ResetPIN:
                    viewModelInfo.ViewModelType = typeof(ResetPinViewModel);
                    viewModelInfo.PageName = "Reset PIN";
                    return viewModelInfo;
                case Zensano.Data.ChatbotPageResult.ParkingMyVehicles:
                    viewModelInfo.ViewModelType = typeof(MyVehiclesViewModel);
                    viewModelInfo.PageName = "My Vehicles";
                    return viewModelInfo;
                // The info is returned with ViewModelType, PageTab and PageName all null.
                default:
                    return viewModelInfo;
            }
        }
    }
}
