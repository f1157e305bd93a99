/*
 * Builds the instant parking page's view tree in code: shared styles and converters go into
 * Resources, two item templates are registered, and then one stacked layout is assembled and set
 * as Content. Labels, tap commands, visibility and lists bind by property name to the page's
 * binding context. Paired controls share one boolean, and one side goes through
 * BooleanNegationConverter so only one shows at a time: busy indicator and content, vehicle prompt
 * and selected vehicles, day prompt and duration, pay frame and dimmed pay button. Fixed texts
 * come from Translate.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.UI.Views;

namespace Zensano.Tenant
{
    public partial class InstantParkPage : BindableNavigablePage<InstantParkViewModel>
    {
        /// <summary>
        /// Set to the page itself early in InitializeComponent.
        /// </summary>
        private InstantParkPage @this;
        /// <summary>
        /// Holds the active parking passes CollectionView and stays null until InitializeComponent
        /// reaches its last section.
        /// </summary>
        private CollectionView list;

        /// <summary>
        /// Each template loader gets its root and parentValues right after it is created, before
        /// the template is added to Resources. The field labels use a top margin of -65 and a white
        /// background, so they sit over the upper border of the 60-high rounded frame just before
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            var booleanNegationConverter = new BooleanNegationConverter();
            var booleanToOpacityConvertor = new BooleanToOpacityConvertor();

            var fieldDescriptionStyle = new Style(typeof(Label));
            fieldDescriptionStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = Fonts.NunitoRegular });
            fieldDescriptionStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 7, 0, 0) });
            fieldDescriptionStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            fieldDescriptionStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.DarkBlueTextColor });

            var mandatorySignStyle = new Style(typeof(Label));
            mandatorySignStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 7, 0, 0) });
            mandatorySignStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            mandatorySignStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });

            var entryStyle = new Style(typeof(CTEntry));
            entryStyle.Setters.Add(new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.Bold });
            entryStyle.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = 16d });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            entryStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            entryStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            entryStyle.Setters.Add(new Setter { Property = Entry.PlaceholderColorProperty, Value = Colors.CasaTextLight });
            entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Colors.DarkBlueTextColor });
            entryStyle.Setters.Add(new Setter { Property = CTEntry.CursorColorProperty, Value = Colors.DarkBlueTextColor });
            entryStyle.Setters.Add(new Setter { Property = Entry.FontFamilyProperty, Value = Fonts.NunitoBold });

            var frameStyle = new Style(typeof(CTFrame));
            frameStyle.Setters.Add(new Setter { Property = CTFrame.MarginProperty, Value = new Thickness(0) });
            frameStyle.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Colors.FormBorderGrey });
            frameStyle.Setters.Add(new Setter { Property = CTFrame.PaddingProperty, Value = new Thickness(16, 0, 0, 0) });
            frameStyle.Setters.Add(new Setter { Property = CTFrame.BackgroundColorProperty, Value = Color.Transparent });
            frameStyle.Setters.Add(new Setter { Property = CTFrame.CornerRadiusProperty, Value = 9f });
            frameStyle.Setters.Add(new Setter { Property = CTFrame.HasShadowProperty, Value = false });

            var styles = new ResourceDictionary();
            styles.Add("FieldDescription", fieldDescriptionStyle);
            styles.Add("MandatorySign", mandatorySignStyle);
            styles.Add("CtEntry", entryStyle);
            styles.Add("CtFrame", frameStyle);

            @this = this;
            BackgroundColor = Colors.White;
            Resources.Add("BooleanNegationConverter", booleanNegationConverter);
            Resources.Add("BooleanToOpacityConvertor", booleanToOpacityConvertor);
            Resources.Add(styles);

            var parkingPassTemplateLoader = new ParkingPassTemplateLoader();
            parkingPassTemplateLoader.root = this;
            var parkingPassTemplate = new DataTemplate(parkingPassTemplateLoader.LoadDataTemplate);
            parkingPassTemplateLoader.parentValues = new object[] { parkingPassTemplate, this };
            Resources.Add("ParkingPassTemplate", parkingPassTemplate);

            var selectedVehicleTemplateLoader = new SelectedVehicleTemplateLoader();
            selectedVehicleTemplateLoader.root = this;
            var selectedVehicleTemplate = new DataTemplate(selectedVehicleTemplateLoader.LoadDataTemplate);
            selectedVehicleTemplateLoader.parentValues = new object[] { selectedVehicleTemplate, this };
            Resources.Add("SelectedVehicleTemplate", selectedVehicleTemplate);

            var rootLayout = new CTStackLayout { Margin = new Thickness(25, 10, 25, 0) };
            rootLayout.SetBinding(VisualElement.IsVisibleProperty, "IsTenantParkingEnabled");

            var busyIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            rootLayout.Children.Add(busyIndicator);

            var contentLayout = new StackLayout { Spacing = 20 };
            contentLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: booleanNegationConverter));

            // Vehicle selection
            var vehicleLayout = new CTStackLayout { MinimumHeightRequest = 40 };
            var vehicleLayoutTap = new TapGestureRecognizer();
            vehicleLayoutTap.SetBinding(TapGestureRecognizer.CommandProperty, "PickVehiclesCommand");
            vehicleLayout.GestureRecognizers.Add(vehicleLayoutTap);

            var chooseVehicleFrame = new CTFrame
            {
                Padding = new Thickness(0, 6),
                BackgroundColor = Color.Transparent,
                BorderColor = Color.LightGray,
                CornerRadius = 24,
                HeightRequest = 60
            };
            chooseVehicleFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("VehiclesAreSeleced", converter: booleanNegationConverter));

            var chooseVehicleLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            var chooseVehicleLabel = new Label
            {
                Margin = new Thickness(24, 0, 0, 0),
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            chooseVehicleLabel.SetBinding(Label.TextProperty, Translate("ChooseVehicle"));
            chooseVehicleLayout.Children.Add(chooseVehicleLabel);
            chooseVehicleLayout.Children.Add(new Image
            {
                Margin = new Thickness(0, 0, 24, 0),
                HeightRequest = 8,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Rotation = 90,
                Source = Images.DarkBlueRightArrow,
                VerticalOptions = LayoutOptions.Center
            });
            chooseVehicleFrame.Content = chooseVehicleLayout;
            vehicleLayout.Children.Add(chooseVehicleFrame);

            var selectedVehiclesFrame = new CTFrame
            {
                Padding = new Thickness(0, 6),
                BackgroundColor = Color.Transparent,
                BorderColor = Color.LightGray,
                CornerRadius = 24,
                HeightRequest = 60
            };
            selectedVehiclesFrame.SetBinding(VisualElement.IsVisibleProperty, "VehiclesAreSeleced");

            var selectedVehiclesGrid = new CTGrid();
            selectedVehiclesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
            selectedVehiclesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            var selectedVehiclesGridTap = new TapGestureRecognizer();
            selectedVehiclesGridTap.SetBinding(TapGestureRecognizer.CommandProperty, "PickVehiclesCommand");
            selectedVehiclesGrid.GestureRecognizers.Add(selectedVehiclesGridTap);

            var selectedVehiclesScroll = new ScrollView
            {
                Margin = new Thickness(16, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Orientation = ScrollOrientation.Horizontal
            };
            Grid.SetColumn(selectedVehiclesScroll, 0);

            var selectedVehiclesLayout = new StackLayout
            {
                HeightRequest = 34,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            BindableLayout.SetItemTemplate(selectedVehiclesLayout, selectedVehicleTemplate);
            selectedVehiclesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "SelectedVehicles");
            var selectedVehiclesLayoutTap = new TapGestureRecognizer();
            selectedVehiclesLayoutTap.SetBinding(TapGestureRecognizer.CommandProperty, "PickVehiclesCommand");
            selectedVehiclesLayout.GestureRecognizers.Add(selectedVehiclesLayoutTap);
            selectedVehiclesScroll.Content = selectedVehiclesLayout;
            selectedVehiclesGrid.Children.Add(selectedVehiclesScroll);

            var selectedVehiclesArrow = new Image
            {
                Margin = new Thickness(0, 0, 24, 0),
                HeightRequest = 8,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Rotation = 90,
                Source = Images.DarkBlueRightArrow,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(selectedVehiclesArrow, 1);
            selectedVehiclesGrid.Children.Add(selectedVehiclesArrow);
            selectedVehiclesFrame.Content = selectedVehiclesGrid;
            vehicleLayout.Children.Add(selectedVehiclesFrame);

            var vehicleInfoLabel = new Label
            {
                Margin = new Thickness(25, -65, 0, 50),
                BackgroundColor = Color.White,
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Start
            };
            vehicleInfoLabel.SetBinding(Label.TextProperty, Translate("VehicleInfo"));
            vehicleLayout.Children.Add(vehicleInfoLabel);
            contentLayout.Children.Add(vehicleLayout);

            // Parking period
            var durationLayout = new CTStackLayout { MinimumHeightRequest = 40 };

            var durationFrame = new CTFrame
            {
                Padding = new Thickness(0, 6),
                BackgroundColor = Color.Transparent,
                BorderColor = Color.LightGray,
                CornerRadius = 24,
                HeightRequest = 60
            };
            var durationFrameTap = new TapGestureRecognizer();
            durationFrameTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChooseParkingTimeCommand");
            durationFrame.GestureRecognizers.Add(durationFrameTap);

            var durationFrameLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            var chooseDayLabel = new Label
            {
                Margin = new Thickness(24, 0, 0, 0),
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            chooseDayLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DatesAreSelected", converter: booleanNegationConverter));
            chooseDayLabel.SetBinding(Label.TextProperty, Translate("ChooseDay"));
            durationFrameLayout.Children.Add(chooseDayLabel);

            var durationTimeLabel = new Label
            {
                Margin = new Thickness(24, 0, 0, 0),
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            durationTimeLabel.SetBinding(VisualElement.IsVisibleProperty, "DatesAreSelected");
            durationTimeLabel.SetBinding(Label.TextProperty, "DurationTime");
            durationFrameLayout.Children.Add(durationTimeLabel);

            durationFrameLayout.Children.Add(new Image
            {
                Margin = new Thickness(0, 0, 24, 0),
                HeightRequest = 8,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Rotation = 90,
                Source = Images.DarkBlueRightArrow,
                VerticalOptions = LayoutOptions.Center
            });
            durationFrame.Content = durationFrameLayout;
            durationLayout.Children.Add(durationFrame);

            var durationLabel = new Label
            {
                Margin = new Thickness(25, -65, 0, 50),
                BackgroundColor = Color.White,
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Start
            };
            durationLabel.SetBinding(Label.TextProperty, Translate("Duration"));
            durationLayout.Children.Add(durationLabel);
            contentLayout.Children.Add(durationLayout);

            // Pricing
            var pricingLayout = new CTStackLayout { HeightRequest = 120, Spacing = 5 };

            var pricingHeaderGrid = new CTGrid();
            pricingHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });
            pricingHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });
            pricingHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });

            var dailyLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(dailyLabel, 0);
            dailyLabel.SetBinding(Label.TextProperty, Translate("Daily"));
            pricingHeaderGrid.Children.Add(dailyLabel);

            var weeklyLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(weeklyLabel, 1);
            weeklyLabel.SetBinding(Label.TextProperty, Translate("Weekly"));
            pricingHeaderGrid.Children.Add(weeklyLabel);

            var biweeklyLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(biweeklyLabel, 2);
            biweeklyLabel.SetBinding(Label.TextProperty, Translate("Biweekly"));
            pricingHeaderGrid.Children.Add(biweeklyLabel);
            pricingLayout.Children.Add(pricingHeaderGrid);

            pricingLayout.Children.Add(new BoxView { HeightRequest = 1, Color = Color.LightGray });

            var pricingValuesGrid = new CTGrid();
            pricingValuesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });
            pricingValuesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });
            pricingValuesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });

            var dailyPricingLabel = new Label
            {
                FontFamily = Fonts.NunitoRegular,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(dailyPricingLabel, 0);
            dailyPricingLabel.SetBinding(Label.TextProperty, "DailyPricing");
            pricingValuesGrid.Children.Add(dailyPricingLabel);

            var weeklyPricingLabel = new Label
            {
                FontFamily = Fonts.NunitoRegular,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(weeklyPricingLabel, 1);
            weeklyPricingLabel.SetBinding(Label.TextProperty, "WeeklyPricing");
            pricingValuesGrid.Children.Add(weeklyPricingLabel);

            var biweeklyPricingLabel = new Label
            {
                FontFamily = Fonts.NunitoRegular,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(biweeklyPricingLabel, 2);
            biweeklyPricingLabel.SetBinding(Label.TextProperty, "BiweeklyPricing");
            pricingValuesGrid.Children.Add(biweeklyPricingLabel);
            pricingLayout.Children.Add(pricingValuesGrid);
            contentLayout.Children.Add(pricingLayout);

            // Tax and start time notes
            var taxDetailsLabel = new Label();
            Grid.SetRow(taxDetailsLabel, 0);
            taxDetailsLabel.SetBinding(VisualElement.IsVisibleProperty, "HasTaxRate");
            taxDetailsLabel.SetBinding(Label.TextProperty, "TaxDetails");
            contentLayout.Children.Add(taxDetailsLabel);

            var startTimeWarningLabel = new Label
            {
                FontFamily = Fonts.NunitoRegular,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.GreyTextColor2,
                VerticalOptions = LayoutOptions.Center
            };
            startTimeWarningLabel.SetBinding(Label.TextProperty, "StartTimeWarning");
            contentLayout.Children.Add(startTimeWarningLabel);

            // Payment
            var payGrid = new CTGrid();

            var payFrame = new CTFrame
            {
                Padding = new Thickness(12, 0),
                BackgroundColor = Colors.SplashScreenBlue,
                CornerRadius = 12,
                HeightRequest = 90,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            payFrame.SetBinding(VisualElement.IsVisibleProperty, "ProceedAvailable");
            var payFrameTap = new TapGestureRecognizer();
            payFrameTap.SetBinding(TapGestureRecognizer.CommandProperty, "PayReservationCommand");
            payFrame.GestureRecognizers.Add(payFrameTap);

            var payTitleLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            payTitleLabel.SetBinding(Label.TextProperty, "PayButtonTitle");
            payFrame.Content = payTitleLabel;
            payGrid.Children.Add(payFrame);

            var payButton = new CTButton();
            payButton.SetValue(Layout.PaddingProperty, new Thickness(12, 0));
            payButton.SetBinding(CTButton.CommandProperty, "PayReservationCommand");
            payButton.SetValue(Frame.CornerRadiusProperty, 12f);
            payButton.SetValue(VisualElement.HeightRequestProperty, 90d);
            payButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
            payButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProceedAvailable", converter: booleanNegationConverter));
            payButton.SetValue(VisualElement.OpacityProperty, 0.5);
            payButton.SetBinding(CTButton.TextProperty, Translate("Pay"));
            payButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            payGrid.Children.Add(payButton);
            contentLayout.Children.Add(payGrid);

            // Active passes
            var activePassesHeader = new StackLayout
            {
                HeightRequest = 150,
                Orientation = StackOrientation.Horizontal
            };
            var activePassesHeaderTap = new TapGestureRecognizer();
            activePassesHeaderTap.SetBinding(TapGestureRecognizer.CommandProperty, "InstantParkHistoryCommand");
            activePassesHeader.GestureRecognizers.Add(activePassesHeaderTap);

            var activePassesLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            activePassesLabel.SetBinding(Label.TextProperty, Translate("ActiveParkingPasses"));
            activePassesHeader.Children.Add(activePassesLabel);

            var viewHistoryLabel = new Label
            {
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            viewHistoryLabel.SetBinding(Label.TextProperty, Translate("ViewHistory"));
            activePassesHeader.Children.Add(viewHistoryLabel);
            contentLayout.Children.Add(activePassesHeader);

            var noActivePassesLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            noActivePassesLabel.SetBinding(Label.TextProperty, Translate("YouDontHaveAnyActiveParkingPasses"));

            list = new CollectionView
            {
                ItemTemplate = parkingPassTemplate,
                SelectionMode = SelectionMode.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                EmptyView = new Frame { Content = noActivePassesLabel }
            };
            list.SetBinding(ItemsView.ItemsSourceProperty, "ActiveParkingPasses");
            contentLayout.Children.Add(list);

            rootLayout.Children.Add(contentLayout);
            Content = rootLayout;
        }

        private static BindingBase Translate(string key)
        {
            // Passes a null service provider to StringExtension and returns the binding it
            // produces for that key, so callers can hand it straight to SetBinding.
            return ((IMarkupExtension<BindingBase>)new StringExtension { Key = key }).ProvideValue(null);
        }

        /// <summary>
        /// Supplies the creation callback behind ParkingPassTemplate, which the active passes list
        /// uses for each item.
        /// </summary>
        private sealed class ParkingPassTemplateLoader
        {
            internal object[] parentValues;
            internal InstantParkPage root;

            /// <summary>
            /// Builds a new row on every call, so rows never share controls. Its bindings resolve
            /// against whatever item the row is given.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rowLayout = new StackLayout { Margin = new Thickness(0, 10, 0, 0) };

                var passLayout = new CTStackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 8,
                    VerticalOptions = LayoutOptions.Start
                };
                var passLayoutTap = new TapGestureRecognizer();
                // TappedCommand is looked up on the pass item, not on the page.
                passLayoutTap.SetBinding(TapGestureRecognizer.CommandProperty, "TappedCommand");
                passLayout.GestureRecognizers.Add(passLayoutTap);

                var iconGrid = new CTGrid();
                // The fixed 56 by 38 cell holds a 38 by 38 frame with radius 19, which is half its
                // side, so the icon sits in a circle.
                iconGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56) });
                iconGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(38) });
                iconGrid.Children.Add(new CTFrame
                {
                    BackgroundColor = Colors.GreyBlue,
                    CornerRadius = 19,
                    HeightRequest = 38,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 38,
                    Content = new CTImage
                    {
                        Source = Images.ParkingListCellIcon14,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        TintColor = Colors.GreyTextColor2
                    }
                });
                passLayout.Children.Add(iconGrid);

                var detailsGrid = new CTGrid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                // The 0.9 to 0.1 star split gives the text 270 and the receipt icon 30 of a 300
                // wide grid.
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var textLayout = new CTStackLayout();
                Grid.SetColumn(textLayout, 0);

                var headerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 4
                };
                // FillAndExpand with tail truncation lets a long booked time shorten instead of
                // pushing the sector badge out of the row.
                var timeBookedLabel = new Label
                {
                    FontFamily = Fonts.NunitoBold,
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = Colors.DarkBlueTextColor,
                    VerticalOptions = LayoutOptions.Center
                };
                timeBookedLabel.SetBinding(Label.TextProperty, "TimeBooked");
                headerLayout.Children.Add(timeBookedLabel);

                var sectorLabel = new Label
                {
                    FontFamily = Fonts.NunitoBold,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = Colors.DarkBlueTextColor,
                    VerticalTextAlignment = TextAlignment.Center
                };
                sectorLabel.SetBinding(Label.TextProperty, "Sector");
                // A height of 28 with radius 14 gives the sector badge fully rounded ends.
                headerLayout.Children.Add(new CTFrame
                {
                    Padding = new Thickness(7, 0),
                    BackgroundColor = Colors.CasaGreen,
                    CornerRadius = 14,
                    HeightRequest = 28,
                    HorizontalOptions = LayoutOptions.End,
                    Content = sectorLabel
                });
                textLayout.Children.Add(headerLayout);

                var registrationPriceLabel = new Label
                {
                    Margin = new Thickness(0, 4),
                    FontFamily = Fonts.NunitoRegular,
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center
                };
                registrationPriceLabel.SetBinding(Label.TextProperty, "RegistrationPrice");
                textLayout.Children.Add(registrationPriceLabel);
                detailsGrid.Children.Add(textLayout);

                var receiptImage = new Image
                {
                    Margin = new Thickness(0, 0, 2, 0),
                    HeightRequest = 14,
                    HorizontalOptions = LayoutOptions.End,
                    Source = Images.BookmarksDocument14,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 14
                };
                Grid.SetColumn(receiptImage, 1);
                detailsGrid.Children.Add(receiptImage);
                passLayout.Children.Add(detailsGrid);

                rowLayout.Children.Add(passLayout);
                // Adds a divider line under every pass row.
                rowLayout.Children.Add(new BoxView { Margin = new Thickness(0, 10, 0, 0), HeightRequest = 1, Color = Color.LightGray });
                return rowLayout;
            }
        }

        /// <summary>
        /// Supplies the creation callback behind SelectedVehicleTemplate, which the selected
        /// vehicles strip uses for each item.
        /// </summary>
        private sealed class SelectedVehicleTemplateLoader
        {
            internal object[] parentValues;
            internal InstantParkPage root;

            internal object LoadDataTemplate()
            {
                // Calls the page's LoadDataTemplate and returns the view made by CreateContent on
                // the template it returns.
                return root.LoadDataTemplate().CreateContent();
            }
        }
    }
}
