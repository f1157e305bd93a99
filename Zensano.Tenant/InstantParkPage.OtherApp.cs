/*
 * Builds the instant-park screen in code and binds every control to the view model's properties
 * and commands. Bound flags on the view model show each selection button or its details, and
 * disable the content while busy. The spinner shares the grid cell with the scroll view and draws
 * above it.
 */
using Zensano.Tenant.Mobile.Core;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Timers;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Converters;

namespace Zensano.Tenant
{
    public partial class InstantParkPage : BindableNavigablePage<InstantParkViewModel>
    {
        private CollectionView list;

        public InstantParkPage()
        {
            Vm.InstantParkInstantParkPage = this;
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            Vm.InstantParkInstantParkPage = this;
            Title = "Instant Park";
            this.TogglePrimaryTollBarItem(true);
            this.ToggleSecondaryTollBarItem(false);
            this.ToggleDefaultCloseButton(false);
            this.ToggleLeftArrow(true);
        }

        protected override bool OnBackButtonPressed()
        {
            // Clears the reference set in the constructor on back navigation, so the view model no
            // longer holds this page.
            Vm.InstantParkInstantParkPage = null;
            return base.OnBackButtonPressed();
        }

        private void InitializeComponent()
        {
            var invertedBoolConverter = new InvertedBoolConverter();

            var busyIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(InstantParkViewModel.IsBusy));
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(InstantParkViewModel.IsBusy));

            var content = new StackLayout { Padding = new Thickness(16), Spacing = 12 };
            content.SetBinding(VisualElement.IsVisibleProperty, nameof(InstantParkViewModel.IsTenantParkingEnabled));
            content.SetBinding(VisualElement.IsEnabledProperty, nameof(InstantParkViewModel.IsBusy), converter: invertedBoolConverter);

            // Vehicles
            var vehiclesHeader = new Label { Text = "Vehicles", FontAttributes = FontAttributes.Bold };
            var vehiclesHeaderTap = new TapGestureRecognizer();
            vehiclesHeaderTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(InstantParkViewModel.PickVehiclesCommand));
            vehiclesHeader.GestureRecognizers.Add(vehiclesHeaderTap);

            var pickVehiclesButton = new Button { Text = "Select vehicles" };
            pickVehiclesButton.SetBinding(VisualElement.IsVisibleProperty, nameof(InstantParkViewModel.VehiclesAreSeleced), converter: invertedBoolConverter);

            var selectedVehiclesContainer = new StackLayout();
            selectedVehiclesContainer.SetBinding(VisualElement.IsVisibleProperty, nameof(InstantParkViewModel.VehiclesAreSeleced));

            pickVehiclesButton.SetBinding(Button.CommandProperty, nameof(InstantParkViewModel.PickVehiclesCommand));

            var selectedVehiclesLayout = new StackLayout();
            selectedVehiclesLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(InstantParkViewModel.SelectedVehicles));
            var selectedVehiclesTap = new TapGestureRecognizer();
            selectedVehiclesTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(InstantParkViewModel.PickVehiclesCommand));
            selectedVehiclesLayout.GestureRecognizers.Add(selectedVehiclesTap);
            selectedVehiclesContainer.Children.Add(selectedVehiclesLayout);

            content.Children.Add(vehiclesHeader);
            content.Children.Add(pickVehiclesButton);
            content.Children.Add(selectedVehiclesContainer);

            // Parking time
            var chooseParkingTimeButton = new Button { Text = "Parking time" };
            chooseParkingTimeButton.SetBinding(Button.CommandProperty, nameof(InstantParkViewModel.ChooseParkingTimeCommand));
            chooseParkingTimeButton.SetBinding(VisualElement.IsVisibleProperty, nameof(InstantParkViewModel.DatesAreSelected), converter: invertedBoolConverter);

            var parkingTimeDetails = new StackLayout();
            parkingTimeDetails.SetBinding(VisualElement.IsVisibleProperty, nameof(InstantParkViewModel.DatesAreSelected));

            var durationLabel = new Label();
            durationLabel.SetBinding(Label.TextProperty, nameof(InstantParkViewModel.DurationTime));
            var dailyPricingLabel = new Label();
            dailyPricingLabel.SetBinding(Label.TextProperty, nameof(InstantParkViewModel.DailyPricing));
            var weeklyPricingLabel = new Label();
            weeklyPricingLabel.SetBinding(Label.TextProperty, nameof(InstantParkViewModel.WeeklyPricing));
            var biweeklyPricingLabel = new Label();
            biweeklyPricingLabel.SetBinding(Label.TextProperty, nameof(InstantParkViewModel.BiweeklyPricing));
            var taxDetailsLabel = new Label();
            taxDetailsLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(InstantParkViewModel.HasTaxRate));
            taxDetailsLabel.SetBinding(Label.TextProperty, nameof(InstantParkViewModel.TaxDetails));
            var startTimeWarningLabel = new Label();
            startTimeWarningLabel.SetBinding(Label.TextProperty, nameof(InstantParkViewModel.StartTimeWarning));

            parkingTimeDetails.Children.Add(durationLabel);
            parkingTimeDetails.Children.Add(dailyPricingLabel);
            parkingTimeDetails.Children.Add(weeklyPricingLabel);
            parkingTimeDetails.Children.Add(biweeklyPricingLabel);
            parkingTimeDetails.Children.Add(taxDetailsLabel);
            parkingTimeDetails.Children.Add(startTimeWarningLabel);

            content.Children.Add(chooseParkingTimeButton);
            content.Children.Add(parkingTimeDetails);

            // Payment
            var payFrame = new Frame { Padding = new Thickness(0), HasShadow = false };
            payFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(InstantParkViewModel.ProceedAvailable));
            var payFrameTap = new TapGestureRecognizer();
            payFrameTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(InstantParkViewModel.PayReservationCommand));
            payFrame.GestureRecognizers.Add(payFrameTap);

            var payButton = new Button();
            payButton.SetBinding(Button.TextProperty, nameof(InstantParkViewModel.PayButtonTitle));
            payButton.SetBinding(Button.CommandProperty, nameof(InstantParkViewModel.PayReservationCommand));
            payButton.SetBinding(VisualElement.IsEnabledProperty, nameof(InstantParkViewModel.ProceedAvailable));
            payFrame.Content = payButton;

            content.Children.Add(payFrame);

            // History and active passes
            var historyButton = new Button { Text = "History" };
            historyButton.SetBinding(Button.CommandProperty, nameof(InstantParkViewModel.InstantParkHistoryCommand));
            content.Children.Add(historyButton);

            list = new CollectionView { SelectionMode = SelectionMode.None };
            list.SetBinding(ItemsView.ItemsSourceProperty, nameof(InstantParkViewModel.ActiveParkingPasses));
            content.Children.Add(list);

            var root = new Grid();
            root.Children.Add(new ScrollView { Content = content });
            root.Children.Add(busyIndicator);

            Content = root;
        }
    }
}
