/*
 * Builds the item template for a list of time-of-day choices on the maintenance request page. Each
 * item is a row holding a round checkbox image, bound to the item's IsSelected, and a label bound
 * to UppercaseName. Tapping the row runs the page view model's TimeOfDayCommand with the item's
 * Abrv as its parameter.
 */
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class MaintenanceNewRequestPage : BindableNavigablePage<MaintenanceNewRequestViewModel>
    {
        private DataTemplate CreateTimeOfDayItemTemplate() => new DataTemplate(() =>
        {
            // The converter is looked up in the page's resources first, then in the application's
            // resources.
            var checkboxConverter = Resources.TryGetValue("CheckboxImageSource", out var resource)
                ? resource
                : Application.Current.Resources["CheckboxImageSource"];

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The source is the page itself because each item's BindingContext is the list item,
            // so the path goes through the page's BindingContext to reach the command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TimeOfDayCommand", source: this));
            // Abrv is read from the tapped item, telling the command which choice was tapped.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Abrv"));

            var checkboxImage = new CTImage
            {
                HeightRequest = 26d,
                WidthRequest = 26d
            };
            // The converter maps the boolean IsSelected to the checked or unchecked image.
            checkboxImage.SetBinding(Image.SourceProperty, new Binding("IsSelected", converter: (IValueConverter)checkboxConverter));

            // A corner radius of 13 on a 26 by 26 frame makes the frame a circle.
            var checkboxFrame = new CTFrame
            {
                BackgroundColor = Colors.White,
                CornerRadius = 13f,
                HeightRequest = 26d,
                WidthRequest = 26d,
                Content = checkboxImage
            };
            Grid.SetColumn(checkboxFrame, 0);

            var nameLabel = new Label
            {
                Margin = new Thickness(8d, 0d, 0d, 0d),
                FontFamily = Fonts.NunitoRegular,
                FontSize = 12.5d,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Colors.TextGrey,
                VerticalOptions = LayoutOptions.Center
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("UppercaseName"));
            Grid.SetColumn(nameLabel, 1);

            var itemGrid = new CTGrid
            {
                Margin = new Thickness(0d, 0d, 0d, 8d)
            };
            // The 26-wide first column fits the checkbox, and the star column gives the label the
            // rest of the width.
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(26d) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The gesture sits on the whole grid, so a tap on either the checkbox or the label
            // triggers the command.
            itemGrid.GestureRecognizers.Add(tapGesture);
            itemGrid.Children.Add(checkboxFrame);
            itemGrid.Children.Add(nameLabel);

            var itemLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            itemLayout.Children.Add(itemGrid);
            return itemLayout;
        });
    }
}
