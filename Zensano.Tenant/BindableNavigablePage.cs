/*
 * Provides a ContentPage base that records keyboard reports and fans them out to handlers. The
 * generic subclass binds a view model fixed at construction and picks a control template from it.
 * It hides the navigation bar, turns on the iOS safe area, and forwards lifecycle, reload and
 * keyboard calls to the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Zensano.Tenant
{
    public class BindableNavigablePage : ContentPage
    {
        /// <summary>
        /// Public copies of the latest keyboard report, updated only by NotifyOnKeyboardEvent.
        /// </summary>
        public double keyboardHeightLastReported = 0;
        public bool keyboardOpenLastReported = false;

        public virtual void PreReloadData()
        { }

        public virtual void ReloadData()
        { }

        protected virtual void InternalOnKeyboardEvent(double keyboardHeight, bool keyboardOpen)
        {

        }

        /// <summary>
        /// Stores the report and runs the overridable hook, then notifies the page itself when it
        /// implements IKeyboardHandler.
        /// </summary>
        public void NotifyOnKeyboardEvent(double keyboardHeight, bool keyboardOpen)
        {
            keyboardHeightLastReported = keyboardHeight;
            keyboardOpenLastReported = keyboardOpen;
            InternalOnKeyboardEvent(keyboardHeight, keyboardOpen);
            if (this is IKeyboardHandler keyboardHandler)
                keyboardHandler.OnKeyboardEvent(keyboardHeight, keyboardOpen);
        }
    }

    public class BindableNavigablePage<TViewModel> : BindableNavigablePage
        where TViewModel : BaseViewModel
    {
        public TViewModel ViewModel { get; }

        /// <summary>
        /// Subscribes before the view model's OnAppearing. OnDisappearing unsubscribes before the
        /// view model's OnDisappearing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            SubscribeToViewModel();

            ViewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            UnsubscribeFromViewModel();

            ViewModel?.OnDisappearing();
        }

        protected virtual void SubscribeToViewModel()
        {
        }

        protected virtual void UnsubscribeFromViewModel()
        {
        }

        /// <summary>
        /// The viewModel must be non-null because ProvideControlTemplate is called on it. A
        /// template the view model provides wins. Otherwise the first matching marker interface
        /// picks the user-profile chat, parking or default template, in that order. With no match,
        /// ControlTemplate is left unchanged.
        /// </summary>
        public BindableNavigablePage(TViewModel viewModel)
        {
            ViewModel = viewModel;
            BindingContext = ViewModel;

            var template = ViewModel.ProvideControlTemplate();
            if (template != null)
                ControlTemplate = template;
            else if (ViewModel is IUserProfileControlTemplateUser)
                ControlTemplate = new ControlTemplate(typeof(ChatControlTemplate));
            else if (ViewModel is IParkingControlTemplateUser)
                ControlTemplate = new ControlTemplate(typeof(ParkingControlTemplate));
            else if (ViewModel is IDefaultControlTemplateUser)
                ControlTemplate = new ControlTemplate(typeof(DefaultControlTemplate));

            // Hides the navigation bar and keeps content inside the iOS safe area on every page of
            // this type.
            NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
        }

        /// <summary>
        /// Runs the base hook and then the view model's.
        /// </summary>
        public override void PreReloadData() 
        {
            base.PreReloadData();
            ViewModel?.PreReloadData();
        }

        public override void ReloadData()
        {
            ViewModel?.ReloadData();
        }

        protected override void InternalOnKeyboardEvent(double keyboardHeight, bool keyboardOpen)
        {
            if (ViewModel is IKeyboardHandler keyboardHandler)
                keyboardHandler.OnKeyboardEvent(keyboardHeight, keyboardOpen);
        }
    }
}
