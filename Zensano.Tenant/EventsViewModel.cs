/*
 * Drives a paged, tabbed list of events. A tab command parses its string into an EventType, sets
 * the three selection flags and calls SwitchEventsListSelectorAsync. That method resets paging and
 * the list, then has LoadEventsAsync fetch the first page of 15. LoadEventsCommand calls
 * LoadEventsAsync again for later pages. Each load appends records, advances the page number and
 * stores the total count, which drives NoEvents and ShowList. OnAppearing forces a reload of the
 * current tab. OnDisappearing, unless an event was opened, asks the service whether new events
 * exist and passes the answer to the home view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
	public class EventsViewModel : BaseViewModel, IDefaultControlTemplateUser
	{
        private IEventService _eventsService;
        private bool _isUpcomingEventsSelected;
        private bool _isPastEventsSelected;
        private bool _isAttendingEventsSelected;
        private bool _isBusy;
        private EventType _selectedTab;
        /// <summary>
        /// Set when an event is opened, so OnDisappearing skips the new-events check; cleared in
        /// OnAppearing.
        /// </summary>
        private bool _isDetailSelected;
        /// <summary>
        /// Zero-based page index sent to the service; incremented after each successful load and
        /// reset to 0 whenever a tab is reloaded.
        /// </summary>
        private int _pageNumber;
        private int? totalRecordCount;
        /// <summary>
        /// True while a tab reload runs, which keeps ShowList false so the old list is hidden.
        /// </summary>
        private bool _isSwitchingTabs;

        public EventsViewModel(IEventService eventsService, EventType selectedTab = EventType.Upcoming)
        {
            _eventsService = eventsService;
            IsUpcomingEventsSelected = true;
            IsPastEventsSelected = false;
            _selectedTab = selectedTab;
            _pageNumber = 0;

            // _selectedTab already equals the selector here, so the reload must be forced or
            // SwitchEventsListSelectorAsync would return at once.
            if (selectedTab == EventType.InvitationFromManager)
            {
                IsUpcomingEventsSelected = false;
                IsPastEventsSelected = false;
                IsAttendingEventsSelected = true;
                RaisePropertyChanged(nameof(IsUpcomingEventsSelected));
                RaisePropertyChanged(nameof(IsPastEventsSelected));
                RaisePropertyChanged(nameof(IsAttendingEventsSelected));
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await SwitchEventsListSelectorAsync(_selectedTab, true);
                });
            }
            TabSelectorCommand = new AsyncCommand<string>(HandleTabSelectorCommand);
            SelectedEventCommand = new AsyncCommand<Guid>(HandleSelectedEventCommand);
            LoadEventsCommand = new AsyncCommand(ViewUtil.GuardAsyncCommandMethod(LoadEventsAsync));
        }

        [LocalizedString]
        public override string PageTitle => LocalizedString("Events");

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        public Type ListItemType => typeof(BindableEvent);

        private int _pageSize => 15;

        /// <summary>
        /// NoEvents and ShowList are both computed from this count, so every assignment notifies
        /// them.
        /// </summary>
        private int? _totalRecordCount
        {
            get { return totalRecordCount; }
            set
            {
                totalRecordCount = value;
                RaisePropertyChanged(nameof(NoEvents));
                RaisePropertyChanged(nameof(ShowList));
            }
        }

        public bool ShowList => !_isSwitchingTabs && !NoEvents;

        public ICommand TabSelectorCommand { get; }
        public ICommand SelectedEventCommand { get; }
        public ICommand LoadEventsCommand { get; }

        public ObservableCollectionFast<BindableEvent> EventsList { get; set; }

        public bool IsUpcomingEventsSelected
        {
            get => _isUpcomingEventsSelected;
            set => SetProperty(ref _isUpcomingEventsSelected, value);
        }

        public bool IsPastEventsSelected
        {
            get => _isPastEventsSelected;
            set => SetProperty(ref _isPastEventsSelected, value);
        }

        public bool IsAttendingEventsSelected
        {
            get => _isAttendingEventsSelected;
            set => SetProperty(ref _isAttendingEventsSelected, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        [LocalizedString]
        public string EmptyListLabel => LocalizedString("Events_List_Empty");

        /// <summary>
        /// An unknown (null) count counts as not empty, so the empty label stays hidden until the
        /// first page reports its total.
        /// </summary>
        public bool NoEvents => _totalRecordCount.HasValue ? _totalRecordCount == 0 : false;

        private async Task LoadEventsAsync()
        {
            // Drops overlapping calls, for example a scroll-triggered load while a page request is
            // still in flight.
            if (IsBusy) return;
            if (EventsList == null) EventsList = new ObservableCollectionFast<BindableEvent>();

            // Stops once every known record is loaded. With a total of 32 and pages of 15, calls
            // get 15, 30, then 32 rows; the fourth call returns because 32 >= 32.
            if (_totalRecordCount.HasValue)
            {
                if (EventsList.Count >= _totalRecordCount.Value) return;
            }

            IsBusy = true;

            try
            {
                var dataset = await _eventsService.GetEventsListAsync(_selectedTab, _pageNumber, _pageSize);

                foreach (var eventDetail in dataset.Records)
                {
                    EventsList.Add(new BindableEvent(eventDetail, _eventsService));
                }

                _pageNumber++;

                // IsBusy, the total count and the EventsList notification are applied on the main
                // thread. Raising EventsList lets bindings pick up the new instance created by a
                // tab switch.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;

                    _totalRecordCount = dataset.TotalRecordCount;
                    RaisePropertyChanged(nameof(EventsList));
                });
            }
            catch
            {
                IsBusy = false;
                throw;
            }
        }

        private async Task HandleTabSelectorCommand(string selector)
		{
			// Enum.Parse is case-sensitive and throws if the string names no EventType member.
			EventType type = (EventType)Enum.Parse(typeof(EventType), selector);

			switch (type)
			{
                case EventType.Upcoming:
                    IsAttendingEventsSelected = false;
                    IsUpcomingEventsSelected = true;
                    IsPastEventsSelected = false;
                    break;
                case EventType.Past:
                    IsAttendingEventsSelected = false;
                    IsUpcomingEventsSelected = false;
                    IsPastEventsSelected = true;
					break;

                // Attending and InvitationFromManager are shown under the same Attending flag.
                case EventType.Attending:
                case EventType.InvitationFromManager:
					IsUpcomingEventsSelected = false;
					IsPastEventsSelected = false;
					IsAttendingEventsSelected = true;
					break;
			}
			// Choosing the tab that is already active does nothing, because the switch returns
			// early.
			await SwitchEventsListSelectorAsync(type);
		}

		private async Task HandleSelectedEventCommand(Guid selectedEventId)
		{
            _isDetailSelected = true;

            // True for the upcoming and attending tabs, false for past. It is passed with the
            // event id as DI parameters to the detail view model.
            bool selectorValue = IsUpcomingEventsSelected || IsAttendingEventsSelected;

            var eventDetailViewModel = DIContainer.Instance.Resolve<EventDetailViewModel>(selectedEventId.ToDIParameter(), selectorValue.ToDIParameter());
			Page page = PageResolver.ResolvePage(eventDetailViewModel);
			await NavPage.PushPageAsync(page, true);
		}

        private async Task SwitchEventsListSelectorAsync(EventType selector, bool forceReload = false)
        {
            if (_selectedTab == selector && !forceReload) return;

            _isSwitchingTabs = true;
            _totalRecordCount = null;
            _pageNumber = 0;
            _selectedTab = selector;
            // Replaced rather than cleared, so rows from the previous tab are dropped with the old
            // instance.
            EventsList = new ObservableCollectionFast<BindableEvent>();

            await LoadEventsAsync();
            // ShowList is raised explicitly because clearing _isSwitchingTabs does not notify
            // anything.
            _isSwitchingTabs = false;
            RaisePropertyChanged(nameof(ShowList));
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            _isDetailSelected = false;
            _pageNumber = 0;
            _totalRecordCount = null;
            // Forcing the reload refreshes the current tab each time the page appears, including
            // after returning from an event detail.
            await SwitchEventsListSelectorAsync(_selectedTab, true);
        }

        public override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the count makes NoEvents false until the next load reports a total.
            _totalRecordCount = null;

            // Skipped when leaving for an event detail, because the list will reappear.
            if (!_isDetailSelected)
            {
                var homeViewModel = DIContainer.Instance.Resolve<HomePageViewModel>();
                homeViewModel.IsThereNewEventsToSee = await _eventsService.NewEventExists();
            }
        }
    }
}
