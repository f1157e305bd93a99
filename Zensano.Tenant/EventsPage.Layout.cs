/*
 * Builds the row template for the events list. Each row is a three-column, three-row grid: a title
 * with an optional age-limit badge, then date and location lines with icons, and an arrow on the
 * right. A thin separator follows, and the whole row is wrapped in a ViewCell. Tapping the grid
 * runs the page view model's SelectedEventCommand with the row's EventId as its parameter. The
 * styles are looked up by key in the page's Resources, so "EventsText" and "EventsTextIcon" must
 * be present when the template runs.
 */
using Zensano.Tenant.Domain;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class EventsPage : BindableNavigablePage<EventsViewModel>
    {
        /// <summary>
        /// The factory runs for each cell the list creates, so every row gets its own views,
        /// bindings and tap recognizer.
        /// </summary>
        DataTemplate LoadDataTemplate() => new DataTemplate(() =>
        {
            /////////////Grid
            ///
            ColumnDefinition columnDefStart = new ColumnDefinition { Width = GridLength.Auto };
            // Column 0 sizes to the icons, column 1 takes the remaining width for text, and column
            // 2 is a fixed 10 units for the arrow.
            ColumnDefinition columnDefCenter = new ColumnDefinition { Width = GridLength.Star };
            ColumnDefinition columnDefEnd = new ColumnDefinition { Width = 10 };

            // The fixed row heights add up to 30 + 20 + 20 = 70 inside the grid's requested height
            // of 90.
            RowDefinition rowDef = new RowDefinition { Height = 30 };
            RowDefinition rowDef1 = new RowDefinition { Height = 20 };
            RowDefinition rowDef2 = new RowDefinition { Height = 20 };

            // The cell's BindingContext is the row item, not the view model, so the command is
            // reached through the page's own BindingContext.
            Binding tapBinding = new Binding
            {
                Source = this,
                Path = "BindingContext.SelectedEventCommand"
            };

            // No Source is set, so EventId resolves against the row item and identifies which
            // event was tapped.
            Binding parameterBinding = new Binding
            {
                Path = "EventId"
            };

            //contenedor
            Grid grid = new Grid
            {
                HeightRequest = 90,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            
            grid.ColumnDefinitions.Add(columnDefStart);
            grid.ColumnDefinitions.Add(columnDefCenter);
            grid.ColumnDefinitions.Add(columnDefEnd);

            grid.RowDefinitions.Add(rowDef);
            grid.RowDefinitions.Add(rowDef1);
            grid.RowDefinitions.Add(rowDef2);

            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, tapBinding);
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, parameterBinding);
            // The recognizer is attached to the grid only, so the separator below it does not
            // respond to taps.
            grid.GestureRecognizers.Add(tapGesture);

            Image arrow = new CTImage
            {
                Source = Images.DarkBlueRightArrow,
                Margin = new Thickness(0,15,0,0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            //Arrow
            Grid.SetColumn(arrow, 2);
            // The arrow spans all three rows in the narrow last column and is centered vertically
            // across the 70 units.
            Grid.SetRow(arrow, 0);
            Grid.SetRowSpan(arrow, 3);

            grid.Children.Add(arrow);

            //contenedor titulo, frame
            StackLayout contentTitle = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            //titulo eventos
            Label title = new Label
            {
                Style = (Style)Resources["EventsText"],
                Margin = new Thickness(10, 8, 0, 0),
                FontSize = 14,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = Fonts.NunitoBold,
                TextColor = Colors.DarkBlueTextColor
            };
            title.SetBinding(Label.TextProperty, "EventTitle");
            contentTitle.Children.Add(title);

            CTFrame frame = new CTFrame
			{
				Margin = new Thickness(0, 7, 2, 0),
				HasShadow = false,
				Padding = new Thickness(0),
				HeightRequest = 20,
				WidthRequest = 20,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				CornerRadius = 10,
				BackgroundColor = Colors.SplashScreenBlue
			};
            // The badge appears only when the item's IsAgeLimit is true.
            frame.SetBinding(VisualElement.IsVisibleProperty, "IsAgeLimit");

            //Label cantidad
            Label prtLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 1, 0, 0),
            };
            // For example, an AgeLimit of 18 is displayed as "18+".
            prtLabel.SetBinding(Label.TextProperty, new Binding{StringFormat = "{0}+", Path = "AgeLimit"});

            prtLabel.TextColor = Color.White;
            prtLabel.FontFamily = Fonts.NunitoBold;
            prtLabel.FontSize = 9;
            // The 20 by 20 frame with a corner radius of 10 draws the badge as a circle around the
            // number.
            frame.Content = prtLabel;
               
            contentTitle.Children.Add(frame);
            
            // Spanning two columns lets the title start above the icon column and run across the
            // text column.
            Grid.SetColumnSpan(contentTitle, 2);
            // This overload places the title container at column 0, row 0.
            grid.Children.Add(contentTitle, 0, 0);

            Image calendar = new CTImage
            {
                Source = Images.TaskIcon,
                Style = (Style)Resources["EventsTextIcon"]
            };
            // The calendar icon sits in column 0 of the second row, beside the date label.
            Grid.SetColumn(calendar, 0);
            Grid.SetRow(calendar, 1);
            
            grid.Children.Add(calendar);

            //Fecha del Evento
            Label DateEvents = new Label
            {
                Style = (Style)Resources["EventsText"]
            };
            Grid.SetColumn(DateEvents, 1);
            Grid.SetRow(DateEvents, 1);
            // EventDate is shown as provided by the item, since this binding has no StringFormat.
            DateEvents.SetBinding(Label.TextProperty, "EventDate");
            grid.Children.Add(DateEvents);
            
            // Image
            Image property = new CTImage
            {
                Source = Images.PropertyIcon,
                Style = (Style)Resources["EventsTextIcon"]
            };
            Grid.SetColumn(property, 0);
            Grid.SetRow(property, 2);
            
            grid.Children.Add(property);


            //Texto de la Propiedad y Ubicación
            Label Cost = new Label
            {
                Style = (Style)Resources["EventsText"]
            };
            // Despite its name, this label shows EventLocation in the third row, beside the
            // property icon.
            Grid.SetColumn(Cost, 1);
            Grid.SetRow(Cost, 2);
            Cost.SetBinding(Label.TextProperty, "EventLocation");
            grid.Children.Add(Cost);

            /////////////Separador
            ///
            BoxView boxView = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1
            };


            /////////////Contenedor
            ///
            StackLayout subContent = new StackLayout
            {
                Children =
                        {
                            grid, boxView
                        }
            };
            
            //////Celda
            ///
            ViewCell cell = new ViewCell
            {
                Height = 95,
                View = subContent
            };

            // The cell height of 95 covers the grid's requested 90 plus the 1-unit separator.
            return cell;
        });
    }
}
