/*
 * Backs the page for creating a keychain. The user picks one-time or recurring mode, a start and
 * end date and time, weekdays for recurring mode, and a list of recipients that are added and
 * removed through modal popups. Create runs CheckCreateRequest first. It then fetches tenant info
 * through IButterflyMXService and, for each tenant id returned, serializes a keychain post to JSON
 * and passes it to the create call and then to PostKeychainDetailsAsync. The combined outcome
 * decides whether the page is popped with a success toast or stays open with an error toast. Each
 * date and time pair shares one backing DateTime, so each setter must keep the other part intact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Zensano.Tenant
{
    /// <summary>
    /// Mode flags, weekday flags and busy state are plain auto-properties, so every change to them
    /// is followed by an explicit RaisePropertyChanged. Without it, bound views would keep showing
    /// the old state.
    /// </summary>
    public class ButterflyKeychainCreateViewModel : BaseButterflyMXViewModel, IDefaultControlTemplateUser
    {
        private readonly IButterflyMXService _butterflyMXService;
        /// <summary>
        /// Sent as the JSON type value of both one-time and recurring posts.
        /// </summary>
        private readonly string keychainDataType = "keychains";
        /// <summary>
        /// Start and end both begin at noon today by the device clock. The date and time properties
        /// below each rewrite only their own part of these values.
        /// </summary>
        private DateTime _endAtDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0);
        private string? _newRecipient;
        private DateTime _startedAtDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0);
        /// <summary>
        /// Holds the weekday codes toggled by ChangeDayState, in tap order, and is sent unchanged
        /// in a recurring post.
        /// </summary>
        private List<string> _weekdays = new List<string>();

        public ButterflyKeychainCreateViewModel(IButterflyMXService butterflyMXService)
        {
            _butterflyMXService = butterflyMXService;

            // The two mode commands always set one flag true and the other false, so
            // CreateKeychainAsync enters only one of its two branches.
            SelectOneTimeKeychainCommand = new Command(_ =>
            {
                IsOneTimeKeychain = true;
                IsRecurringKeychain = false;

                RaisePropertyChanged(nameof(IsOneTimeKeychain));
                RaisePropertyChanged(nameof(IsRecurringKeychain));
            });
            SelectRecurringKeychainCommand = new Command(_ =>
            {
                IsRecurringKeychain = true;
                IsOneTimeKeychain = false;

                RaisePropertyChanged(nameof(IsRecurringKeychain));
                RaisePropertyChanged(nameof(IsOneTimeKeychain));
            });
            CreateKeychainCommand = new AsyncCommand(CreateKeychainAsync);
            OpenRecipientPopupCommand = new AsyncCommand(OpenRecipientPopupPage);
            AddRecipientCommand = new AsyncCommand(AddRecipientAsync);
            // The command parameter is ignored; each command passes a fixed three-letter code that
            // matches one case in ChangeDayState.
            ChangeMondayStateCommand = new Command<string>(_ => ChangeDayState("mon"));
            ChangeTuesdayStateCommand = new Command<string>(_ => ChangeDayState("tue"));
            ChangeWednesdayStateCommand = new Command<string>(_ => ChangeDayState("wed"));
            ChangeThursdayStateCommand = new Command<string>(_ => ChangeDayState("thu"));
            ChangeFridayStateCommand = new Command<string>(_ => ChangeDayState("fri"));
            ChangeSaturdayStateCommand = new Command<string>(_ => ChangeDayState("sat"));
            ChangeSundayStateCommand = new Command<string>(_ => ChangeDayState("sun"));
            DeleteRecipientCommand = new AsyncCommand(DeleteRecipientAsync);

            Recipients = new ObservableCollectionFast<BindableRecipient>();
            ButterflyOneTimeKeychainPost = new ButterflyOneTimeKeychainPost();
            // Runs last, after the commands exist, so the page opens in one-time mode with both
            // flags already raised.
            SelectOneTimeKeychainCommand.Execute(null);
        }

        public ICommand AddRecipientCommand { get; }

        public ButterflyOneTimeKeychainPost ButterflyOneTimeKeychainPost { get; set; }
        public ICommand ChangeFridayStateCommand { get; }
        public ICommand ChangeMondayStateCommand { get; }
        public ICommand ChangeSaturdayStateCommand { get; }
        public ICommand ChangeSundayStateCommand { get; }
        public ICommand ChangeThursdayStateCommand { get; }
        public ICommand ChangeTuesdayStateCommand { get; }
        public ICommand ChangeWednesdayStateCommand { get; }
        public ICommand CloseAddRecipientPopup { get; }
        public ICommand CreateKeychainCommand { get; }
        public ICommand DeleteRecipientCommand { get; }

        /// <summary>
        /// Takes only the date from the picker and keeps the stored hour and minute. For example,
        /// an end of 12:00 today set to a date three days later gives that date at 12:00.
        /// </summary>
        public DateTime EndAtDate
        {
            get => _endAtDate;
            set => SetProperty(ref _endAtDate, new DateTime(value.Year, value.Month, value.Day, _endAtDate.Hour, _endAtDate.Minute, 0));
        }

        /// <summary>
        /// Takes only hours and minutes, keeps the stored date and drops seconds. Setting 15:30
        /// after the example above gives that later date at 15:30. The change is reported under the
        /// EndAtTime name, not EndAtDate.
        /// </summary>
        public TimeSpan EndAtTime
        {
            get => EndAtDate.TimeOfDay;
            set
            {
                var newDate = new DateTime(EndAtDate.Year, EndAtDate.Month, EndAtDate.Day, value.Hours, value.Minutes, 0);
                SetProperty(ref _endAtDate, newDate, nameof(EndAtTime));
            }
        }

        public bool HasSelectedFriday { get; private set; }
        public bool HasSelectedMonday { get; private set; }
        public bool HasSelectedSaturday { get; private set; }
        public bool HasSelectedSunday { get; private set; }
        public bool HasSelectedThursday { get; private set; }
        public bool HasSelectedTuesday { get; private set; }
        public bool HasSelectedWednesday { get; private set; }
        public bool IsOneTimeKeychain { get; private set; }
        public bool IsRecurringKeychain { get; private set; }

        public string? NewRecipient
        {
            get => _newRecipient;
            set => SetProperty(ref _newRecipient, value);
        }

        public ICommand OpenRecipientPopupCommand { get; }

        [LocalizedString] public override string PageTitle => LocalizedString("NewKeychain");

        public ObservableCollectionFast<BindableRecipient> Recipients { get; set; }

        public BindableRecipient SelectedRecipient { get; set; }

        public ICommand SelectOneTimeKeychainCommand { get; }

        public ICommand SelectRecurringKeychainCommand { get; }

        /// <summary>
        /// Same rule as EndAtDate: the date comes from the value, and the hour and minute come from
        /// the stored start.
        /// </summary>
        public DateTime StartedAtDate
        {
            get => _startedAtDate;
            set => SetProperty(ref _startedAtDate, new DateTime(value.Year, value.Month, value.Day, _startedAtDate.Hour, _startedAtDate.Minute, 0));
        }

        /// <summary>
        /// Mirrors EndAtTime for the start value, keeping the start date and reporting under the
        /// StartedAtTime name.
        /// </summary>
        public TimeSpan StartedAtTime
        {
            get => StartedAtDate.TimeOfDay;
            set
            {
                var newDate = new DateTime(StartedAtDate.Year, StartedAtDate.Month, StartedAtDate.Day, value.Hours,
                    value.Minutes, 0);
                SetProperty(ref _startedAtDate, newDate, nameof(StartedAtTime));
            }
        }

        /// <summary>
        /// ChangeDayState mutates this list in place instead of assigning a new one, so the
        /// setter's notification never fires for those changes and the change is raised by hand
        /// there.
        /// </summary>
        public List<string> Weekdays
        {
            get => _weekdays;
            set => SetProperty(ref _weekdays, value);
        }

        /// <summary>
        /// On failure the page stays open with an error toast. On success the page is popped first
        /// and the success toast is shown afterwards.
        /// </summary>
        private async Task ProcessCreationResult(bool creationResult)
        {
            if (creationResult is false)
            {
                await ToastProvider.ShowErrorToastAsync(LocalizedString("ErrorDuringCreationOfTheKeychain"));
                return;
            }

            await NavPage.PopPageAsync();

            await ToastProvider.ShowSuccessToastAsync(LocalizedString("SuccesfullyCreatedNewKeychain"));
        }

        /// <summary>
        /// Null or empty input is ignored and the popup stays open. Otherwise the name is wrapped
        /// with OnDeleteRecipientTapped as its delete callback, and the entry field is cleared for
        /// the next name. The popup is then closed through the base class command. Repeated names
        /// are added again, because nothing checks for them.
        /// </summary>
        private async Task AddRecipientAsync()
        {
            if (string.IsNullOrEmpty(NewRecipient) is false)
            {
                Recipients.Add(new BindableRecipient(NewRecipient, OnDeleteRecipientTapped));
                RaisePropertyChanged(nameof(Recipients));

                NewRecipient = string.Empty;

                ClosePopupCommand.Execute(this);
            }
        }

        /// <summary>
        /// Runs when a recipient's own DeleteRecipientCommand fires. It opens the confirmation
        /// popup and records which recipient is meant, and DeleteRecipientAsync later removes that
        /// recipient.
        /// </summary>
        private async Task OnDeleteRecipientTapped(BindableRecipient recipient)
        {
            var popup = new ButterflyDeleteRecipientPopup(this);
            await NavPage.PushModalAsync(popup);

            // Assigned only after the modal push returns. Until then SelectedRecipient still holds
            // the previously tapped recipient or null, and DeleteRecipientAsync acts on whatever
            // it holds.
            SelectedRecipient = recipient;
        }

        /// <summary>
        /// Does nothing while no recipient has been tapped. The popup is closed and the toast
        /// awaited before the item leaves the list. SelectedRecipient is left set afterwards.
        /// </summary>
        private async Task DeleteRecipientAsync()
        {
            if (SelectedRecipient is not null)
            {
                ClosePopupCommand.Execute(null);

                await ToastProvider.ShowSuccessToastAsync(LocalizedString("RecipientRemoved"));

                Recipients.Remove(SelectedRecipient);
                RaisePropertyChanged(nameof(Recipients));
            }
        }

        /// <summary>
        /// Toggles one day. A code already in Weekdays is removed and its flag cleared; otherwise
        /// the code is added and its flag set. For example, tapping Monday twice adds "mon" and
        /// then removes it. Codes outside the seven cases change nothing and raise nothing.
        /// </summary>
        private void ChangeDayState(string day)
        {
            switch (day)
            {
                case "mon":
                    if (Weekdays.Contains(day))
                    {
                        Weekdays.Remove(day);
                        HasSelectedMonday = false;
                    }
                    else
                    {
                        Weekdays.Add(day);
                        HasSelectedMonday = true;
                    }

                    RaisePropertyChanged(nameof(Weekdays));
                    RaisePropertyChanged(nameof(HasSelectedMonday));
                    break;
                case "tue":
                    if (Weekdays.Contains(day))
                    {
                        Weekdays.Remove(day);
                        HasSelectedTuesday = false;
                    }
                    else
                    {
                        Weekdays.Add(day);
                        HasSelectedTuesday = true;
                    }

                    RaisePropertyChanged(nameof(Weekdays));
                    RaisePropertyChanged(nameof(HasSelectedTuesday));
                    break;
                case "wed":
                    if (Weekdays.Contains(day))
                    {
                        Weekdays.Remove(day);
                        HasSelectedWednesday = false;
                    }
                    else
                    {
                        Weekdays.Add(day);
                        HasSelectedWednesday = true;
                    }

                    RaisePropertyChanged(nameof(Weekdays));
                    RaisePropertyChanged(nameof(HasSelectedWednesday));
                    break;
                case "thu":
                    if (Weekdays.Contains(day))
                    {
                        Weekdays.Remove(day);
                        HasSelectedThursday = false;
                    }
                    else
                    {
                        Weekdays.Add(day);
                        HasSelectedThursday = true;
                    }

                    RaisePropertyChanged(nameof(Weekdays));
                    RaisePropertyChanged(nameof(HasSelectedThursday));
                    break;
                case "fri":
                    if (Weekdays.Contains(day))
                    {
                        Weekdays.Remove(day);
                        HasSelectedFriday = false;
                    }
                    else
                    {
                        Weekdays.Add(day);
                        HasSelectedFriday = true;
                    }

                    RaisePropertyChanged(nameof(Weekdays));
                    RaisePropertyChanged(nameof(HasSelectedFriday));
                    break;
                case "sat":
                    if (Weekdays.Contains(day))
                    {
                        Weekdays.Remove(day);
                        HasSelectedSaturday = false;
                    }
                    else
                    {
                        Weekdays.Add(day);
                        HasSelectedSaturday = true;
                    }

                    RaisePropertyChanged(nameof(Weekdays));
                    RaisePropertyChanged(nameof(HasSelectedSaturday));
                    break;
                case "sun":
                    if (Weekdays.Contains(day))
                    {
                        Weekdays.Remove(day);
                        HasSelectedSunday = false;
                    }
                    else
                    {
                        Weekdays.Add(day);
                        HasSelectedSunday = true;
                    }

                    RaisePropertyChanged(nameof(Weekdays));
                    RaisePropertyChanged(nameof(HasSelectedSunday));
                    break;
            }
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing its toast and returning
        /// false. The current time is taken in the America/New_York zone, not the device's zone.
        /// The entered dates are compared with it as wall-clock values of that zone.
        /// </summary>
        private async Task<bool> CheckCreateRequest()
        {
            var utcNow = DateTime.UtcNow;

            var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");

            var currentLocalTime = TimeZoneInfo.ConvertTimeFromUtc(utcNow, timeZoneInfo);

            // An empty recipient list fails here already, under the general incomplete-form
            // message.
            if (Recipients.Any() is false || IsRecurringKeychain is false && IsOneTimeKeychain is false)
            {
                await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("FormIsIncomplete"));
                return false;
            }

            if (Recipients.Any() is false)
            {
                await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("PleaseAddKeychainRecipients"));
                return false;
            }

            if (IsRecurringKeychain && Weekdays.Any() is false)
            {
                await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("PleaseSelectWeekdays"));
                return false;
            }

            // A one-time keychain must end on a later calendar day than it starts. A start and end
            // on the same day is rejected even when the times differ.
            if (StartedAtDate.Date == EndAtDate.Date && IsOneTimeKeychain)
            {
                await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("ToCreateOneTimeKeychainChooseMoreThenDay"));
                return false;
            }

            // StartedAtDate.Date is midnight of the start day, so any start date up to and
            // including today falls before the current New York time and is rejected. Only dates
            // from tomorrow on pass.
            if (StartedAtDate.Date < currentLocalTime)
            {
                await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("StartDateMustBeAfterToday"));
                return false;
            }

            // The same midnight comparison applies to the end date, so the end date must also be
            // tomorrow or later.
            if (EndAtDate.Date < currentLocalTime)
            {
                await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("EndDateMustBeAfterToday"));
                return false;
            }

            // Compares the full date and time, so equal values pass this check.
            if (StartedAtDate > EndAtDate)
            {
                await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("StartTimeOfKeychainCannotBeAfterEndTime"));
                return false;
            }

            // For a recurring keychain with equal start and end hours, the end minute must exceed
            // the start minute. For example, 09:30 to 09:15 and 09:30 to 09:30 both fail, while
            // 09:30 to 10:15 passes this check.
            if (IsRecurringKeychain)
            {
                if (StartedAtDate.Hour == EndAtDate.Hour)
                {
                    if (StartedAtDate.Minute >= EndAtDate.Minute)
                    {
                        await ToastProvider.ShowCustomErrorToastAsync(LocalizedString("LastingMinutesOfKeychainMustBeGreaterThenStartTime"));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Nothing happens unless validation passes. IsBusy is raised around the network work and
        /// reset after the active branch, even when no tenant produced a result.
        /// </summary>
        private async Task CreateKeychainAsync()
        {
            if (await CheckCreateRequest())
            {
                IsBusy = true;
                RaisePropertyChanged(nameof(IsBusy));

                var tenant = await _butterflyMXService.GetButterflyTenantInfo();

                // Each tenant id in the tenant info response gets its own keychain with the same
                // attributes.
                var tenantIds = tenant.Data.Relationships.Tenants.Data.Select(t => t.Id).ToList();

                var recipientNames = new List<string>();
                // Names are copied into a plain list, in display order, for the post body.
                Recipients.ForEach(r => recipientNames.Add(r.Name));

                var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");

                if (IsOneTimeKeychain)
                {
                    // ConvertTimeToUtc reads StartedAtDate and EndAtDate as New York wall-clock
                    // times. Their setters build them with new DateTime, so their Kind is
                    // Unspecified. The UTC result is written in the round-trip "o" format, which
                    // ends in Z.
                    var oneTimeKeychain = new ButterflyOneTimeKeychainPost
                    {
                        Data = new ButterflyOneTimeKeychainData
                        {
                            Attributes = new ButterflyOneTimeKeychainAttributes
                            {
                                StartsAt = TimeZoneInfo.ConvertTimeToUtc(StartedAtDate, timeZoneInfo).ToString("o"),
                                EndsAt = TimeZoneInfo.ConvertTimeToUtc(EndAtDate, timeZoneInfo).ToString("o"),
                                Name = "One-Time Key",
                                Recipients = recipientNames
                            },
                            Type = keychainDataType,
                            Relationships = new ButterflyOneTimeKeychainRelationships
                            {
                                Tenant = new ButterflyOneTimeKeychainTenant
                                {
                                    Data = new ButterflyOneTimeKeychainTenantData()
                                }
                            }
                        }
                    };

                    // One post object is reused for every tenant. Each pass swaps in the next
                    // tenant and serializes before awaiting, so each request body carries its own
                    // tenant id.
                    var creationResults = new List<bool>();
                    foreach (var tenantId in tenantIds)
                    {
                        var tenantData = new ButterflyOneTimeKeychainTenantData {Id = tenantId, Type = "tenant"};
                        oneTimeKeychain.Data.Relationships.Tenant.Data = tenantData;

                        var oneTimeKeychainCreatePostAsJson = JsonConvert.SerializeObject(oneTimeKeychain);

                        var result =
                            await _butterflyMXService.CreateNewOneTimeKeychainAsync(oneTimeKeychainCreatePostAsJson);

                        // The create call's result goes straight to PostKeychainDetailsAsync,
                        // whose boolean is the outcome for that tenant.
                        var creationResult = await _butterflyMXService.PostKeychainDetailsAsync(result);

                        creationResults.Add(creationResult);
                    }

                    // With no tenants there are no results, so no toast is shown and the page
                    // stays open. Otherwise a single false among the results counts as failure for
                    // the whole batch.
                    if (creationResults.Any())
                    {
                        await ProcessCreationResult(creationResults.All(created => created));
                    }
                }

                if (IsRecurringKeychain)
                {
                    // Recurring posts carry dates as yyyy-MM-dd and times as HH:mm, using the
                    // entered wall-clock values with no zone conversion. The colon is escaped so
                    // it is written literally instead of as the culture's time separator; 9:05 am
                    // becomes "09:05". Weekdays goes in as the live list, in tap order.
                    var recurringKeychain = new ButterflyRecurringKeychainPost
                    {
                        Data = new ButterflyRecurringKeychainData
                        {
                            Attributes = new ButterflyRecurringKeychainAttributes
                            {
                                StartDate = StartedAtDate.Date.ToString("yyyy-MM-dd"),
                                EndDate = EndAtDate.Date.ToString("yyyy-MM-dd"),
                                TimeFrom = StartedAtDate.ToString("HH\\:mm"),
                                TimeTo = EndAtDate.ToString("HH\\:mm"),
                                Weekdays = Weekdays,
                                Name = "Recurring Key",
                                Recipients = recipientNames
                            },
                            Type = keychainDataType,
                            Relationships = new ButterflyRecurringKeychainRelationships
                            {
                                Tenant = new ButterflyRecurringKeychainTenant
                                {
                                    Data = new ButterflyRecurringKeychainTenantData()
                                }
                            }
                        }
                    };

                    var creationResults = new List<bool>();
                    foreach (var tenantId in tenantIds)
                    {
                        var tenantData = new ButterflyRecurringKeychainTenantData {Id = tenantId, Type = "tenant"};
                        recurringKeychain.Data.Relationships.Tenant.Data = tenantData;

                        var recurringKeychainCreatePostAsJson = JsonConvert.SerializeObject(recurringKeychain);

                        var result =
                            await _butterflyMXService.CreateNewRecurringKeychainAsync(
                                recurringKeychainCreatePostAsJson);

                        // A null create result is skipped and adds no outcome. If every tenant
                        // returns null, the results list stays empty and no toast appears.
                        if (result is not null)
                        {
                            var creationResult = await _butterflyMXService.PostKeychainDetailsAsync(result);

                            creationResults.Add(creationResult);
                        }
                    }

                    if (creationResults.Any())
                    {
                        await ProcessCreationResult(creationResults.All(created => created));
                    }
                }

                // Reached after either branch, including when no toast was shown.
                IsBusy = false;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Opens the add-recipient popup as a modal page without animation, handing it this view
        /// model.
        /// </summary>
        private async Task OpenRecipientPopupPage()
        {
            await NavPage.PushModalAsync(new ButterflyRecipientPopup(this), false);
        }
    }
}
