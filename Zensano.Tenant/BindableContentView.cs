/*
 * Supplies a ContentView base whose appearing and disappearing lifecycle is driven by changes of
 * the "Renderer" property rather than by a page, and a generic subclass that attaches a view model
 * to it. Each lifecycle pass runs the Before, On and After hooks in that order. The generic
 * AfterOnAppearing subscribes to the view model before calling its OnAppearing, and
 * AfterOnDisappearing unsubscribes before calling its OnDisappearing. Reload calls and keyboard
 * reports are forwarded from the view to its view model.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindableContentView<TViewModel> : BindableContentView where TViewModel : BaseViewModel
    {
        /// <summary>
        /// Setting the property also makes the new model the view's BindingContext. A null value or
        /// one that is not a TViewModel leaves the BindingContext as it was.
        /// </summary>
        public static readonly BindableProperty ViewModelProperty =
            BindableProperty.Create("ViewModel", typeof(TViewModel), typeof(BindableContentView<>),
                null, BindingMode.OneWay, null,
            (bindable, ignore, value) =>
            {
                var view = bindable as BindableContentView;
                if (view == null)
                    return;

                var viewModel = value as TViewModel;
                if (viewModel == null)
                    return;

                view.BindingContext = viewModel;
            });

        /// <summary>
        /// Holds the result of OnBindingContextPreset from construction. When it is false, the
        /// constructor assigns the BindingContext explicitly.
        /// </summary>
        private readonly bool hasPresetedBindingContext;

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        /// <summary>
        /// Subclasses override this and return true to report that they handled the binding context
        /// themselves. The default of false lets the constructor assign it.
        /// </summary>
        public virtual bool OnBindingContextPreset(TViewModel viewModel) => false;

        /// <summary>
        /// Returning false stops AfterOnAppearing from calling ViewModel.OnAppearing, while
        /// SubscribeToViewModel still runs.
        /// </summary>
        public virtual bool SendViewModelOnAppearing => true;

        public override void PreReloadData() => ViewModel?.PreReloadData();

        public override void ReloadData()
        {
            base.ReloadData();

            ViewModel?.ReloadData();
        }

        public BindableContentView()
        { }

        /// <summary>
        /// Assigning ViewModel first runs the property-changed callback, which already binds a
        /// non-null model. OnBindingContextPreset is consulted after that.
        /// </summary>
        public BindableContentView(TViewModel viewModel)
        {
            ViewModel = viewModel;

            hasPresetedBindingContext = OnBindingContextPreset(ViewModel);

            if (!hasPresetedBindingContext)
                BindingContext = ViewModel;
        }

        protected override void AfterOnDisappearing()
        {
            base.AfterOnDisappearing();

            UnsubscribeFromViewModel();

            ViewModel?.OnDisappearing();
        }

        protected override void AfterOnAppearing()
        {
            base.AfterOnAppearing();

            SubscribeToViewModel();

            if (SendViewModelOnAppearing)
                ViewModel?.OnAppearing();
        }

        /// <summary>
        /// Walks up the Parent chain to the nearest Page and shows the alert there. If no ancestor
        /// is a Page, nothing is shown, and the returned alert task is not awaited.
        /// </summary>
        public void NotImplementedMessage(string title = "Not implemented",
            string description = "This feature is not currently implemented")
        {
            Element parent = Parent;
            Page page = null;

            while (parent != null)
            {
                if (parent is Page parentPage)
                {
                    page = parentPage;
                    break;
                }

                parent = parent?.Parent;
            }

            page?.DisplayAlert(title, description, "Ok");
        }

        protected virtual void SubscribeToViewModel()
        {
        }

        protected virtual void UnsubscribeFromViewModel()
        {
        }

        /// <summary>
        /// Passes keyboard reports on only when the view model implements IKeyboardHandler.
        /// </summary>
        protected override void InternalOnKeyboardEvent(double keyboardHeight, bool keyboardOpen)
        {
            if (ViewModel is IKeyboardHandler keyboardHandler)
                keyboardHandler.OnKeyboardEvent(keyboardHeight, keyboardOpen);
        }
    }

    public class BindableContentView : ContentView
    {
        /// <summary>
        /// Toggled on every "Renderer" change, so appearing and disappearing alternate.
        /// </summary>
        bool alreadyAppeared;

        /// <summary>
        /// Public copies of the latest keyboard report. Only NotifyOnKeyboardEvent updates them.
        /// </summary>
        public double keyboardHeightLastReported = 0;
        public bool keyboardOpenLastReported = false;

        public BindableContentView()
        {
            PropertyChanged += BindableContentView_PropertyChanged;
        }

        public virtual void PreReloadData()
        { }

        public virtual void ReloadData()
        { }

        /// <summary>
        /// For example, a first renderer assignment runs the appearing hooks, the next change runs
        /// the disappearing hooks, and a third change runs the appearing hooks again.
        /// </summary>
        void BindableContentView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Renderer"))
            {
                if (alreadyAppeared)
                {
                    alreadyAppeared = false;
                    InternalOnDisappearing();
                }
                else
                {
                    alreadyAppeared = true;
                    InternalOnAppearing();
                }
            }
        }

        protected virtual void BeforeOnAppearing()
        { }

        protected virtual void AfterOnAppearing()
        { }

        void InternalOnAppearing()
        {
            BeforeOnAppearing();
            OnAppearing();
            AfterOnAppearing();
        }

        protected virtual void BeforeOnDisappearing()
        { }

        protected virtual void AfterOnDisappearing()
        { }

        void InternalOnDisappearing()
        {
            BeforeOnDisappearing();
            OnDisappearing();
            AfterOnDisappearing();
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        protected virtual void InternalOnKeyboardEvent(double keyboardHeight, bool keyboardOpen)
        {
            
        }

        /// <summary>
        /// Stores the report, runs the overridable hook, then notifies the view itself if it
        /// implements IKeyboardHandler. A generic view whose view model also implements it
        /// therefore notifies the view model first, then the view.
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
}
