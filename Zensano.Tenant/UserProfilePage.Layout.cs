/*
 * Builds the profile page's view tree in code: a scrolling stack of tappable menu rows and a
 * footer with support and version text. Each row comes from CreateMenuItem, given an icon from
 * CreateIcon, a text key and a command path. Commands, labels and visibility bind by path to the
 * page's binding context, so the bound view model drives them.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile), DesignTimeVisible(false)]
    public partial class UserProfilePage : BindableNavigablePage<UserProfileViewModel>
    {
        /// <summary>
        /// The footer uses EndAndExpand so it sits at the bottom when the rows don't fill the
        /// screen.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.White;

            var menu = new StackLayout
            {
                Margin = new Thickness(25, 40, 25, 10),
                BackgroundColor = Color.Transparent,
                Spacing = 32
            };

            menu.Children.Add(CreateMenuItem(CreateIcon(Images.GreyAvatar24, Colors.FormBorderGrey), "EditPersonalData", "EditPersonalDataCommand"));
            menu.Children.Add(CreateMenuItem(CreateIcon(Images.GreyNail24, Colors.FormBorderGrey), "Property", "MyPropertiesCommand"));

            var vehicleIcon = CreateIcon(Images.CarGray16, Colors.FormBorderGrey);
            vehicleIcon.HeightRequest = 24;
            vehicleIcon.WidthRequest = 24;
            var vehicles = CreateMenuItem(vehicleIcon, "MyVehicles", "MyVehiclesCommand");
            vehicles.SetBinding(IsVisibleProperty, "IsTenantParkingEnabled");
            menu.Children.Add(vehicles);

            var paymentIcon = new Image
            {
                HeightRequest = 26,
                WidthRequest = 26,
                Source = Images.CreditCardOutline24
            };
            var payment = CreateMenuItem(paymentIcon, "PaymentDetails", "ParkingPaymentDetailsCommand", 22);
            payment.SetBinding(IsVisibleProperty, "IsTenantParkingEnabled");
            menu.Children.Add(payment);

            menu.Children.Add(CreateMenuItem(CreateIcon(Images.GreyBell24, Colors.FormBorderGrey), "Notifications", "NotificationsCommand"));
            menu.Children.Add(CreateMenuItem(CreateIcon(Images.LanguageIcon24, Colors.FormBorderGrey), "LanguageSettings", "LanguageSettingsCommand"));
            menu.Children.Add(CreateMenuItem(CreateIcon(Images.IconLock18, Colors.FormBorderGrey), "Permissions", "EditPermissionsCommand"));
            menu.Children.Add(CreateMenuItem(CreateIcon(Images.GreyResetPinIcon24, Colors.FormBorderGrey), "ResetPIN", "ResetPinCommand"));
            menu.Children.Add(CreateMenuItem(CreateIcon(Images.LogOutUserIcon, Colors.FormBorderGrey), "Logout", "LogOutCommand"));

            var testPage = CreateMenuItem(CreateIcon(Images.Cogwheel18, Colors.Gray), "TestPAGE", "TestPageCommand");
            testPage.SetBinding(IsEnabledProperty, "IsAppInDebugMode");
            testPage.SetBinding(IsVisibleProperty, "IsAppInDebugMode");
            menu.Children.Add(testPage);

            var footer = new CTStackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            var supportLabel = new Label
            {
                Margin = new Thickness(0, 10),
                FontFamily = Fonts.NunitoRegular,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Colors.GreyTextColor2,
                VerticalTextAlignment = TextAlignment.Center
            };
            supportLabel.SetBinding(Label.TextProperty, "SupportText");
            footer.Children.Add(supportLabel);

            var versionLabel = new Label
            {
                Margin = new Thickness(10),
                FontFamily = Fonts.NunitoRegular,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                Text = Strings.VersionInfo,
                TextColor = Colors.GreyTextColor2,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            footer.Children.Add(versionLabel);

            menu.Children.Add(footer);

            Content = new ScrollView
            {
                Content = menu
            };
        }

        private static Image CreateIcon(string source, Color tint)
        {
            var icon = new CTImage
            {
                Source = source
            };
            icon.SetValue(CTImage.TintColorProperty, tint);
            return icon;
        }

        private static CTFrame CreateMenuItem(View icon, string textKey, string commandPath, double labelMargin = 24)
        {
            var frame = new CTFrame();
            // Zero padding leaves spacing to the menu's Spacing of 32 and the label margin.
            frame.SetValue(CTFrame.PaddingProperty, new Thickness(0));
            frame.SetValue(CTFrame.HasShadowProperty, false);

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            frame.GestureRecognizers.Add(tap);

            var grid = new CTGrid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The star column takes the leftover width, letting the End-aligned arrow reach the
            // right edge.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var label = new Label
            {
                Margin = new Thickness(labelMargin, 0, 0, 0),
                FontSize = 16,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(label, 1);
            // The payment row passes 22 for its 26-wide icon, so its text starts at 48 like the 24
            // + 24 default rows.
            label.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new StringExtension { Key = textKey }).ProvideValue(null));
            grid.Children.Add(label);

            var arrow = new CTImage
            {
                HorizontalOptions = LayoutOptions.End,
                Source = Images.DarkBlueRightArrow
            };
            Grid.SetColumn(arrow, 2);
            grid.Children.Add(arrow);

            frame.Content = grid;
            return frame;
        }
    }
}
