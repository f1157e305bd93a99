/*
 * Lists maintenance categories for a new request and opens the request page for the one the user
 * picks, unless a submission limit is reached. Each time the page appears, InitAsync loads
 * category lookups on a background task. It localizes each name, then fills two collections on the
 * main thread, split by grid position and ordered by SortOrder. Selecting a category goes through
 * NavigateToNewRequestPage. It compares the count of recent submissions, read once in the
 * constructor, against the limit of 3, and either shows SubmissionsLimitPopup or opens the
 * new-request page.
 */
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class MaintenanceCategoryListViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        #region M E M B E R S
        private string _limitPerHours;
        /// <summary>
        /// Selection is blocked once the recent count is equal to or greater than this value.
        /// </summary>
        private readonly int _allowedSubmissionsInTwoHours = 3;
        private int _submitedInLastTwoHours;

        private INavigationPage navigation => DIContainer.Instance.Resolve<INavigationPage>();
        #endregion
        public MaintenanceCategoryListViewModel(ILookupService lookupService)
        {
            _lookupService = lookupService;
            CategoriesFirstGroup = new ObservableCollectionFast<MaintenanceCategoryLookup>();
            CategoriesSecondGroup = new ObservableCollectionFast<MaintenanceCategoryLookup>();
            SelectCategoryCommand = new AsyncCommand<MaintenanceCategoryLookup>(async (item) => await NavigateToNewRequestPage(item));
            // Closes the limit popup that NavigateToNewRequestPage pushed as a modal.
            CloseSubmisionsLimitPopup = new AsyncCommand(async () => await navigation.PopRgPluginsModalAsync(true));
            // Read only here, so a count that changes later is not seen by this instance.
            _submitedInLastTwoHours = BaseMaintenanceListViewModel.CreatedInLastTwoHour;

            // With 2 recent submissions this gives "2/3".
            LimitPerHours = _submitedInLastTwoHours + "/" + _allowedSubmissionsInTwoHours;

        }

        #region C O M M A N D S
        public ICommand CloseSubmisionsLimitPopup { get; private set; }
        #endregion

        #region P R O P E R T I E S

        public string LimitPerHours
        {
            get => _limitPerHours;
            set => SetProperty(ref _limitPerHours, value);
        }
        [LocalizedString]
        public override string PageTitle => LocalizedString("NewRequest");
        #endregion

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited, so the page appears before the categories load, and each appearance
            // reloads both groups.
            Task.Run(async () => await InitAsync());
        }

        private ILookupService _lookupService { get; }

        public ObservableCollectionFast<MaintenanceCategoryLookup> CategoriesFirstGroup { get; }

        public ObservableCollectionFast<MaintenanceCategoryLookup> CategoriesSecondGroup { get; }

        #region C O M M A N D S

        /// <summary>
        /// Command handing the click on a category
        /// </summary>
        public IAsyncCommand<MaintenanceCategoryLookup> SelectCategoryCommand { get; }



        #endregion

        private async Task InitAsync()
        {
            var categories = await _lookupService.GetLookupAsync<MaintenanceCategoryLookup>();
            // Both collections feed the UI, so they are replaced on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // A null or empty result leaves both groups as they were.
                if (categories?.Any() == true)
                {
                    foreach (var category in categories)
                    {
                        category.ProcessDetails();
                        // The lookup's own Name is replaced by a localized string whose key is
                        // built from its Abrv.
                        category.Name = LocalizedString("MaintenanceCategoryLookup." + ConstructLookupKey(category.Abrv));
                    }

                    // Grid position 0 fills the first group and position 1 fills the second, each
                    // sorted by SortOrder. Any other position appears in neither group.
                    CategoriesFirstGroup.ReplaceWith(categories.Where(cat => cat.DisplayGridPosition == 0).OrderBy(cat => cat.SortOrder).ToList());
                    CategoriesSecondGroup.ReplaceWith(categories.Where(cat => cat.DisplayGridPosition == 1).OrderBy(cat => cat.SortOrder).ToList());
                }
            });
        }

        private async Task NavigateToNewRequestPage(BaseLookup item)
        {
            // With a count of 3 and a limit of 3 the popup is shown instead of the request page.
            if (_submitedInLastTwoHours >= _allowedSubmissionsInTwoHours)
            {
                var submissionsLimitPopup = new SubmissionsLimitPopup(this);
                await navigation.PushRgPluginsModalAsync(submissionsLimitPopup, true);
            }
            else
            {
                var viewModel = DIContainer.Instance.Resolve<MaintenanceNewRequestViewModel>();
                // The selected category's Id must have a value here.
                await viewModel.InitializeCategoryAsync(item.Id.Value);
                var page = PageResolver.ResolvePage<MaintenanceNewRequestViewModel>(viewModel);

                await NavPage.PushPageAsync(page, true);
            }


        }
    }
}
