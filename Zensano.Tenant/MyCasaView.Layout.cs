/*
 * Builds this view's interface in code: a white, scrollable vertical stack of tall rounded cards.
 * Tappable feature cards bind their tap to a command path and their texts to string keys, and each
 * shows a gradient, a faded image and a circular arrow button. Two "coming soon" cards only show a
 * title and a notice. The parking, events and ButterflyMX cards each sit in a CTGrid whose
 * IsVisible binds to a flag, so the view model can hide them. All bindings resolve against the
 * view's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zensano.Tenant;

namespace Zensano.Tenant
{
    public partial class MyCasaView : BindableContentView<Zensano.Tenant.MyCasaViewModel>
    {
        /// <summary>
        /// Shared middle and end stops for every gradient CreateGradientFrame makes; only the first
        /// stop differs per card.
        /// </summary>
        private static readonly Color GradientMiddleColor = new Color(0.13725490868091583, 0.45098039507865906, 0.45098039507865906, 1.0);
        private static readonly Color GradientEndColor = new Color(0.10588235408067703, 0.10196078568696976, 0.34117648005485535, 1.0);

        /// <summary>
        /// Cards appear top to bottom in the order they are added to body, so reordering the Add
        /// calls reorders the screen.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Colors.White;

            var body = new StackLayout
            {
                Margin = new Thickness(20.0, 5.0, 20.0, 10.0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 18.0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            body.Children.Add(CreateFeatureCard("MyLeaseCommand", Images.MyLease, "MyLease", "MyLeaseDescription",
                CreateArrowFrame(true, LayoutOptions.EndAndExpand)));

            var parkingGrid = new CTGrid();
            parkingGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTenantParkingEnabled"));
            parkingGrid.Children.Add(CreateFeatureCard("InstantParkCommand", Images.InstantPark, "InstantPark", "ParkAndPayEasily",
                CreateArrowFrame(true, LayoutOptions.EndAndExpand)));
            body.Children.Add(parkingGrid);

            var eventsGrid = new CTGrid();
            eventsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEventsEnabled"));
            eventsGrid.Children.Add(CreateFeatureCard("EventsCommand", Images.Events, "Events", "EventsDescription",
                CreateArrowFrame(true, LayoutOptions.EndAndExpand)));
            body.Children.Add(eventsGrid);

            body.Children.Add(CreateFeatureCard("MyServicesDisclaimerCommand", Images.MyServices, "StoreAndServices", "StoreAndServicesDescriptions",
                CreateArrowFrame(false, LayoutOptions.CenterAndExpand)));

            var butterflyMXGrid = new CTGrid();
            butterflyMXGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsButterflyMXEnabled"));
            butterflyMXGrid.Children.Add(CreateFeatureCard("BMXCommand", Images.ButterflyMXMyCasa, "ButterflyMXTitle", "ButterflyMXDescription",
                CreateArrowFrame(true, LayoutOptions.EndAndExpand)));
            body.Children.Add(butterflyMXGrid);

            body.Children.Add(CreateComingSoonCard(Images.Amenities, "Amenities"));
            body.Children.Add(CreateComingSoonCard(Images.ReferAFriend, "ReferAFriend"));

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = body
            };

            Content = scrollView;
        }

        /// <summary>
        /// Zero margin and padding let each card's grid fill right up to the 24-unit rounded
        /// corners.
        /// </summary>
        private static CTFrame CreateCardFrame()
        {
            var card = new CTFrame
            {
                Margin = new Thickness(0.0),
                Padding = new Thickness(0.0)
            };
            card.SetValue(CTFrame.CornerRadiusProperty, 24f);
            card.SetValue(CTFrame.HasShadowProperty, false);
            return card;
        }

        /// <summary>
        /// The grid has no rows or columns, so every child shares one cell and later children draw
        /// on top: the full-opacity gradient, then the image at half opacity, then a row holding
        /// the texts and the arrow.
        /// </summary>
        private static CTFrame CreateFeatureCard(string commandPath, string imageSource, string titleKey, string descriptionKey, Frame arrowFrame)
        {
            var card = CreateCardFrame();

            var tap = new TapGestureRecognizer();
            // commandPath is a binding path, not a command, so the command is looked up on the
            // binding context at runtime.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
            card.GestureRecognizers.Add(tap);

            var grid = new Grid { HeightRequest = 170.0 };
            grid.Children.Add(CreateGradientFrame(Color.White, 1.0, 0.0));
            grid.Children.Add(CreateBackgroundImage(imageSource, 0.5));

            var texts = new StackLayout { Spacing = 0.0 };
            texts.Children.Add(CreateLabel(Fonts.NunitoBold, 24.0, titleKey, Color.White));
            texts.Children.Add(CreateLabel(Fonts.NunitoRegular, 12.0, descriptionKey, Color.White));

            var row = new StackLayout
            {
                Margin = new Thickness(20.0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            row.Children.Add(texts);
            row.Children.Add(arrowFrame);
            grid.Children.Add(row);

            card.Content = grid;
            return card;
        }

        /// <summary>
        /// This card has no gesture recognizer, so tapping it does nothing; its texts are centred
        /// over the faded background.
        /// </summary>
        private static CTFrame CreateComingSoonCard(string imageSource, string titleKey)
        {
            var card = CreateCardFrame();

            var grid = new Grid { HeightRequest = 170.0 };
            // A rotation of 180 flips the gradient so AliceBlue ends up at the bottom; opacity 0.5
            // and an image at 0.2 make this card look dimmer than the feature cards.
            grid.Children.Add(CreateGradientFrame(Color.AliceBlue, 0.5, 180.0));
            grid.Children.Add(CreateBackgroundImage(imageSource, 0.2));

            var texts = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0.0,
                VerticalOptions = LayoutOptions.Center
            };

            var title = CreateLabel(Fonts.NunitoBold, 28.0, titleKey, Colors.ResetPINTextColor);
            title.HeightRequest = 35.0;
            title.HorizontalOptions = LayoutOptions.Center;
            texts.Children.Add(title);

            var comingSoon = CreateLabel(Fonts.NunitoRegular, 18.0, "ComingSoon", Colors.ResetPINTextColor);
            comingSoon.HeightRequest = 25.0;
            comingSoon.HorizontalOptions = LayoutOptions.Center;
            texts.Children.Add(comingSoon);

            grid.Children.Add(texts);

            card.Content = grid;
            return card;
        }

        private static Frame CreateGradientFrame(Color firstStopColor, double opacity, double rotation)
        {
            // Start (0,0) and end (0,1) make the gradient run top to bottom: the first colour at
            // the top, the middle colour halfway down and the end colour at the bottom.
            var brush = new LinearGradientBrush
            {
                StartPoint = new Point(0.0, 0.0),
                EndPoint = new Point(0.0, 1.0)
            };
            brush.GradientStops.Add(new GradientStop { Offset = 0f, Color = firstStopColor });
            brush.GradientStops.Add(new GradientStop { Offset = 0.5f, Color = GradientMiddleColor });
            brush.GradientStops.Add(new GradientStop { Offset = 1f, Color = GradientEndColor });

            return new Frame
            {
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = opacity,
                Rotation = rotation,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Background = brush
            };
        }

        private static Image CreateBackgroundImage(string source, double opacity)
        {
            return new Image
            {
                Aspect = Aspect.AspectFill,
                Opacity = opacity,
                Source = source
            };
        }

        private static Label CreateLabel(string fontFamily, double fontSize, string key, Color textColor)
        {
            var label = new Label
            {
                FontFamily = fontFamily,
                FontSize = fontSize,
                TextColor = textColor
            };
            // ProvideValue gives a BindingBase for the key, which then drives Label.Text; null is
            // passed as the service provider.
            var text = (IMarkupExtension<BindingBase>)new StringExtension { Key = key };
            label.SetBinding(Label.TextProperty, text.ProvideValue(null));
            return label;
        }

        private static Frame CreateArrowFrame(bool withMinimumSize, LayoutOptions verticalOptions)
        {
            var arrow = new CTImage
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = Images.MyCasaArrowRight,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 18.0
            };
            arrow.SetValue(CTImage.TintColorProperty, Color.Black);

            // A 34 by 34 frame with corner radius 17, half its side, renders as a circle.
            var frame = new Frame
            {
                Padding = new Thickness(0.0),
                BackgroundColor = Colors.Green,
                CornerRadius = 17f,
                HasShadow = false,
                HeightRequest = 34.0,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = verticalOptions,
                WidthRequest = 34.0,
                Content = arrow
            };
            // Minimum requests equal to the size stop the layout from shrinking the button below
            // 34 units.
            if (withMinimumSize)
            {
                frame.MinimumHeightRequest = 34.0;
                frame.MinimumWidthRequest = 34.0;
            }
            return frame;
        }
    }
}
