/*
 * View model for the page where a tenant files a new maintenance request. OnAppearing starts
 * InitAsync on a background thread to load the tenant's units and preferred appointment slots.
 * Categories load only through InitializeCategoryAsync or the chatbot path, which also preselect
 * one. Pickers, commands and chatbot data fill the selections. A PropertyChanged handler keeps the
 * computed IsButtonDisabled in step with its inputs. Sending builds a request from SavedUnit, the
 * selected category and appointment and the attached photos, posts it, then shows the result on
 * the main thread.
 */
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Controls.Compound;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Zensano.Tenant
{
    public class MaintenanceNewRequestViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        /// <summary>
        /// Matches both CRLF and LF line breaks, so Subject_OnTextChanged can turn a pasted
        /// multi-line subject into one line of spaces.
        /// </summary>
        private readonly Regex NewLineRegex = new Regex(@"(\r\n|\n)", RegexOptions.Compiled);

        private int appartmentDropdownHeight;
        private string detail;
        private int existingRequestCount;
        private bool hasPermissionToEnter;
        private bool isAppointmentsExpanded;
        private bool isCategoriesExpanded;
        private bool isLoading;

        private bool isSendingRequest;

        private bool isUnitsExpanded;
        private int maxRequestCount;
        private bool multipleUnits;
        private BindableBaseLookup savedUnit;

        private BindableBaseLookup selectedAppointment;
        private BaseLookup selectedCategory;
        private BindableBaseLookup selectedUnit;
        private string subject;
        private Guid? _selectedAppointmentId;

        /// <summary>
        /// Only empty collections and commands are created here; units and appointments arrive
        /// later from InitAsync. IsLoading starts true so the page shows loading until InitAsync's
        /// finally block clears it. Subject starts empty, which keeps IsButtonDisabled true until
        /// text is entered.
        /// </summary>
        public MaintenanceNewRequestViewModel(ILookupService lookupService, ITicketService ticketService)
        {
            LookupService = lookupService;
            TicketService = ticketService;

            //Initialize all the items
            PreferredAppointments = new ObservableCollectionFast<BindableBaseLookup>();
            ImageSources = new ObservableCollectionFast<BindablePhotoSource>();
            Categories = new ObservableCollectionFast<MaintenanceCategoryLookup>();

            //Initialize the commands
            OpenCategoriesPickerCommand = new AsyncCommand(OpenCategoriesPickerAsync);
            OpenUnitsPickerCommand = new AsyncCommand(OpenUnitsPickerAsync);
            AddPhotoCommand = new AsyncCommand(OpenPhotoPickerAsync);
            TimeOfDayCommand = new AsyncCommand<string>(value => TimeOfDaySelected(value));
            // SendMaintenanceRequestAsync also returns early on its own when IsSendingRequest is
            // already set.
            SendMaintenanceRequestCommand = new AsyncCommand(ViewUtil.GuardAsyncCommandMethod(SendMaintenanceRequestAsync));
            TogglePermissionToEnterCommand = new AsyncCommand<bool>(value => TogglePermissionToEnter(value));
            SelectUnitCommand = new AsyncCommand<BindableBaseLookup>(item => SelectUnit(item));
            SelectCategoryCommand = new AsyncCommand<MaintenanceCategoryLookup>(item => SelectCategory(item));
            SelectAppointmentCommand = new AsyncCommand<BindableBaseLookup>(item => SelectAppointment(item));

            // The view model listens to its own notifications so the computed IsButtonDisabled can
            // notify the view whenever one of its four inputs changes.
            PropertyChanged += MaintenanceNewRequestViewModel_PropertyChanged;
            //Set the defaults
            IsLoading = true;
            IsCategoriesExpanded = true;
            Subject = string.Empty;
        }

        #region Simple properties

        public int ApartmentDropdownHeight
        {
            get => appartmentDropdownHeight;
            set => SetProperty(ref appartmentDropdownHeight, value);
        }

        public ObservableCollectionFast<MaintenanceCategoryLookup> Categories { get; }

        public string Detail
        {
            get => detail;
            set => SetProperty(ref detail, value);
        }

        public int ExistingRequestCount
        {
            get => existingRequestCount;
            set => SetProperty(ref existingRequestCount, value);
        }

        /// <summary>
        /// Computed with no backing field, so the HasPermissionToEnter setter raises its
        /// notification.
        /// </summary>
        public bool HasNotPermissionToEnter => !HasPermissionToEnter;

        public bool HasPermissionToEnter
        {
            get => hasPermissionToEnter;
            set
            {
                SetProperty(ref hasPermissionToEnter, value);
                RaisePropertyChanged(nameof(HasNotPermissionToEnter));
            }
        }

        public ObservableCollectionFast<BindablePhotoSource> ImageSources { get; }

        public bool IsAppointmentsExpanded
        {
            get => isAppointmentsExpanded;
            set => SetProperty(ref isAppointmentsExpanded, value);
        }

        /// <summary>
        /// Send stays disabled until Detail and Subject are non-empty and both a unit and a
        /// category are selected. Its change notification is raised by
        /// MaintenanceNewRequestViewModel_PropertyChanged, not by the setters.
        /// </summary>
        public bool IsButtonDisabled => string.IsNullOrEmpty(Detail)
            || string.IsNullOrEmpty(Subject)
            || SelectedUnit == null
            || SelectedCategory == null;

        public bool IsCategoriesExpanded
        {
            get => isCategoriesExpanded;
            set => SetProperty(ref isCategoriesExpanded, value);
        }

        /// <summary>
        /// With both counts at their default of 0 this is already true, so MaxRequestCount must be
        /// set to see a request number.
        /// </summary>
        public bool IsLimitExceeded => ExistingRequestCount >= MaxRequestCount;

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public bool IsSendingRequest
        {
            get => isSendingRequest;
            set => SetProperty(ref isSendingRequest, value);
        }

        public bool IsUnitsExpanded
        {
            get => isUnitsExpanded;
            set => SetProperty(ref isUnitsExpanded, value);
        }

        /// <summary>
        /// Shows the number the new request would get. With ExistingRequestCount 2 and
        /// MaxRequestCount 5 it reads "Request 3/5". At 5 of 5 the limit message is returned
        /// instead.
        /// </summary>
        public string LimitLabel
        {
            get
            {
                if (!IsLimitExceeded)
                {
                    return $"Request {ExistingRequestCount + 1}/{MaxRequestCount}";
                }

                return "Request limit reached. Please try again later.";
            }
        }

        public int MaxRequestCount
        {
            get => maxRequestCount;
            set => SetProperty(ref maxRequestCount, value);
        }

        public bool MultipleUnits
        {
            get => multipleUnits;
            set => SetProperty(ref multipleUnits, value);
        }

        public ICommand OpenCategoriesPickerCommand { get; }

        public ICommand OpenUnitsPickerCommand { get; }

        public ICommand AddPhotoCommand { get; }

        [LocalizedString]
        public override string PageTitle => LocalizedString("NewRequest");

        /// <summary>
        /// Settable because InitAsync replaces the collection on each load. The view learns of the
        /// new instance from the notification raised in InitAsync's finally block.
        /// </summary>
        public ObservableCollectionFast<BindableBaseLookup> PreferredAppointments { get; set; }

        /// <summary>
        /// The unit actually sent with the request. SelectedUnit only feeds IsButtonDisabled. The
        /// unit picker and the chatbot path change only this property.
        /// </summary>
        public BindableBaseLookup SavedUnit
        {
            get => savedUnit;
            set => SetProperty(ref savedUnit, value);
        }

        public IAsyncCommand<BindableBaseLookup> SelectAppointmentCommand { get; }
        public IAsyncCommand<MaintenanceCategoryLookup> SelectCategoryCommand { get; }

        /// <summary>
        /// Any assignment collapses the appointment list, even one that repeats the current value.
        /// </summary>
        public BindableBaseLookup SelectedAppointment
        {
            get => selectedAppointment;
            set
            {
                SetProperty(ref selectedAppointment, value);
                IsAppointmentsExpanded = false;
            }
        }

        public Guid? SelectedAppointmentId
        {
            get => _selectedAppointmentId;
            set => SetProperty(ref _selectedAppointmentId, value);
        }

        /// <summary>
        /// Any assignment collapses the category list. Setting null also re-disables the send
        /// button through the PropertyChanged handler.
        /// </summary>
        public BaseLookup SelectedCategory
        {
            get => selectedCategory;
            set
            {
                SetProperty(ref selectedCategory, value);
                IsCategoriesExpanded = false;
            }
        }

        /// <summary>
        /// Any assignment collapses the unit list, even one that repeats the current value.
        /// </summary>
        public BindableBaseLookup SelectedUnit
        {
            get => selectedUnit;
            set
            {
                SetProperty(ref selectedUnit, value);
                IsUnitsExpanded = false;
            }
        }

        public IAsyncCommand<BindableBaseLookup> SelectUnitCommand { get; }

        public ICommand SendMaintenanceRequestCommand { get; }

        public string Subject
        {
            get => subject;
            set => SetProperty(ref subject, value);
        }

        /// <summary>
        /// Upper bound on subject characters, enforced both in Subject_OnTextChanged and when
        /// chatbot data fills Subject.
        /// </summary>
        public int SubjectLengthLimit => 50;

        public ICommand TimeOfDayCommand { get; }

        public IAsyncCommand<bool> TogglePermissionToEnterCommand { get; }

        /// <summary>
        /// Stays null until InitAsync creates it. OpenUnitsPickerAsync and both SetSelectedUnit
        /// overloads read it.
        /// </summary>
        public ObservableCollectionFast<BindableBaseLookup> Units { get; set; }

        #endregion Simple properties

        private ILookupService LookupService { get; }
        /// <summary>
        /// Resolved from the container on every access rather than stored.
        /// </summary>
        private INavigationPage navigation => DIContainer.Instance.Resolve<INavigationPage>();
        private ItemChoosingViewModel PickerItemsListViewModel { get; set; }
        private ITicketService TicketService { get; }

        #region INIT properties

        /// <summary>
        /// Fetches appointments, then units, one after the other. Any exception is swallowed, so a
        /// failed fetch leaves the lists partly or fully empty. The finally block always publishes
        /// both collections, invokes ExternalInitialization and clears IsLoading.
        /// </summary>
        private async Task InitAsync()
        {
            IsLoading = true;

            try
            {
                // Fresh collections on every load keep entries from being duplicated when the page
                // appears again.
                Units = new ObservableCollectionFast<BindableBaseLookup>();
                PreferredAppointments = new ObservableCollectionFast<BindableBaseLookup>();

                var preferredAppointments = await TicketService.FindPreferredAppointmentsAsync();
                var units = await TicketService.FindUnitsAsync();

                if (units != null && units.Any())
                {
                    var bindableUnits = units.Select(unit => new BindableBaseLookup(unit)).ToList();
                    Units.AddRange(bindableUnits);
                    SelectedUnit = Units.First();
                    SelectedUnit.IsSelected = true;

                    if (bindableUnits.Count > 1)
                    {
                        MultipleUnits = true;
                        // Example: 3 units give 48 * (3 - 1) = 96. A single unit leaves the height
                        // and MultipleUnits unchanged.
                        ApartmentDropdownHeight = 48 * (bindableUnits.Count - 1);
                        SavedUnit = SelectedUnit;
                    }

                    // SavedUnit ends up as the first unit whether there is one unit or several.
                    SavedUnit = Units.First();
                }

                if (preferredAppointments != null && preferredAppointments.Any())
                {
                    // Appointments are sorted by Abrv. Each gets an upper-cased localized display
                    // name keyed by its Abrv.
                    var appointments = preferredAppointments.OrderBy(appt => appt.Abrv).Select(appointment =>
                        new BindableBaseLookup(appointment)
                        {
                            UppercaseName = LocalizedString($"{nameof(BindableBaseLookup)}.{ConstructLookupKey(appointment.Abrv)}").ToUpper()
                        }).ToList();

                    // An "Any" entry with a null Id goes first and becomes the default, so the
                    // request carries a null appointment id unless another slot is picked.
                    // SetSelectedAppointment falls back to this entry by looking for the one
                    // without an Id.
                    appointments.Insert(
                        0,
                        new BindableBaseLookup(
                            new BaseLookup
                            {
                                Id = null,
                                Abrv = "Any",
                                Name = LocalizedString($"{nameof(BindableBaseLookup)}.Any"),
                                ImageName = null
                            }));

                    PreferredAppointments.AddRange(appointments);
                    SelectedAppointment = PreferredAppointments.First();
                    SelectedAppointment.IsSelected = true;
                    SelectedAppointmentId = SelectedAppointment.Id;
                }
            }
            catch
            {
            }
            finally
            {
                RaisePropertyChanged(nameof(Units));
                RaisePropertyChanged(nameof(PreferredAppointments));
                ExternalInitialization?.Invoke(this);
                IsLoading = false;
            }
        }

        #endregion INIT properties

        #region Methods

        /// <summary>
        /// Re-raises IsButtonDisabled whenever Subject, Detail, SelectedUnit or SelectedCategory
        /// changes. Any other property is ignored.
        /// </summary>
        private void MaintenanceNewRequestViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Subject):
                case nameof(Detail):
                case nameof(SelectedUnit):
                case nameof(SelectedCategory):
                    RaisePropertyChanged(nameof(IsButtonDisabled));
                    break;
            }
        }

        /// <summary>
        /// Turns Categories into picker items and marks the currently selected one. Reading
        /// Id.Value requires every category to carry an Id. The popup height is fixed at 650. The
        /// chosen id comes back through SetSelectedCategory.
        /// </summary>
        private async Task OpenCategoriesPickerAsync()
        {
            var resultsList = new List<ItemChoosingViewModel.PageItem>();
            resultsList.AddRange(Categories.Select(item => new ItemChoosingViewModel.PageItem
            {
                Name = item.Name,
                ImageName = item.ImageName,
                ItemId = item.Id.Value,
                IsSelected = item.Id.Value == selectedCategory?.Id
            }).ToList());

            var height = 650;
            PickerItemsListViewModel = new ItemChoosingViewModel(resultsList, SetSelectedCategory, height);

            await navigation.PushRgPluginsModalAsync(new ItemChoosingPopupPage(PickerItemsListViewModel), true);
        }

        /// <summary>
        /// Units are listed by name and the one matching SavedUnit is marked, so SavedUnit must be
        /// set; InitAsync sets it whenever units exist. Height grows with the list: 4 units give 48
        /// + 28 * 4 = 160. The chosen id returns through SetSelectedUnit(Guid).
        /// </summary>
        private async Task OpenUnitsPickerAsync()
        {
            var resultsList = new List<ItemChoosingViewModel.PageItem>();
            resultsList.AddRange(Units.OrderBy(x => x.Name).Select(item => new ItemChoosingViewModel.PageItem
            {
                Name = item.Name,
                ImageName = item.ImageName,
                ItemId = item.Id.Value,
                IsSelected = item.Id.Value == SavedUnit.Id
            }).ToList());

            var height = 48 + (28 * resultsList.Count);
            PickerItemsListViewModel = new ItemChoosingViewModel(resultsList, SetSelectedUnit, height);

            await navigation.PushRgPluginsModalAsync(new ItemChoosingPopupPage(PickerItemsListViewModel), true);
        }

        /// <summary>
        /// The popup receives the permission service and a callback, and the callback passes a
        /// chosen file to AddPhotoAsync.
        /// </summary>
        private async Task OpenPhotoPickerAsync()
        {
            var viewModel = new CTImageSourceChoosingPopupViewModel(DIContainer.Instance.Resolve<IPermissionService>(), new OpenDelegate<FileResult>(async photo => await AddPhotoAsync(photo)));

            await navigation.PushRgPluginsModalAsync(new CTImageSourceChoosingPopup(viewModel), true);
        }

        /// <summary>
        /// Copies the whole file into memory so the bytes outlive both disposed streams. The file
        /// name and content type are kept for the upload.
        /// </summary>
        private async Task AddPhotoAsync(FileResult photo)
        {
            using var stream = await photo.OpenReadAsync();
            using var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream);

            ImageSources.Add(new BindablePhotoSource { FileParameter = new FileParameter(memoryStream.ToArray(), photo.FileName, photo.ContentType) });
        }

        /// <summary>
        /// Clears every appointment's IsSelected before marking the chosen one, so only one stays
        /// marked. Its Id becomes the value sent.
        /// </summary>
        private async Task SelectAppointment(BindableBaseLookup item)
        {
            await Task.Run(() =>
            {
                PreferredAppointments.ForEach(a => a.IsSelected = false);
                item.IsSelected = true;
                SelectedAppointment = item;
                SelectedAppointmentId = item.Id;
            });
        }

        /// <summary>
        /// Category command handler; the setter collapses the list and triggers the button-state
        /// update.
        /// </summary>
        private async Task SelectCategory(BaseLookup item) => await Task.Run(() => SelectedCategory = item);

        /// <summary>
        /// Sets SelectedUnit for the button state and SavedUnit, which is what gets sent.
        /// </summary>
        private async Task SelectUnit(BindableBaseLookup item)
        {
            await Task.Run(() =>
            {
                SelectedUnit = item;
                SavedUnit = SelectedUnit;
            });
        }

        /// <summary>
        /// Returns early while a send is running or while required fields are missing. The unit id
        /// is taken from SavedUnit, not SelectedUnit. Photos become file parameters, an empty list
        /// when none were added.
        /// </summary>
        private async Task SendMaintenanceRequestAsync()
        {
            if (IsSendingRequest || IsButtonDisabled)
            {
                return;
            }

            IsSendingRequest = true;

            var maintenanceRequest = new MainteananceRequest
            {
                Complaint = Detail,
                Subject = Subject,
                UnitId = SavedUnit.Id,
                TenantAppPreferredAppointmentId = SelectedAppointmentId,
                TenantAppTicketCategoryId = SelectedCategory.Id,
                HasPermissionToEnter = HasPermissionToEnter,
                CategoryName = SelectedCategory.Name
            };

            List<FileParameter> fileParameters = ImageSources?.Select(p => p.FileParameter).ToList();
            MaintenanceRequestResult result = await TicketService.PostTicketAsync(maintenanceRequest, fileParameters);

            // The outcome is handled on the main thread, which is where IsSendingRequest is reset.
            // On success the page stack pops to root and the maintenance list view model, resolved
            // from the container, reloads. On failure the service's error text is preferred over
            // the localized fallback.
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsSendingRequest = false;

                if (result.Status == MaintenanceRequestStatus.Success)
                {
                    await ToastProvider.ShowSuccessToastAsync(LocalizedString("SuccessfulNewRequest"));
                    await NavPage.PopToRootAsync();
                    await DIContainer.Instance.Resolve<MaintenancePageViewModel>().ReloadUI();
                }
                else
                {
                    await ToastProvider.ShowErrorToastAsync(result.Error ?? LocalizedString("UnsuccessfulNewRequest"));
                }
            });
        }

        /// <summary>
        /// Handler for the permission toggle; the setter also refreshes HasNotPermissionToEnter.
        /// </summary>
        private async Task TogglePermissionToEnter(bool value) => await Task.Run(() => HasPermissionToEnter = value);

        /// <summary>
        /// Clears and reloads Categories. Each lookup is post-processed, given a localized name
        /// keyed by its Abrv, and ordered by SortOrder. When the lookup is null or empty it returns
        /// without calling onAfterCategoriesInit, so no selection is made. The additions and the
        /// callback run together on the main thread.
        /// </summary>
        private async Task InitializeCategoriesAsync(Action<List<MaintenanceCategoryLookup>> onAfterCategoriesInit)
        {
            if (Categories?.Any() == true)
            {
                Categories.Clear();
            }

            IEnumerable<MaintenanceCategoryLookup> lookup = await LookupService.GetLookupAsync<MaintenanceCategoryLookup>();

            var categories = lookup?
                                .Select(category =>
                                {
                                    category.ProcessDetails();
                                    category.Name = LocalizedString($"{nameof(MaintenanceCategoryLookup)}.{ConstructLookupKey(category.Abrv)}");
                                    return category;
                                })
                                .OrderBy(category => category.SortOrder)
                                .ToList();

            if (categories?.Any() != true)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                Categories.AddRange(categories);
                onAfterCategoriesInit(categories);
            });
        }

        /// <summary>
        /// Initializes the selected category.
        /// </summary>
        /// <param name="categoryId">The category identifier.</param>
        public async Task InitializeCategoryAsync(Guid categoryId)
        {
            // Selects the category whose Id equals categoryId. With no match, SelectedCategory
            // becomes null.
            await InitializeCategoriesAsync((categories) =>
            {
                SelectedCategory = categories.FirstOrDefault(cat => cat.Id.Value == categoryId);
            });
        }

        /// <summary>
        /// Matches the category by Abrv, ignoring case. When nothing matches it falls back to the
        /// category abbreviated "other", and to null when that is absent too.
        /// </summary>
        private async Task InitializeCategoryAsync(string categoryAbrv)
        {
            await InitializeCategoriesAsync((categories) =>
            {
                var selectedCategory = categories.FirstOrDefault(cat => cat.Abrv.Equals(categoryAbrv, StringComparison.InvariantCultureIgnoreCase));
                if (selectedCategory == null)
                {
                    selectedCategory = categories.FirstOrDefault(cat => cat.Abrv.Equals("other", StringComparison.InvariantCultureIgnoreCase));
                }

                SelectedCategory = selectedCategory;
            });
        }

        /// <summary>
        /// InitAsync runs on the thread pool without being awaited, so base.OnAppearing proceeds
        /// before loading finishes.
        /// </summary>
        public override void OnAppearing()
        {
            Task.Run(async () => await InitAsync());
            base.OnAppearing();
        }

        /// <summary>
        /// Ignores chatbot data that is not a residential maintenance response. It waits for the
        /// category load, then applies appointment, unit, subject, detail and entry permission on
        /// the main thread. A missing IsAllowedToEnter counts as false.
        /// </summary>
        public override async Task InitializeViewModelFromChatbotResponseAsync(ChatbotViewModelInfo chatbotInfo)
        {
            if (!(chatbotInfo?.Data is ChatbotResponseResidentialMaintenance maintenanceInfo))
            {
                return;
            }

            await InitializeCategoryAsync(maintenanceInfo.MaintenanceProblemTypes);
            
            Device.BeginInvokeOnMainThread(() =>
            {
                SetSelectedAppointment(maintenanceInfo.PreferredAppointmentAbrv);
                SetSelectedUnit(maintenanceInfo.Unit);
                string subject = maintenanceInfo.Subject ?? string.Empty;
                // Example: a 60-character subject keeps its first 50 characters. A null subject
                // becomes empty.
                Subject = subject.Length > SubjectLengthLimit ? subject.Substring(0, SubjectLengthLimit) : subject;
                Detail = maintenanceInfo.Details ?? string.Empty;
                HasPermissionToEnter = maintenanceInfo.IsAllowedToEnter.GetValueOrDefault();
            });
        }

        /// <summary>
        /// Callback from the category picker; an unknown id sets the selection to null.
        /// </summary>
        public Task SetSelectedCategory(Guid itemId)
        {
            SelectedCategory = Categories.FirstOrDefault(cat => cat.Id.Value == itemId);
            RaisePropertyChanged(nameof(SelectedCategory));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The first search assigns IsSelected on each item it tests until it finds a
        /// case-insensitive Abrv match. The ForEach afterwards resets every flag by comparing Ids.
        /// With no match the entry without an Id, the "Any" slot, is used.
        /// </summary>
        public void SetSelectedAppointment(string appointment)
        {
            var selectedItem = PreferredAppointments.FirstOrDefault(item => item.IsSelected = item.Abrv.Equals(appointment, StringComparison.InvariantCultureIgnoreCase));

            if (selectedItem == null)
            {
                selectedItem = PreferredAppointments.FirstOrDefault(item => !item.Id.HasValue);
            }

            PreferredAppointments.ForEach(item => item.IsSelected = item.Id == selectedItem?.Id);
            SelectedAppointment = selectedItem;
            SelectedAppointmentId = selectedItem?.Id;
        }

        /// <summary>
        /// Matches by unit name, ignoring case, and falls back to the first unit. Only SavedUnit
        /// changes; SelectedUnit keeps its value.
        /// </summary>
        public void SetSelectedUnit(string unitName)
        {
            SavedUnit = Units.FirstOrDefault(unit => unit.Name.Equals(unitName, StringComparison.InvariantCultureIgnoreCase))
                ?? Units.FirstOrDefault();

            RaisePropertyChanged(nameof(SavedUnit));
        }

        /// <summary>
        /// Callback from the unit picker; an unknown id leaves SavedUnit null.
        /// </summary>
        public Task SetSelectedUnit(Guid itemId)
        {
            SavedUnit = Units.FirstOrDefault(u => u.Id.Value == itemId);
            RaisePropertyChanged(nameof(SavedUnit));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Line breaks become spaces before the length check. A toast is shown only when the text
        /// grew by at least two characters at once. Example: typing a 51st character gives 51
        /// against 50 + 2 = 52, so the text is truncated silently. Pasting 10 characters into 45
        /// gives 55 against 47, so the toast appears.
        /// </summary>
        public void Subject_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var incomingTextLength = (e.OldTextValue?.Length ?? 0) + 2;
            string enteredString = NewLineRegex.Replace(e.NewTextValue, " ");
            var enteredTextLength = enteredString?.Length ?? 0;

            if (enteredTextLength > SubjectLengthLimit)
            {
                if (enteredTextLength >= incomingTextLength)
                {
                    _ = this.ToastProvider.ShowErrorToastAsync(LocalizedString("SubjectLongerThan50Characters"));
                }

                enteredString = enteredString.Substring(0, SubjectLengthLimit);
            }

            Subject = enteredString;
            return;
        }

        /// <summary>
        /// Acts only when a radio button becomes checked. Its Value is cast to a nullable Guid and
        /// becomes the appointment id sent.
        /// </summary>
        public void TimeOfDay_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (!e.Value)
            {
                return;
            }

            if (!(sender is RadioButton radio))
            {
                return;
            }

            SelectedAppointmentId = (Guid?)radio.Value;
        }

        /// <summary>
        /// The value must equal an appointment's Abrv exactly, with case counting, because First
        /// requires one entry to end up selected.
        /// </summary>
        public async Task TimeOfDaySelected(string value)
        {
            await Task.Run(() =>
            {
                foreach (var appt in PreferredAppointments)
                {
                    appt.IsSelected = appt.Abrv == value;
                }

                SelectedAppointment = PreferredAppointments.First(appt => appt.IsSelected);
                SelectedAppointment.IsSelected = true;
                SelectedAppointmentId = SelectedAppointment.Id;
            });
        }

        #endregion Methods
    }
}
