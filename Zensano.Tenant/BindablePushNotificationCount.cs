/*
 * Turns a push-notification count record into bindable counts for badges. The constructor copies
 * each category's value and id, adds chat and tenant notifications into a chat total, copies the
 * lease count into a MyCasa total, and sums a grand total. Each count setter also refreshes its
 * Has flag and a badge string capped at "+99", so one assignment updates the number, the flag and
 * the label for bound views. The namespace also holds a tab bar background view with three two-way
 * bindable properties, and event arguments that carry the type of the tapped tab.
 */
using System;
using System.Collections.Generic;
using Zensano.Data;
using Zensano.Data.Security;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// View model holding per-category notification counts, the ids of their source records and
    /// their badge strings, built from one count record and updatable through the count setters.
    /// </summary>
    public class BindablePushNotificationCount : BaseViewModel
    {
        /// <summary>
        /// Backing fields come in pairs: the number, and the badge text that the number's setter
        /// writes from it.
        /// </summary>
        private int chatMessageNotificationCount;

        private string chatMessageNotificationCountString;

        private int leaseNotificationCount;

        private string leaseNotificationCountString;

        private int rentChargesCount;

        private string rentChargesCountString;

        private int requestUpdateCount;

        private string requestUpdateCountString;

        private int tenantNotificationCount;

        private string tenantNotificationCountString;

        private int totalChatMessageCount;

        private string totalChatMessageCountString;

        private int totalMyCasaNotificationCount;

        private string totalMyCasaNotificationCountString;

        public BindablePushNotificationCount(PushNotificationCountDto domain)
        {
            // Assigning through the properties rather than the fields runs each setter, so the Has
            // flags and badge strings are filled during construction too.
            LeaseNotificationCount = domain.LeaseNotificationCount.Value;
            LeaseNotificationCountId = domain.LeaseNotificationCount.Id;

            // The MyCasa total here covers only the lease category, so its id list holds a single
            // id.
            TotalMyCasaNotificationCount = domain.LeaseNotificationCount.Value;
            TotalMyCasaCountIds = new[] { domain.LeaseNotificationCount.Id };

            RentChargesCount = domain.RentChargesCount.Value;
            RentChargesCountId = domain.RentChargesCount.Id;

            RequestUpdateCount = domain.RequestUpdateCount.Value;
            RequestUpdateCountId = domain.RequestUpdateCount.Id;

            // The chat total adds chat messages and tenant notifications. For example, 3 chat and
            // 4 tenant give 7, and the ids of both records are kept in that order.
            TotalChatMessageCount = domain.ChatMessageCount.Value + domain.TenantNotificationCount.Value;
            TotalChatMessageCountIds = new[] { domain.ChatMessageCount.Id, domain.TenantNotificationCount.Id };

            ChatMessageNotificationCount = domain.ChatMessageCount.Value;
            ChatMessageNotificationCountId = domain.ChatMessageCount.Id;

            TenantNotificationCount = domain.TenantNotificationCount.Value;
            TenantNotificationCountId = domain.TenantNotificationCount.Id;

            // Must stay last because it reads the properties set above. Chat and tenant are
            // counted through TotalChatMessageCount, and the MyCasa total is left out because it
            // repeats the lease count. For example, lease 2, rent 1, requests 0 and a chat total
            // of 7 give 10.
            TotalNotificationCount = LeaseNotificationCount + RentChargesCount + RequestUpdateCount +
                                     TotalChatMessageCount;
        }

        public int ChatMessageNotificationCount
        {
            get => chatMessageNotificationCount;
            set
            {
                // The Has flag is computed from this count, so it needs its own change notice. The
                // badge text is rewritten on every assignment: 150 becomes "+99", 99 stays "99"
                // and 0 gives "0".
                SetProperty(ref chatMessageNotificationCount, value);
                RaisePropertyChanged(nameof(HasChatMessageNotifications));
                if (value > 99)
                    ChatMessageNotificationCountString = "+99";
                else
                    ChatMessageNotificationCountString = value.ToString();
            }
        }

        public Guid ChatMessageNotificationCountId { get; set; }

        public string ChatMessageNotificationCountString
        {
            get => chatMessageNotificationCountString;
            set => SetProperty(ref chatMessageNotificationCountString, value);
        }

        /// <summary>
        /// The Has flags are read-only and derived; their change notices come from the
        /// RaisePropertyChanged calls in the count setters.
        /// </summary>
        public bool HasChatMessageNotifications => ChatMessageNotificationCount > 0;

        public bool HasChatMessages => TotalChatMessageCount > 0;

        public bool HasLeaseNotifications => LeaseNotificationCount > 0;

        public bool HasMyCasaNotifications => TotalMyCasaNotificationCount > 0;

        public bool HasRentCharges => RentChargesCount > 0;

        public bool HasRequestUpdates => RequestUpdateCount > 0;

        public bool HasTenantNotifications => TenantNotificationCount > 0;

        public int LeaseNotificationCount
        {
            get => leaseNotificationCount;
            set
            {
                SetProperty(ref leaseNotificationCount, value);
                RaisePropertyChanged(nameof(HasLeaseNotifications));
                if (value > 99)
                    LeaseNotificationCountString = "+99";
                else
                    LeaseNotificationCountString = value.ToString();
            }
        }

        public Guid LeaseNotificationCountId { get; set; }

        public string LeaseNotificationCountString
        {
            get => leaseNotificationCountString;
            set => SetProperty(ref leaseNotificationCountString, value);
        }

        public int RentChargesCount
        {
            get => rentChargesCount;
            set
            {
                SetProperty(ref rentChargesCount, value);
                RaisePropertyChanged(nameof(HasRentCharges));
                if (value > 99)
                    RentChargesCountString = "+99";
                else
                    RentChargesCountString = value.ToString();
            }
        }

        public Guid RentChargesCountId { get; set; }

        public string RentChargesCountString
        {
            get => rentChargesCountString;
            set => SetProperty(ref rentChargesCountString, value);
        }

        public int RequestUpdateCount
        {
            get => requestUpdateCount;
            set
            {
                SetProperty(ref requestUpdateCount, value);
                RaisePropertyChanged(nameof(HasRequestUpdates));
                if (value > 99)
                    RequestUpdateCountString = "+99";
                else
                    RequestUpdateCountString = value.ToString();
            }
        }

        public Guid RequestUpdateCountId { get; set; }

        public string RequestUpdateCountString
        {
            get => requestUpdateCountString;
            set => SetProperty(ref requestUpdateCountString, value);
        }

        public int TenantNotificationCount
        {
            get => tenantNotificationCount;
            set
            {
                SetProperty(ref tenantNotificationCount, value);
                RaisePropertyChanged(nameof(HasTenantNotifications));
                if (value > 99)
                    TenantNotificationCountString = "+99";
                else
                    TenantNotificationCountString = value.ToString();
            }
        }

        public Guid TenantNotificationCountId { get; set; }

        public string TenantNotificationCountString
        {
            get => tenantNotificationCountString;
            set => SetProperty(ref tenantNotificationCountString, value);
        }

        public int TotalChatMessageCount
        {
            get => totalChatMessageCount;
            set
            {
                SetProperty(ref totalChatMessageCount, value);
                RaisePropertyChanged(nameof(HasChatMessages));
                if (value > 99)
                    TotalChatMessageCountString = "+99";
                else
                    TotalChatMessageCountString = value.ToString();
            }
        }

        /// <summary>
        /// Ids of the chat and tenant records summed into TotalChatMessageCount, in that order.
        /// </summary>
        public IEnumerable<Guid> TotalChatMessageCountIds { get; set; }

        public string TotalChatMessageCountString
        {
            get => totalChatMessageCountString;
            set => SetProperty(ref totalChatMessageCountString, value);
        }

        /// <summary>
        /// Holds the lease record id, which is the single source of TotalMyCasaNotificationCount.
        /// </summary>
        public IEnumerable<Guid> TotalMyCasaCountIds { get; set; }

        public int TotalMyCasaNotificationCount
        {
            get => totalMyCasaNotificationCount;
            set
            {
                SetProperty(ref totalMyCasaNotificationCount, value);
                RaisePropertyChanged(nameof(HasMyCasaNotifications));
                if (value > 99)
                    TotalMyCasaNotificationCountString = "+99";
                else
                    TotalMyCasaNotificationCountString = value.ToString();
            }
        }

        public string TotalMyCasaNotificationCountString
        {
            get => totalMyCasaNotificationCountString;
            set => SetProperty(ref totalMyCasaNotificationCountString, value);
        }

        /// <summary>
        /// Plain auto-property, so assigning it raises no change notification; the constructor sets
        /// its value.
        /// </summary>
        public int TotalNotificationCount { get; set; }
    }

    /// <summary>
    /// Xamarin.Forms view with bindable state for the tab bar backdrop: the section to highlight, a
    /// preview color and the tab bar view model. Its properties only wrap GetValue and SetValue.
    /// </summary>
    public class TabBarBackground : View
    {
        /// <summary>
        /// TwoWay by default, so a value set on the view flows back to the bound source without the
        /// binding asking for it.
        /// </summary>
        public static readonly BindableProperty HighlightSectionProperty = BindableProperty.Create(
            propertyName: nameof(HighlightSection),
            returnType: typeof(TabBarSection),
            declaringType: typeof(TabBarBackground),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty PreviewBackgroundColorProperty = BindableProperty.Create(
            propertyName: nameof(PreviewBackgroundColor),
            returnType: typeof(Color),
            declaringType: typeof(TabBarBackground),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            propertyName: nameof(ViewModel),
            returnType: typeof(TabBarViewModel),
            declaringType: typeof(TabBarBackground),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public TabBarBackground()
        {
        }

        public TabBarSection HighlightSection
        {
            get => (TabBarSection)this.GetValue(HighlightSectionProperty);
            set => this.SetValue(HighlightSectionProperty, value);
        }

        public Color PreviewBackgroundColor
        {
            get => (Color)this.GetValue(PreviewBackgroundColorProperty);
            set => this.SetValue(PreviewBackgroundColorProperty, value);
        }

        public TabBarViewModel ViewModel
        {
            get => (TabBarViewModel)this.GetValue(ViewModelProperty);
            set => this.SetValue(ViewModelProperty, value);
        }
    }

    /// <summary>
    /// Event data for a tab bar tap, carrying the tapped tab's type, which is read-only after
    /// construction.
    /// </summary>
    public class TabBarItemClickArgs : EventArgs
    {
        public TabBarItemClickArgs(TabItemType type)
        {
            Type = type;
        }

        public TabItemType Type { get; }
    }
}
