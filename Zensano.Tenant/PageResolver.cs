/*
 * Maps a view model instance to the Xamarin.Forms view or page that displays it, building that
 * page around the view model passed in. Callers such as the profile screen either get a view model
 * from the container or construct one, pass it to ResolvePage, and push the page it returns.
 * Dispatch is a chain of type patterns tested in order against the runtime type, so the first
 * matching branch wins. A view model with no branch ends in an InvalidOperationException. No state
 * is kept between calls.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// Holds no fields, so each call decides its result from the argument alone.
    /// </summary>
    public class PageResolver : IPageResolver
    {
        /// <summary>
        /// Returns a View rather than a full Page. Only MaintenancePageViewModel is mapped here,
        /// and any other view model, or null, throws.
        /// </summary>
        public View Resolve<T>(T vm) where T : BaseViewModel
        {
            // The is pattern checks the runtime type, so a MaintenancePageViewModel still matches
            // when T is BaseViewModel. A null vm matches nothing and falls through to the throw.
            if (vm is MaintenancePageViewModel mvm)
            {
                return new MaintenanceView(mvm);
            }

            // Reached for every unmapped type, so a new view model shown through Resolve needs a
            // branch above or callers get this exception when they navigate.
            throw new System.InvalidOperationException("Forgot to register a type?");
        }

        /// <summary>
        /// Tests the argument against each mapped view model type in sequence. Because checks run
        /// top to bottom, a derived type is caught by the first branch for a type it inherits from,
        /// so a subtype needs its branch placed above its base class's branch to get its own page.
        /// A null argument matches no branch and throws.
        /// </summary>
        public Page ResolvePage<T>(T vm) where T : BaseViewModel
        {
            if (vm is AccountViewModel accountViewModel)
            {
                return new AccountPage(accountViewModel);
            }

            if (vm is AddGuestViewModel addGuestViewModel)
            {
                return new AddGuestPage(addGuestViewModel);
            }

            // Adding and editing a vehicle share VehicleFormPage, which accepts either view model;
            // the edit case is mapped further down.
            if (vm is AddVehicleViewModel addVehicleViewModel)
            {
                return new VehicleFormPage(addVehicleViewModel);
            }

            if (vm is AttendViewModel attendViewModel)
            {
                return new AttendPage(attendViewModel);
            }

            // This branch matches by base type, so any view model deriving from BasePinViewModel
            // is sent to PinPage here. That includes one with its own branch further down, such as
            // ResetPinViewModel if it inherits from this base.
            if (vm is BasePinViewModel basePinViewModel)
            {
                return new PinPage(basePinViewModel);
            }

            if (vm is ButterflyDoorReleasesViewModel butterflyDoorReleasesViewModel)
            {
                return new ButterflyDoorReleasesPage(butterflyDoorReleasesViewModel);
            }

            if (vm is ButterflyKeychainCreateViewModel butterflyKeychainCreateViewModel)
            {
                return new ButterflyKeychainCreatePage(butterflyKeychainCreateViewModel);
            }

            if (vm is ButterflyKeychainDetailsViewModel butterflyKeychainDetailsViewModel)
            {
                return new ButterflyKeychainDetailsPage(butterflyKeychainDetailsViewModel);
            }

            if (vm is ButterflyMXViewModel butterflyMXViewModel)
            {
                return new ButterflyMXPage(butterflyMXViewModel);
            }

            if (vm is ButterflyOpenDoorViewModel butterflyOpenDoorViewModel)
            {
                return new ButterflyOpenDoorPage(butterflyOpenDoorViewModel);
            }

            if (vm is ButterflyVirtualKeyViewModel butterflyVirtualKeyViewModel)
            {
                return new ButterflyVirtualKeyPage(butterflyVirtualKeyViewModel);
            }

            if (vm is ButterflyVirtualKeysViewModel butterflyVirtualKeysViewModel)
            {
                return new ButterflyVirtualKeysPage(butterflyVirtualKeysViewModel);
            }

            if (vm is ButterflyVisitorPreviewViewModel butterflyVisitorPreviewViewModel)
            {
                return new ButterflyVisitorPreviewPage(butterflyVisitorPreviewViewModel);
            }

            if (vm is ChooseLanguageViewModel chooseLanguageViewModel)
            {
                return new ChooseLanguagePage(chooseLanguageViewModel);
            }

            if (vm is EditPermissionsViewModel editPermissionsViewModel)
            {
                return new EditPermissionsPage(editPermissionsViewModel);
            }

            if (vm is EditVehicleViewModel editVehicleViewModel)
            {
                return new VehicleFormPage(editVehicleViewModel);
            }

            if (vm is EnterUserInformationViewModel enterUserInformationViewModel)
            {
                return new EnterUserInformationPage(enterUserInformationViewModel);
            }

            if (vm is EventDetailViewModel eventDetailViewModel)
            {
                return new EventDetailPage(eventDetailViewModel);
            }

            if (vm is EventsViewModel eventsViewModel)
            {
                return new EventsPage(eventsViewModel);
            }

            if (vm is InstantParkHistoryViewModel instantParkHistoryViewModel)
            {
                return new InstantParkHistoryPage(instantParkHistoryViewModel);
            }

            if (vm is InstantParkReceiptViewModel instantParkReceiptViewModel)
            {
                return new InstantParkReceiptPage(instantParkReceiptViewModel);
            }

            if (vm is InstantParkTermsOfUseViewModel instantParkTermsOfUseViewModel)
            {
                return new InstantParkTermsOfUsePage(instantParkTermsOfUseViewModel);
            }

            if (vm is InstantParkViewModel instantParkViewModel)
            {
                return new InstantParkPage(instantParkViewModel);
            }

            if (vm is InvalidVerificationViewModel invalidVerificationViewModel)
            {
                return new InvalidVerificationPage(invalidVerificationViewModel);
            }

            if (vm is LanguageSettingsViewModel languageSettingsViewModel)
            {
                return new LanguageSettingsPage(languageSettingsViewModel);
            }

            if (vm is LeaseInformationViewModel leaseInformationViewModel)
            {
                return new LeaseInformationPage(leaseInformationViewModel);
            }

            // LeaseView breaks the Page naming used elsewhere, but it has to convert to Page to be
            // returned from this method.
            if (vm is LeaseViewModel leaseViewModel)
            {
                return new LeaseView(leaseViewModel);
            }

            if (vm is LogOutViewModel logOutViewModel)
            {
                return new LogOutPage(logOutViewModel);
            }

            if (vm is MaintenanceCategoryListViewModel maintenanceCategoryListViewModel)
            {
                return new MaintenanceCategoryListPage(maintenanceCategoryListViewModel);
            }

            if (vm is MaintenanceNewRequestViewModel maintenanceNewRequestViewModel)
            {
                return new MaintenanceNewRequestPage(maintenanceNewRequestViewModel);
            }

            if (vm is MyPropertiesViewModel myPropertiesViewModel)
            {
                return new MyPropetiesPage(myPropertiesViewModel);
            }

            if (vm is MyVehiclesViewModel myVehiclesViewModel)
            {
                return new MyVehiclesPage(myVehiclesViewModel);
            }

            if (vm is NotificationAttachmentsViewModel notificationAttachmentsViewModel)
            {
                return new NotificationAttachmentsPage(notificationAttachmentsViewModel);
            }

            if (vm is NotificationsViewModel notificationsViewModel)
            {
                return new NotificationsPage(notificationsViewModel);
            }

            if (vm is ParkingPaymentDetailsViewModel parkingPaymentDetailsViewModel)
            {
                return new ParkingPaymentsDetailsPage(parkingPaymentDetailsViewModel);
            }

            if (vm is PermissionsViewModel permissionsViewModel)
            {
                return new PermissionsPage(permissionsViewModel);
            }

            if (vm is RegistrationWelcomeViewModel registrationWelcomeViewModel)
            {
                return new RegistrationWelcomePage(registrationWelcomeViewModel);
            }

            if (vm is RentPaymentViewModel rentPaymentViewModel)
            {
                return new RentPaymentPage(rentPaymentViewModel);
            }

            if (vm is RequestDetailsViewModel requestDetailsViewModel)
            {
                return new RequestDetailsPage(requestDetailsViewModel);
            }

            if (vm is ResetPinViewModel resetPinViewModel)
            {
                return new ResetPinPage(resetPinViewModel);
            }

            if (vm is SelectDefaultPropertyViewModel selectDefaultPropertyViewModel)
            {
                return new SelectDefaultPropertyPage(selectDefaultPropertyViewModel);
            }

            if (vm is SuccessfulEventAttendanceViewModel successfulEventAttendanceViewModel)
            {
                return new SuccessfulEventAttendancePage(successfulEventAttendanceViewModel);
            }

            if (vm is SuccessfulParkingPaymentViewModel successfulParkingPaymentViewModel)
            {
                return new SuccessfulParkingPaymentPage(successfulParkingPaymentViewModel);
            }

            if (vm is SuccessfulVerificationViewModel successfulVerificationViewModel)
            {
                return new SuccessfulVerificationPage(successfulVerificationViewModel);
            }

            if (vm is TaskReferenceViewModel taskReferenceViewModel)
            {
                return new TaskReferencePage(taskReferenceViewModel);
            }

            if (vm is UserProfileViewModel userProfileViewModel)
            {
                return new UserProfilePage(userProfileViewModel);
            }

            if (vm is TestPageViewModel testPageViewModel)
            {
                return new TestPage(testPageViewModel);
            }

            if (vm is MyServicesViewModel myServicesViewModel)
            {
                return new MyServicesPage(myServicesViewModel);
            }

            // Same outcome as in Resolve: any view model type not listed above, or null, ends here
            // instead of producing a null page.
            throw new System.InvalidOperationException("Forgot to register a type?");
        }

    }
}
