/*
 * Builds in code the list cell for one event on the events page: a grid of four columns and five
 * rows holding a rounded thumbnail with an occupancy label on top of it, a title row with
 * age-limit and announcement badges, date, location and guests rows, and a right arrow, followed
 * by a thin separator line. Text, visibility and colours come from bindings on the cell's own
 * binding context. A tap on the grid runs a command taken from the element named "this". Styles,
 * converters and that element are looked up through the objects in parentValues, so it must be set
 * before LoadDataTemplate runs.
 */
#pragma warning disable 1591

using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Zensano.Tenant {
    
    
    /// <summary>
    /// EventsPage
    /// </summary>
    public partial class EventsPage : BindableNavigablePage<EventsViewModel> {
        
        private sealed partial class EventTemplateLoader {
            
            /// <summary>
            /// Objects searched in array order for name scopes and resources. The first match wins,
            /// so earlier entries take precedence over later ones and over application resources.
            /// </summary>
            internal object[] parentValues;
            
            /// <summary>
            /// Each call builds a new tree of controls, so every row gets its own instances, and
            /// returns it as a ViewCell typed as object.
            /// </summary>
            internal object LoadDataTemplate() {
                var eventGrid = new Grid {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // Columns: 65 for the thumbnail, Auto for the icons (as wide as the widest icon),
                // Star for the text (takes the remaining width), and 10 for the arrow.
                eventGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
                eventGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                eventGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                eventGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
                // Rows: 30 for the title, then 20 each for date, location and guests, and a Star
                // row that takes whatever height is left. The fixed rows add up to 90.
                eventGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                eventGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                eventGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                eventGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                eventGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var tapGesture = new TapGestureRecognizer();
                // The path starts at the named element rather than at the row's item. The command
                // is therefore read from that element's BindingContext, while the parameter below
                // still comes from the row.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedEventCommand", source: FindByName("this")));
                // Binds to the row's own context, so the command receives the EventId of the
                // tapped event.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("EventId"));
                eventGrid.GestureRecognizers.Add(tapGesture);

                var arrowImage = new CTImage {
                    Margin = new Thickness(0, 15, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Source = Images.DarkBlueRightArrow
                };
                // The arrow spans all five rows of the last, 10-wide column. Its top margin of 15
                // lowers it within the centred space.
                Grid.SetColumn(arrowImage, 3);
                Grid.SetRow(arrowImage, 0);
                Grid.SetRowSpan(arrowImage, 5);
                eventGrid.Children.Add(arrowImage);

                var thumbnailFrame = new Frame {
                    HasShadow = false,
                    Padding = new Thickness(0),
                    CornerRadius = 6f,
                    HeightRequest = 85,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Spans all five rows of column 0. The background colour is derived from
                // IsAdmissionOpen by the converter looked up by key.
                Grid.SetColumn(thumbnailFrame, 0);
                Grid.SetRow(thumbnailFrame, 0);
                Grid.SetRowSpan(thumbnailFrame, 5);
                thumbnailFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsAdmissionOpen", converter: (IValueConverter)FindResource("BooleanToColorFrameAllowedGuestsConverter")));

                // The image frame and the occupancy label share this grid's single cell.
                // EndAndExpand therefore puts the white label over the bottom of the 65-high
                // image.
                var thumbnailGrid = new Grid {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var thumbnailImage = new CTImage {
                    HeightRequest = 65,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = Color.AliceBlue,
                    Aspect = Aspect.Fill
                };
                thumbnailImage.SetBinding(Image.SourceProperty, new Binding("Thumbnail"));

                var thumbnailImageFrame = new CTFrame();
                // The radius of 6 matches the outer frame's CornerRadius, so the image corners
                // follow the frame's rounded edge.
                thumbnailImageFrame.SetValue(CTFrame.CornerRadiusProperty, 6f);
                thumbnailImageFrame.Content = thumbnailImage;
                thumbnailGrid.Children.Add(thumbnailImageFrame);

                var occupancyLabel = new Label {
                    Margin = new Thickness(0, 0, 0, 1),
                    FontSize = 12,
                    FontFamily = Fonts.NunitoBold,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.White
                };
                occupancyLabel.SetBinding(Label.TextProperty, new Binding("Occupancy"));
                thumbnailGrid.Children.Add(occupancyLabel);

                thumbnailFrame.Content = thumbnailGrid;
                eventGrid.Children.Add(thumbnailFrame);

                var titleLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Starts at the icon column and spans three columns, through the arrow column, so
                // the title row can use the full width beside the thumbnail.
                Grid.SetColumn(titleLayout, 1);
                Grid.SetRow(titleLayout, 0);
                Grid.SetColumnSpan(titleLayout, 3);

                var titleLabel = new Label {
                    Style = (Style)FindResource("EventsText"),
                    Margin = new Thickness(10, 8, 0, 0),
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    FontFamily = Fonts.NunitoBold,
                    TextColor = Colors.DarkBlueTextColor
                };
                titleLabel.SetBinding(Label.TextProperty, new Binding("EventTitle"));
                titleLayout.Children.Add(titleLabel);

                var ageLimitFrame = new CTFrame {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                // The frame is 20 by 20 with a corner radius of 10, half its side, so it draws as
                // a filled circle. It shows only while IsAgeLimit is true.
                ageLimitFrame.SetValue(CTFrame.MarginProperty, new Thickness(0, 7, 2, 0));
                ageLimitFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAgeLimit"));
                ageLimitFrame.SetValue(CTFrame.HasShadowProperty, false);
                ageLimitFrame.SetValue(CTFrame.PaddingProperty, new Thickness(0));
                ageLimitFrame.SetValue(CTFrame.CornerRadiusProperty, 10f);
                ageLimitFrame.SetValue(CTFrame.BackgroundColorProperty, Colors.SplashScreenBlue);

                var ageLimitLabel = new Label {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0, 1, 0, 0),
                    TextColor = Color.White,
                    FontFamily = Fonts.NunitoBold,
                    FontSize = 9
                };
                // The format appends a plus sign, for example AgeLimit 18 shows as "18+".
                ageLimitLabel.SetBinding(Label.TextProperty, new Binding("AgeLimit", stringFormat: "{0}+"));
                ageLimitFrame.Content = ageLimitLabel;
                titleLayout.Children.Add(ageLimitFrame);

                var announcementImage = new CTImage {
                    Margin = new Thickness(0, 7, 2, 0),
                    Source = Images.AnnouncementsIcon,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // StartAndExpand lets this last child take the spare horizontal space, which keeps
                // the title and badges packed to the left.
                announcementImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewOrChangedEvent"));
                titleLayout.Children.Add(announcementImage);

                eventGrid.Children.Add(titleLayout);

                var dateIcon = new CTImage {
                    Style = (Style)FindResource("EventsTextIcon"),
                    Source = Images.TaskIcon
                };
                // The icons go in the Auto column 1 and their texts in the Star column 2. Date,
                // location and guests use rows 1, 2 and 3.
                Grid.SetColumn(dateIcon, 1);
                Grid.SetRow(dateIcon, 1);
                eventGrid.Children.Add(dateIcon);

                var dateLabel = new Label {
                    Style = (Style)FindResource("EventsText")
                };
                Grid.SetColumn(dateLabel, 2);
                Grid.SetRow(dateLabel, 1);
                dateLabel.SetBinding(Label.TextProperty, new Binding("EventDate"));
                eventGrid.Children.Add(dateLabel);

                var locationIcon = new CTImage {
                    Style = (Style)FindResource("EventsTextIcon"),
                    Source = Images.PropertyIcon
                };
                Grid.SetColumn(locationIcon, 1);
                Grid.SetRow(locationIcon, 2);
                eventGrid.Children.Add(locationIcon);

                var locationLabel = new Label {
                    Style = (Style)FindResource("EventsText")
                };
                Grid.SetColumn(locationLabel, 2);
                Grid.SetRow(locationLabel, 2);
                locationLabel.SetBinding(Label.TextProperty, new Binding("EventLocation"));
                eventGrid.Children.Add(locationLabel);

                var guestsIcon = new CTImage {
                    Style = (Style)FindResource("EventsTextIcon"),
                    Source = Images.UserIcon
                };
                Grid.SetColumn(guestsIcon, 1);
                Grid.SetRow(guestsIcon, 3);
                // The icon and the label both bind IsGuestsAllowed, so they hide together. Row 3
                // keeps its fixed 20 height even when both are hidden.
                guestsIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsGuestsAllowed"));
                eventGrid.Children.Add(guestsIcon);

                var guestsLabel = new Label {
                    Style = (Style)FindResource("EventsText")
                };
                Grid.SetColumn(guestsLabel, 2);
                Grid.SetRow(guestsLabel, 3);
                guestsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsGuestsAllowed"));
                guestsLabel.SetBinding(Label.TextProperty, new Binding("GuestsAllowed"));
                eventGrid.Children.Add(guestsLabel);

                var separator = new BoxView {
                    BackgroundColor = Color.LightGray,
                    VerticalOptions = LayoutOptions.End,
                    HeightRequest = 1
                };

                // Stacks the grid above the 1-high separator, so the line sits under each event.
                var layout = new StackLayout();
                layout.Children.Add(eventGrid);
                layout.Children.Add(separator);

                // A fixed cell height of 115 for every event row.
                return new ViewCell {
                    Height = 115,
                    View = layout
                };
            }

            /// <summary>
            /// Walks the BindableObject entries of parentValues and asks each one's name scope for
            /// the name. The ?. skips objects that have no scope. The first hit is returned, and
            /// null is returned if nothing matches.
            /// </summary>
            private object FindByName(string name) {
                foreach (var parent in parentValues.OfType<BindableObject>()) {
                    var found = NameScope.GetNameScope(parent)?.FindByName(name);
                    if (found != null)
                        return found;
                }
                return null;
            }

            /// <summary>
            /// Checks the Resources of each VisualElement entry in order, then the current
            /// application's resources. It returns null when the key is absent everywhere, so a
            /// caller's cast then yields a null style or converter.
            /// </summary>
            private object FindResource(string key) {
                foreach (var parent in parentValues.OfType<VisualElement>()) {
                    if (parent.Resources != null && parent.Resources.TryGetValue(key, out var value))
                        return value;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
