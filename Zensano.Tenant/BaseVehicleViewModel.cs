/*
 * Holds the form state shared by the add and edit vehicle pages: the plate and description inputs,
 * a save-enabled flag derived from the plate, and a save command. The command calls
 * SaveButtonHandle, which checks the flag again and then calls OnSaveAsync, the hook that
 * subclasses override to save and navigate.
 */
using Zensano.Tenant.Domain;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public abstract class BaseVehicleViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private string _userLicencePlateInput;
        private string _userDescriptionInput;

        protected IInstantParkService _instantParkService;

        public BaseVehicleViewModel(IInstantParkService instantParkService)
        {
            _instantParkService = instantParkService;
            SaveButtonCommand = new AsyncCommand(SaveButtonHandle);
        }

         public string UserLicencePlateInput
        {
            get => _userLicencePlateInput;
            set
            {
                SetProperty(ref _userLicencePlateInput, value);
                // The flag is computed rather than stored, so it must be announced on every input
                // change, or bound controls keep showing the old state.
                RaisePropertyChanged(nameof(IsSaveButtonEnabled));
            }
        }

        public string UserDescriptionInput
        {
            get => _userDescriptionInput;
            set
            {
                SetProperty(ref _userDescriptionInput, value);
                RaisePropertyChanged(nameof(IsSaveButtonEnabled));
            }
        }

        /// <summary>
        /// Only the plate is required: a null, empty or whitespace-only plate such as "  " disables
        /// saving, while the description may stay empty.
        /// </summary>
        public bool IsSaveButtonEnabled => !string.IsNullOrWhiteSpace(UserLicencePlateInput);

        public ICommand SaveButtonCommand { get; set; }

        protected async Task SaveButtonHandle()
        {
            // Repeats the check in case the command fires while the button looks disabled, for
            // example right after the plate was cleared.
            if (!IsSaveButtonEnabled) return;

            await OnSaveAsync();
        }

        protected virtual Task OnSaveAsync()
        {
            return Task.CompletedTask;
        }
    }
}
