/*
 * View model for a page that collects a guest's first name, last name, optional email and resident
 * flag, then passes a new guest record to a delegate supplied by the caller and pops the page.
 * Each of the three text setters also raises a change for EnableAddGuest, so the bound add button
 * re-checks validation as the user types.
 */
namespace Zensano.Tenant
{
    using Zensano.Tenant.Domain;
    using Xamarin.CommunityToolkit.ObjectModel;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Zensano.Data;

    public class AddGuestViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private OpenDelegate<Zensano.Data.EventGuest> _addGuest;

        /// <summary>
        /// Both lookupPropertyService and addGuest may be null. PropertyName becomes "..." when the
        /// service, its current property or that property's name is null.
        /// </summary>
        public AddGuestViewModel(ILookupPropertyService lookupPropertyService, OpenDelegate<Zensano.Data.EventGuest> addGuest, EventData eventData)
        {
            IsResident = false;
            _addGuest = addGuest;
            EventData = eventData;
            PropertyName = lookupPropertyService?.GetCurrentProperty()?.Name ?? "...";

            IsResidentCommand = new AsyncCommand<bool>(HandleIsResidentCommand);
            AddGuestCommand = new AsyncCommand(HandleAddGuestCommand);
        }

        public EventData EventData { get; }

        #region IDefaultControlTemplateUser
        public override string PageTitle => LocalizedString(nameof(Global.AddGuest));

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick { get { return null; } }

        public override Color LeftIconColor { get { return Color.Default; } }
        #endregion

        #region UI Properties

        /// <summary>
        /// There is no backing field, so the result is recomputed on each read. It refreshes in the
        /// UI only because the name and email setters notify for it.
        /// </summary>
        public bool EnableAddGuest => DataCompleted();

        private bool _isResident;
        public bool IsResident { get { return _isResident; } set { SetProperty(ref _isResident, value); } }

        public ICommand IsResidentCommand { get; }

        private string _firstName;
        public string FirstName { get { return _firstName; } set { SetProperty(ref _firstName, value); RaisePropertyChanged(nameof(EnableAddGuest)); } }

        private string _lastName;
        public string LastName  { get { return _lastName; } set { SetProperty(ref _lastName, value); RaisePropertyChanged(nameof(EnableAddGuest)); } }
        
        private string _email;
        public string Email { get { return _email; } set { SetProperty(ref _email, value); RaisePropertyChanged(nameof(EnableAddGuest)); } }

        private string _propertyName;
        public string PropertyName { get { return _propertyName; } set { SetProperty(ref _propertyName, value); } }

        private bool _isMinor;

        public ICommand AddGuestCommand { get; }

        #endregion

        #region Command Handlers     
        /// <summary>
        /// The checkbox state arrives as the command parameter and is copied into IsResident.
        /// </summary>
        private Task HandleIsResidentCommand(bool chkBox)
        {
            IsResident = chkBox;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each call creates a new Guid, so repeated taps add distinct guests. If _addGuest is
        /// null, nothing is recorded but the page still pops.
        /// </summary>
        private async Task HandleAddGuestCommand()
        {
            _addGuest?.Invoke(new Zensano.Data.EventGuest()
            {
                Id = Guid.NewGuid(),
                FirstName = FirstName,
                LastName = LastName,
                Email = Email,
                IsResident = IsResident
            });
            await NavPage.PopPageAsync();
        }

        /// <summary>
        /// Email is optional: a blank value passes, and any other value must match
        /// StringExtensions.emailRegex. For example, "Ann", "Lee" and " " give true, while "Ann", "
        /// " and "" give false.
        /// </summary>
        private bool DataCompleted()
            => !string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName) &&
                (string.IsNullOrWhiteSpace(Email) || StringExtensions.emailRegex.IsMatch(Email));
        #endregion

    }

    public class EventData
    {
        public string PropertyName { get; set; }
        public string AttendeesOccupancy { get; set; }
        public string GuestsOccupancy { get; set; }
    }
}
