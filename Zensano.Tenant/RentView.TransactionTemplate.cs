/*
 * Builds the row view for the rent list. A 45-unit grid holds a bound name label, a rounded cost
 * badge, and a 1-unit divider along its bottom edge. The DataTemplate calls the factory for each
 * row, and the bindings read Name, Cost and IsPayment from the row's item.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class RentView : BindableContentView<RentViewModel>
    {
        private DataTemplate CreateRentItemTemplate()
        {
            // The factory overload runs CreateRentItemView for each realized row, so rows never
            // share view instances.
            return new DataTemplate(CreateRentItemView);
        }

        private object CreateRentItemView()
        {
            var root = new CTGrid
            {
                Margin = new Thickness(30, 0),
                Padding = new Thickness(20, 10),
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            // There is one fixed-height row. Both the content grid and the divider sit in row 0.
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });

            var content = new CTGrid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(content, 0);
            // The first column is a 0.5-unit absolute width, and the star column takes all
            // remaining width.
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5) });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            var nameLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            // The name label and the cost frame both sit in column 1. Start versus End alignment
            // keeps them on opposite sides.
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            content.Children.Add(nameLabel);

            var costFrame = new CTFrame
            {
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(costFrame, 1);
            costFrame.SetValue(CTFrame.MarginProperty, new Thickness(0));
            costFrame.SetValue(CTFrame.PaddingProperty, new Thickness(8, 0));
            // The badge colour comes from the boolean IsPayment, passed through the converter
            // found under that key.
            costFrame.SetBinding(CTFrame.BackgroundColorProperty,
                new Binding("IsPayment", converter: FindConverter("BooleanAmountTextColorConverter")));
            costFrame.SetValue(CTFrame.CornerRadiusProperty, 16f);
            costFrame.SetValue(CTFrame.HasShadowProperty, false);

            var costLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.End,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(costLabel, 2);
            costLabel.SetBinding(Label.TextProperty, "Cost");
            costFrame.Content = costLabel;
            content.Children.Add(costFrame);

            root.Children.Add(content);

            var divider = new BoxView
            {
                Margin = new Thickness(16, 0),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End,
                Color = Colors.Border
            };
            // The divider has no row set, so it shares row 0. End alignment pins it to the bottom
            // of the 45-unit row.
            root.Children.Add(divider);

            return root;
        }
    }
}
