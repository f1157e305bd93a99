/*
 * Code-behind for the chat screen that keeps the new-message banner and the last-item flag in step
 * with the list's scrolling. Scroll events measure how close the list is to its end. Reaching the
 * end loads enqueued messages and hides the banner, and the banner also hides when the newest
 * message appears. The page subscribes to the view model's scroll request on appearing and
 * unsubscribes on disappearing, skipping both while tickets are displayed.
 */
using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPage : BindableNavigablePage<ChatPageViewModel>
    {
        /// <summary>
        /// Set on the first scroll and never reset here, so after that, keyboard events stop
        /// forcing the list to scroll.
        /// </summary>
        bool scrollViewScrolled = false;

        public ChatPage(ChatPageViewModel vm) : base(vm)
        {
            InitializeComponent();

            list.ItemAppearing += (sender, e) =>
            {
                if (ViewModel.IsLoading || ViewModel.Messages.Count == 0) return;

                // Compares by ToString, so any item whose string form matches the newest message's
                // counts as the newest.
                if (e.Item.ToString() == ViewModel.Messages[ViewModel.Messages.Count - 1].ToString())
                    ViewModel.NewMessageFrameIsVisible = false;
            };


        }

        void List_Scrolled(object sender, ScrolledEventArgs e)
        {
            scrollViewScrolled = true;

            var scrolled = e.ScrollY;
            var distance = CalculateScollDistance();

            // A sum at or above zero counts as the end of the content. For example, ScrollY -300
            // plus a distance of 250 plus a margin of 60 gives 10, which takes the first branch.
            var endOfChatContent = scrolled + distance + MaterialConstants.BottomViewsMargin;

            if (endOfChatContent >= 0 && !ViewModel.IsNotificationsTabSelected)
            {
                ViewModel.LoadEnqueuedMessages();
                ViewModel.LastItemIsVisible = true;
                ViewModel.NewMessageFrameIsVisible = false;
                OnPropertyChanged(nameof(ViewModel.LastItemIsVisible));
                OnPropertyChanged(nameof(ViewModel.NewMessageFrameIsVisible));

            }
            else
            {
                ViewModel.LastItemIsVisible = false;
                OnPropertyChanged(nameof(ViewModel.LastItemIsVisible));
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            chatInputEntry.Unfocus();
        }

        void ViewModel_ScrollToNewMessage()
        {
            // Queues the scroll on the UI thread instead of running it inline.
            Device.BeginInvokeOnMainThread(ScrollListView);
        }

        protected override void InternalOnKeyboardEvent(double keyboardHeight, bool keyboardOpen)
        {
            if(!scrollViewScrolled)
                ViewModel_ScrollToNewMessage();

            base.InternalOnKeyboardEvent(keyboardHeight, keyboardOpen);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(ViewModel.IsDisplayingUserProfile)
            {
                // Cleared before the load starts, so the next appearance doesn't load the profile
                // again unless the flag is set anew.
                ViewModel.IsDisplayingUserProfile = false;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ViewModel.LoadUserInfo();
                });
            }

            // The same check in OnDisappearing skips the unsubscribe, which keeps the subscribe
            // and unsubscribe paired as long as the flag doesn't change between the two calls.
            if (ViewModel.IsDisplayingTickets)
                return;


            ViewModel.ScrollToNewMessage += ViewModel_ScrollToNewMessage;
        }

        protected override void OnDisappearing()
        {
            if (ViewModel.IsDisplayingTickets)
                return;

            ViewModel.ScrollToNewMessage -= ViewModel_ScrollToNewMessage;
            base.OnDisappearing();
        }
    }
}
