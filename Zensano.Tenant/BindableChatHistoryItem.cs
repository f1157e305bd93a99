/*
 * Wraps a chat history item for data binding, giving each wrapper a fresh identity, its type, its
 * local creation time and a clock-time label. DateCreated is computed on every read from
 * TimeCreated, so it changes as the current day moves on. RefreshItemData restamps an item with
 * the present moment. The long-press command copies the given text to the clipboard and then shows
 * a success toast.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Data;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public abstract class BindableChatHistoryItem : BaseViewModel
    {
        string dateCreated;

        DateTime timeCreated;

        string timeCreatedDisplay;

        public BindableChatHistoryItem(IChatHistoryItem chatHistoryItem)
        {
            InternalId = Guid.NewGuid();

            Type = chatHistoryItem.Type;

            // Both time values are converted to local time, so the day and clock labels follow the
            // device's time zone.
            TimeCreated = chatHistoryItem.DateCreated.ToLocalTime();

            TimeCreatedDisplay = chatHistoryItem.DateCreated.ToLocalTime().ToString("hh:mm tt");

            LongPressCommand = new AsyncCommand<string>(HandleLongPressCommand);
        }

        public Guid InternalId { get; }

        public ChatItemType Type { get; protected set; }

        public string DateCreated
        {
            get
            {
                // Only the calendar day counts. A time late yesterday gives the localized
                // "yesterday" text. A day three days back gives month/day/two-digit-year. A later
                // day such as tomorrow passes the first test, matches neither branch and also gets
                // the numeric form.
                var referenceDate = TimeCreated.Date;

                if (referenceDate.CompareTo(DateTime.Today.AddDays(-1)) >= 0)
                {
                    if (referenceDate.Equals(DateTime.Today)) return LocalizedString("TodayFirstCapitalized");

                    if (referenceDate.Equals(DateTime.Today.AddDays(-1))) return LocalizedString("YesterdayFirstCapitalized");
                }

                return referenceDate.ToString("MM/dd/yy");
            }
            set => SetProperty(ref dateCreated, value);
        }

        public ICommand LongPressCommand { get; }

        public bool IsDateSeparator => Type == ChatItemType.ChatDateSeparator;

        public DateTime TimeCreated
        {
            get => timeCreated;
            set => SetProperty(ref timeCreated, value);
        }

        public string TimeCreatedDisplay
        {
            get => timeCreatedDisplay;
            set => SetProperty(ref timeCreatedDisplay, value);
        }

        public virtual void RefreshItemData()
        {
            // Sets the time with DateTime.Now. Anything bound to DateCreated is not notified,
            // because only TimeCreated and TimeCreatedDisplay raise change events.
            TimeCreated = DateTime.Now;

            TimeCreatedDisplay = TimeCreated.ToString("hh:mm tt");
        }

        protected async Task HandleLongPressCommand(string message)
        {
            // The toast is awaited only after the clipboard write finishes, so a failed copy stops
            // it.
            await Clipboard.SetTextAsync(message);

            await ToastProvider.ShowSuccessToastAsync(Global.ChatMessageCopied);
        }
    }
}
