/*
 * Builds, in code, the visual tree for one rent payment row and binds it to the row item's Month,
 * Amount and IsPaid values. LoadDataTemplate nests a month stack and a rounded amount frame inside
 * a three-column grid. It lays a bottom separator line and a tap gesture over that grid and
 * returns the result inside a shadowless frame. FindConverter supplies the converters for the two
 * IsPaid bindings, searching the view's resources before the application's, so those converters
 * must be registered under the expected keys before the template is built.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// The rent payment summary row shown in lists of payments.
    /// </summary>
    public partial class RentView : BindableContentView<RentViewModel>
    {
        /// <summary>
        /// Builds the displayed data template.
        /// </summary>
        /// <returns>The template.</returns>
        private object LoadDataTemplate()
        {
            var tapGesture = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // The command path is resolved against this view's BindingContext because the source
            // is this, so the command comes from the view's own model. The parameter binding on
            // the next line has no source, so it resolves to the row's inherited binding context
            // and passes the tapped item to the command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RentTappedCommand", source: this));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var monthLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            monthLabel.SetBinding(Label.TextProperty, new Binding("Month"));

            var unpaidImage = new CachedImage
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = Images.RentDetail12,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 12
            };
            // Visibility is IsPaid passed through the converter found under this key; if
            // FindConverter returns null, the binding applies IsPaid unconverted.
            unpaidImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPaid", converter: FindConverter("BooleanNegationConverter")));

            var monthStack = new StackLayout
            {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    monthLabel,
                    new Grid
                    {
                        VerticalOptions = LayoutOptions.Center,
                        RowDefinitions = { new RowDefinition { Height = new GridLength(26) } }
                    },
                    unpaidImage
                }
            };
            Grid.SetColumn(monthStack, 0);
            // Spanning the first two star columns gives the month stack 0.66 of the row width.
            // With 300 units left after the content grid's 26 units of horizontal padding, it gets
            // 198 and the amount column gets 102, because column spacing is zero.
            Grid.SetColumnSpan(monthStack, 2);

            var amountLabel = new Label
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontFamily = Fonts.NunitoBold,
                FontSize = 15,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            amountLabel.SetBinding(Label.TextProperty, new Binding("Amount"));

            var amountFrame = new CTFrame();
            Grid.SetColumn(amountFrame, 2);
            amountFrame.SetValue(CTFrame.MarginProperty, new Thickness(0));
            amountFrame.SetValue(CTFrame.PaddingProperty, new Thickness(8, 0));
            amountFrame.SetBinding(CTFrame.BackgroundColorProperty, new Binding("IsPaid", converter: FindConverter("BooleanAmountTextColorConverter")));
            // A corner radius of 16 on a frame requested at height 20 rounds both ends fully,
            // giving a pill whose background colour comes from the IsPaid converter above.
            amountFrame.SetValue(CTFrame.CornerRadiusProperty, 16f);
            amountFrame.SetValue(CTFrame.HasShadowProperty, false);
            amountFrame.HeightRequest = 20;
            amountFrame.HorizontalOptions = LayoutOptions.End;
            amountFrame.Content = amountLabel;

            var contentGrid = new CTGrid
            {
                Padding = new Thickness(14, 12, 12, 12),
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.56, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.10, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.34, GridUnitType.Star) }
                },
                Children =
                {
                    monthStack,
                    amountFrame
                }
            };

            // The content grid and the separator share this grid's single cell, so the separator,
            // aligned to the end vertically, overlays the bottom edge of the row. The tap
            // recognizer placed here makes the whole row respond to taps.
            var rowGrid = new CTGrid
            {
                Margin = new Thickness(10, 0),
                GestureRecognizers = { tapGesture },
                Children =
                {
                    contentGrid,
                    new BoxView
                    {
                        Margin = new Thickness(16, 0),
                        HeightRequest = 1,
                        VerticalOptions = LayoutOptions.End,
                        Color = Colors.Border
                    }
                }
            };

            var frame = new CTFrame();
            frame.SetValue(CTFrame.HasShadowProperty, false);
            frame.Content = rowGrid;
            return frame;
        }

        /// <summary>
        /// Looks up a value converter among the view's and the application's resources.
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns>The converter, or null when none is found.</returns>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var resource))
            {
                // A key that exists but holds something other than a converter yields null here,
                // and the application resources are then not searched.
                return resource as IValueConverter;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out resource))
            {
                return resource as IValueConverter;
            }

            return null;
        }
    }
}
