/*
 * Builds the page in code: three StackLayouts overlap in one Grid cell, and each is visible only
 * while its bound view-model state flag is true.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class InvalidVerificationPage : BindableNavigablePage<InvalidVerificationViewModel>
    {
        void InitializeComponent()
        {
            var initialState = new StackLayout();
            initialState.SetBinding(IsVisibleProperty, nameof(InvalidVerificationViewModel.IsInitialState));

            var goToEnterAdditionalInfoButton = new Button();
            goToEnterAdditionalInfoButton.SetBinding(Button.CommandProperty, nameof(InvalidVerificationViewModel.GoToEnterAdditionalInfoCommand));
            initialState.Children.Add(goToEnterAdditionalInfoButton);

            var closeApplicationButton = new Button();
            closeApplicationButton.SetBinding(Button.CommandProperty, nameof(InvalidVerificationViewModel.CloseApplicationCommand));
            initialState.Children.Add(closeApplicationButton);

            initialState.Children.Add(CreateBusyIndicator());

            var enterInfoState = new StackLayout();
            enterInfoState.SetBinding(IsVisibleProperty, nameof(InvalidVerificationViewModel.IsEnterInfoState));

            var firstNameEntry = new Entry();
            firstNameEntry.SetBinding(Entry.TextProperty, nameof(InvalidVerificationViewModel.FirstName));
            enterInfoState.Children.Add(firstNameEntry);

            var lastNameEntry = new Entry();
            lastNameEntry.SetBinding(Entry.TextProperty, nameof(InvalidVerificationViewModel.LastName));
            enterInfoState.Children.Add(lastNameEntry);

            var emailEntry = new Entry { Keyboard = Keyboard.Email };
            emailEntry.SetBinding(Entry.TextProperty, nameof(InvalidVerificationViewModel.Email));
            var emailInvalidTrigger = new DataTrigger(typeof(Entry))
            {
                Binding = new Binding(nameof(InvalidVerificationViewModel.EmailIsValid)),
                Value = false
            };
            emailInvalidTrigger.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.Red });
            emailEntry.Triggers.Add(emailInvalidTrigger);
            enterInfoState.Children.Add(emailEntry);

            var cellPhoneEntry = new Entry { Keyboard = Keyboard.Telephone };
            cellPhoneEntry.SetBinding(Entry.TextProperty, nameof(InvalidVerificationViewModel.CellPhone));
            enterInfoState.Children.Add(cellPhoneEntry);

            var propertyNameEntry = new Entry();
            propertyNameEntry.SetBinding(Entry.TextProperty, nameof(InvalidVerificationViewModel.PropertyName));
            enterInfoState.Children.Add(propertyNameEntry);

            var submitButton = new Button();
            submitButton.SetBinding(IsEnabledProperty, nameof(InvalidVerificationViewModel.FormIsValid));
            submitButton.SetBinding(Button.CommandProperty, nameof(InvalidVerificationViewModel.SubmitDataCommand));
            enterInfoState.Children.Add(submitButton);

            enterInfoState.Children.Add(CreateBusyIndicator());

            var submittedState = new StackLayout();
            submittedState.SetBinding(IsVisibleProperty, nameof(InvalidVerificationViewModel.IsSubmittedState));

            var submittedCloseApplicationButton = new Button();
            submittedCloseApplicationButton.SetBinding(Button.CommandProperty, nameof(InvalidVerificationViewModel.CloseApplicationCommand));
            submittedState.Children.Add(submittedCloseApplicationButton);

            submittedState.Children.Add(CreateBusyIndicator());

            Content = new Grid
            {
                Children =
                {
                    initialState,
                    enterInfoState,
                    submittedState
                }
            };
        }

        static ActivityIndicator CreateBusyIndicator()
        {
            // Each state panel gets its own spinner, and all of them are tied to IsBusy.
            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(InvalidVerificationViewModel.IsBusy));
            busyIndicator.SetBinding(IsVisibleProperty, nameof(InvalidVerificationViewModel.IsBusy));
            busyIndicator.SetBinding(IsEnabledProperty, nameof(InvalidVerificationViewModel.IsBusy));
            return busyIndicator;
        }
    }
}
