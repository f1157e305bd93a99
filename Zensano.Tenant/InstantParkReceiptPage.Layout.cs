/*
 * Builds the instant-park receipt page in code: a busy indicator with a disclaimer, the receipt
 * details, and a footer with totals, a terms checkbox and cancel/proceed actions. Sections are
 * shown or hidden by IsBusy, IsNewPaymentRequest and IsPaymentRequest, with the negation converter
 * showing their opposites.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstantParkReceiptPage : BindableNavigablePage<InstantParkReceiptViewModel>
    {
        /// <summary>
        /// Expects BooleanNegationConverter to be registered in the application resources before
        /// the page is built.
        /// </summary>
        private void InitializeComponent()
        {
            var booleanNegation = (IValueConverter)Application.Current.Resources["BooleanNegationConverter"];

            BackgroundColor = Color.White;

            var vehicleTemplate = CreateLicencePlateTemplate();
            Resources.Add("VehicleTemplate", vehicleTemplate);
            var parkingPassTemplate = new DataTemplate(LoadDataTemplate);
            Resources.Add("ParkingPassTemplate", parkingPassTemplate);

            var root = new CTStackLayout { Margin = new Thickness(22) };

            // Shown while the reservation is being created
            var busyLayout = new CTStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            busyLayout.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyLayout.Children.Add(new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true
            });
            var disclaimerLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            disclaimerLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowReservationDisclaimer");
            disclaimerLabel.SetBinding(Label.TextProperty, "CreatingReservationDisclaimer");
            busyLayout.Children.Add(disclaimerLabel);
            root.Children.Add(busyLayout);

            // Receipt details
            var detailsLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            detailsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: booleanNegation));

            var dateLayout = new StackLayout { Spacing = 9 };
            var dateCaption = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.Start, Colors.GreyTextColor2);
            dateCaption.SetBinding(Label.TextProperty, Translate("DateCreated"));
            dateLayout.Children.Add(dateCaption);
            var dateValue = CreateLabel(Fonts.NunitoRegular, 14, LayoutOptions.Start, Colors.DarkBlueTextColor);
            dateValue.SetBinding(Label.TextProperty, "ParkingPass.FormattedDateCreated");
            dateLayout.Children.Add(dateValue);
            detailsLayout.Children.Add(dateLayout);

            detailsLayout.Children.Add(CreateSeparator());

            var periodCaption = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.Start, Colors.GreyTextColor2);
            periodCaption.SetBinding(Label.TextProperty, Translate("ReservationPeriod"));
            detailsLayout.Children.Add(periodCaption);

            var periodGrid = new CTGrid { Margin = new Thickness(0, 10, 0, 0) };
            periodGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            periodGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            var startTimeLabel = CreateLabel(Fonts.NunitoRegular, 15, LayoutOptions.Start, Colors.DarkBlueTextColor);
            Grid.SetColumn(startTimeLabel, 0);
            startTimeLabel.SetBinding(Label.TextProperty, "ParkingPass.FormattedStartTime");
            periodGrid.Children.Add(startTimeLabel);

            var startHoursLabel = CreateLabel(Fonts.NunitoRegular, 14, LayoutOptions.Start, Colors.DarkBlueTextColor);
            Grid.SetRow(startHoursLabel, 1);
            Grid.SetColumn(startHoursLabel, 0);
            startHoursLabel.SetBinding(Label.TextProperty, "ParkingPass.FormattedStartHours");
            periodGrid.Children.Add(startHoursLabel);

            var timeBookedLabel = CreateLabel(Fonts.NunitoRegular, 15, LayoutOptions.End, Colors.DarkBlueTextColor);
            Grid.SetColumn(timeBookedLabel, 1);
            timeBookedLabel.SetBinding(Label.TextProperty, "ParkingPass.OverviewTimeBooked");
            periodGrid.Children.Add(timeBookedLabel);

            var hoursBookedLabel = CreateLabel(Fonts.NunitoRegular, 14, LayoutOptions.End, Colors.DarkBlueTextColor);
            Grid.SetRow(hoursBookedLabel, 1);
            Grid.SetColumn(hoursBookedLabel, 1);
            hoursBookedLabel.SetBinding(Label.TextProperty, "ParkingPass.OverviewTimeHoursBooked");
            periodGrid.Children.Add(hoursBookedLabel);

            detailsLayout.Children.Add(periodGrid);

            detailsLayout.Children.Add(CreateSeparator());

            var addressGrid = new CTGrid();
            addressGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            addressGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            var addressLayout = new CTStackLayout { Spacing = 9 };
            Grid.SetColumn(addressLayout, 0);
            var addressCaption = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.Start, Colors.GreyTextColor2);
            addressCaption.SetBinding(Label.TextProperty, Translate("Address"));
            addressLayout.Children.Add(addressCaption);
            var addressValue = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.Start, Colors.DarkBlueTextColor);
            addressValue.SetBinding(Label.TextProperty, "Address");
            addressLayout.Children.Add(addressValue);
            addressGrid.Children.Add(addressLayout);
            detailsLayout.Children.Add(addressGrid);

            detailsLayout.Children.Add(CreateSeparator());

            var vehicleLayout = new StackLayout { Spacing = 9 };
            var vehicleCaption = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.Start, Colors.GreyTextColor2);
            vehicleCaption.SetBinding(Label.TextProperty, Translate("VehicleInfo"));
            vehicleLayout.Children.Add(vehicleCaption);
            var registrationPriceLabel = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.Start, Colors.DarkBlueTextColor);
            registrationPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewPaymentRequest", converter: booleanNegation));
            registrationPriceLabel.SetBinding(Label.TextProperty, "ParkingPass.RegistrationPrice");
            vehicleLayout.Children.Add(registrationPriceLabel);
            var vehiclesList = new StackLayout();
            BindableLayout.SetItemTemplate(vehiclesList, vehicleTemplate);
            vehiclesList.SetBinding(BindableLayout.ItemsSourceProperty, "ParkingPass.SelectedVehicles");
            vehiclesList.SetBinding(VisualElement.IsVisibleProperty, "IsNewPaymentRequest");
            vehicleLayout.Children.Add(vehiclesList);
            detailsLayout.Children.Add(vehicleLayout);

            detailsLayout.Children.Add(CreateSeparator());

            var durationCaption = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.Start, Colors.GreyTextColor2);
            durationCaption.Margin = new Thickness(0, 0, 0, 10);
            durationCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewPaymentRequest", converter: booleanNegation));
            durationCaption.SetBinding(Label.TextProperty, Translate("DurationPerParkingSpot"));
            detailsLayout.Children.Add(durationCaption);

            var parkingPassesList = new StackLayout { Spacing = 16 };
            BindableLayout.SetItemTemplate(parkingPassesList, parkingPassTemplate);
            parkingPassesList.SetBinding(BindableLayout.ItemsSourceProperty, "ParkingPasses");
            parkingPassesList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewPaymentRequest", converter: booleanNegation));
            detailsLayout.Children.Add(parkingPassesList);

            var parkingPassesSeparator = CreateSeparator();
            parkingPassesSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewPaymentRequest", converter: booleanNegation));
            detailsLayout.Children.Add(parkingPassesSeparator);

            var pricingGrid = new CTGrid();
            pricingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            pricingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            var pricingLayout = new StackLayout { Spacing = 9 };
            Grid.SetColumn(pricingLayout, 0);
            var pricingTypeLabel = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.Start, Colors.GreyTextColor2);
            pricingTypeLabel.SetBinding(Label.TextProperty, "PaymentPricingType");
            pricingLayout.Children.Add(pricingTypeLabel);
            var pricingAmountLabel = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.Start, Colors.DarkBlueTextColor);
            pricingAmountLabel.SetBinding(Label.TextProperty, "PaymentPricingAmount");
            pricingLayout.Children.Add(pricingAmountLabel);
            pricingGrid.Children.Add(pricingLayout);

            var daysLayout = new CTStackLayout
            {
                Margin = new Thickness(0, 0, 5, 0),
                HorizontalOptions = LayoutOptions.End,
                Spacing = 9
            };
            Grid.SetColumn(daysLayout, 1);
            var daysCaption = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.End, Colors.GreyTextColor2);
            daysCaption.SetBinding(Label.TextProperty, Translate("Days"));
            daysLayout.Children.Add(daysCaption);
            var daysValue = CreateLabel(Fonts.NunitoRegular, 16, LayoutOptions.End, Colors.DarkBlueTextColor);
            daysValue.SetBinding(Label.TextProperty, "ParkingPass.Days");
            daysLayout.Children.Add(daysValue);
            pricingGrid.Children.Add(daysLayout);

            detailsLayout.Children.Add(pricingGrid);

            detailsLayout.Children.Add(CreateSeparator());

            root.Children.Add(detailsLayout);

            // Totals and actions
            var footerLayout = new CTStackLayout
            {
                Margin = new Thickness(0, 8, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            footerLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: booleanNegation));

            var totalsGrid = new CTGrid();

            var taxLayout = new CTStackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 9
            };
            Grid.SetRow(taxLayout, 0);
            Grid.SetColumn(taxLayout, 0);
            var taxLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                TextColor = Colors.DarkBlueTextColor
            };
            taxLabel.SetBinding(Label.TextProperty, "PaymentTaxAmount");
            taxLayout.Children.Add(taxLabel);
            totalsGrid.Children.Add(taxLayout);

            var totalWithoutTaxLayout = new CTStackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Spacing = 9
            };
            Grid.SetRow(totalWithoutTaxLayout, 0);
            Grid.SetColumn(totalWithoutTaxLayout, 1);
            var totalWithoutTaxLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                TextColor = Colors.DarkBlueTextColor
            };
            totalWithoutTaxLabel.SetBinding(Label.TextProperty, "TotalWithoutTaxAmount");
            totalWithoutTaxLayout.Children.Add(totalWithoutTaxLabel);
            totalsGrid.Children.Add(totalWithoutTaxLayout);

            var totalLayout = new CTStackLayout
            {
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Spacing = 9
            };
            Grid.SetRow(totalLayout, 1);
            Grid.SetColumn(totalLayout, 1);
            var totalLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                TextColor = Colors.DarkBlueTextColor
            };
            totalLabel.SetBinding(Label.TextProperty, "TotalAmount");
            totalLayout.Children.Add(totalLabel);
            totalsGrid.Children.Add(totalLayout);

            footerLayout.Children.Add(totalsGrid);

            var paymentLayout = new StackLayout { VerticalOptions = LayoutOptions.End };
            paymentLayout.SetBinding(VisualElement.IsVisibleProperty, "IsPaymentRequest");

            paymentLayout.Children.Add(new CTStackLayout
            {
                Margin = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                Spacing = 48
            });

            var assignmentLabel = CreateLabel(Fonts.NunitoRegular, 14, LayoutOptions.Start, Colors.DarkBlueTextColor);
            assignmentLabel.Margin = new Thickness(0, 10);
            assignmentLabel.SetBinding(Label.TextProperty, Translate("YouWillBeAssignedASpecificParkingSpotAfterThePaymentProcess"));
            paymentLayout.Children.Add(assignmentLabel);

            var agreeLayout = new CTStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 8
            };
            var agreeCheckBox = new CheckBox();
            agreeCheckBox.SetBinding(CheckBox.IsCheckedProperty, "ReadAndAgree");
            agreeLayout.Children.Add(agreeCheckBox);

            var termsLabel = new Label
            {
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center
            };
            var termsText = new FormattedString();
            var agreeSpan = new Span { TextColor = Colors.DarkBlueTextColor };
            agreeSpan.SetBinding(Span.TextProperty, Translate("IHaveReadAndAgreeToThe"));
            termsText.Spans.Add(agreeSpan);
            var termsSpan = new Span { TextColor = Colors.SplashScreenBlue };
            termsSpan.SetBinding(Span.TextProperty, Translate("TermsOfUse"));
            termsText.Spans.Add(termsSpan);
            termsLabel.FormattedText = termsText;
            var termsTap = new TapGestureRecognizer();
            termsTap.SetBinding(TapGestureRecognizer.CommandProperty, "TermsOfUseCommand");
            termsLabel.GestureRecognizers.Add(termsTap);
            agreeLayout.Children.Add(termsLabel);
            paymentLayout.Children.Add(agreeLayout);

            var actionsLayout = new CTStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 8
            };

            var cancelFrame = new CTFrame
            {
                Margin = new Thickness(5, 0, 0, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start
            };
            var cancelTap = new TapGestureRecognizer();
            cancelTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelCommand");
            cancelFrame.GestureRecognizers.Add(cancelTap);
            var cancelLabel = new Label
            {
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            cancelLabel.SetBinding(Label.TextProperty, Translate("Cancel"));
            cancelFrame.Content = cancelLabel;
            actionsLayout.Children.Add(cancelFrame);

            var proceedGrid = new CTGrid { HorizontalOptions = LayoutOptions.EndAndExpand };

            var proceedButton = new CTButton
            {
                Padding = new Thickness(12, 0),
                HeightRequest = 48,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            proceedButton.SetBinding(CTButton.CTEnabledProperty, "ReadAndAgree");
            proceedButton.SetBinding(CTButton.CommandProperty, "ProceedCommand");
            proceedButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: booleanNegation));
            proceedButton.SetBinding(CTButton.TextProperty, Translate("ProceedToCheckout"));
            proceedGrid.Children.Add(proceedButton);

            var proceedIndicator = new ActivityIndicator
            {
                Margin = new Thickness(0, 0, 20, 0),
                HeightRequest = 48,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            proceedIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            proceedIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            proceedGrid.Children.Add(proceedIndicator);

            actionsLayout.Children.Add(proceedGrid);
            paymentLayout.Children.Add(actionsLayout);
            footerLayout.Children.Add(paymentLayout);
            root.Children.Add(footerLayout);

            Content = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = root
            };
        }

        private static Label CreateLabel(string fontFamily, double fontSize, LayoutOptions horizontalOptions, Color textColor)
        {
            return new Label
            {
                FontFamily = fontFamily,
                FontSize = fontSize,
                HorizontalOptions = horizontalOptions,
                TextColor = textColor
            };
        }

        private static BoxView CreateSeparator()
        {
            // Draws a 1-unit gray rule with 18 units of space above and below.
            return new BoxView
            {
                Margin = new Thickness(0, 18),
                HeightRequest = 1,
                Color = Color.Gray
            };
        }

        private static BindingBase Translate(string key)
        {
            // Calls the markup extension with no service provider, so code gets the same
            // translation binding that XAML would.
            return ((IMarkupExtension<BindingBase>)new StringExtension { Key = key }).ProvideValue(null);
        }
    }
}
