/*
 * Builds the item template for a selected vehicle: each item is a rounded grey-blue card showing
 * the item's bound description, and a tap anywhere on the card runs the item's DescriptionTapped
 * command.
 */
using Autofac;

using CreditCardValidator;

using Microsoft.AppCenter.Crashes;

using Switch;

using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Controls;
using Xamarin.Plugin.Calendar.Models;

using Plugin.XamarinFormsSaveOpenPDFPackage;

namespace Zensano.Tenant
{
    public partial class InstantParkPage : BindableNavigablePage<InstantParkViewModel>
    {
        DataTemplate LoadDataTemplate()
        {
            // The factory runs once per created item, so each item gets its own grid, frame and
            // label bound to its own context.
            return new DataTemplate(() =>
            {
                // Card
                CTGrid grid = new CTGrid
                {
                    Margin = new Thickness(left: 8, top: 0, right: 0, bottom: 0)
                };

                CTFrame frame = new CTFrame
                {
                    BackgroundColor = Colors.GreyBlue,
                    CornerRadius = 16,
                    VerticalOptions = LayoutOptions.Center
                };

                // Description tap detector

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // The binding has no explicit source, so it resolves against the item's
                // BindingContext rather than the page view model.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BindableVehicle.DescriptionTapped));
                // The recognizer sits on the frame rather than the label, so taps on the card's
                // rounded area outside the text also count.
                frame.GestureRecognizers.Add(tapGestureRecognizer);


                Label descriptionLabel = new Label
                {
                    Padding = new Thickness(16, 8),
                    FontFamily = Fonts.NunitoRegular,
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Start,
                };
                descriptionLabel.SetBinding(Label.TextProperty, nameof(BindableVehicle.Description));
                descriptionLabel.TextColor = Colors.DarkBlueTextColor;
                descriptionLabel.VerticalOptions = LayoutOptions.Center;

                frame.Content = descriptionLabel;
                grid.Children.Add(frame);
                return grid;
            });
        }
    }
}
