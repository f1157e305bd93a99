/*
 * Wraps a CarouselView, with an indicator beneath it, in a reusable view that exposes bindable
 * items, position and indicator. A change to any of the three bindable properties pushes all three
 * into the inner carousel through UpdateCarousel. Each item is drawn as an image in a rounded
 * frame, bound to the item's ImageSource. Tapping the image opens the current item's WebsiteUrl
 * when it is an absolute URI. Items and position bind two-way, so a view model can drive the
 * slides by setting the position.
 */
using System;

using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// Image slider for RoverIo and community ads.
    /// </summary>
    public class RoverIoCarousel : ContentView
    {
        #region Fields
        /// <summary>
        /// Created once in the constructor. After that, only UpdateCarousel changes its items,
        /// position and indicator.
        /// </summary>
        private readonly CarouselView _carouselView;
        /// <summary>
        /// Defaults to null. Setting a new collection instance triggers UpdateCarousel, which
        /// assigns it as the carousel's ItemsSource.
        /// </summary>
        public static readonly BindableProperty RoverIoCarouselImagesProperty =
                                BindableProperty.Create(
                                    propertyName: nameof(RoverIoCarouselImages),
                                    returnType: typeof(ObservableCollectionFast<global::RoverIoCarouselItem>),
                                    declaringType: typeof(RoverIoCarousel),
                                    defaultValue: default(ObservableCollectionFast<global::RoverIoCarouselItem>),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    validateValue: null,
                                    propertyChanged: RoverIoCarouselImagesPropertyChanged);


        /// <summary>
        /// A position set through the binding is copied into the inner carousel by UpdateCarousel.
        /// </summary>
        public static readonly BindableProperty RoverIoCarouselPositionProperty =
                                BindableProperty.Create(
                                    propertyName: nameof(RoverIoCarouselPosition),
                                    returnType: typeof(int),
                                    declaringType: typeof(RoverIoCarousel),
                                    defaultValue: default(int),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    validateValue: null,
                                    propertyChanged: RoverIoCarouselPositionPropertyChanged);


        /// <summary>
        /// defaultValueCreator gives each instance its own IndicatorView. Because of that, reading
        /// the property in the constructor returns a usable view even before any binding is
        /// applied.
        /// </summary>
        public static readonly BindableProperty RoverIoIndicatorViewProperty =
                                BindableProperty.Create(
                                    propertyName: nameof(RoverIoIndicatorView),
                                    returnType: typeof(IndicatorView),
                                    declaringType: typeof(RoverIoCarousel),
                                    defaultValueCreator: bindable => new IndicatorView(),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    validateValue: null,
                                    propertyChanged: RoverIoIndicatorViewPropertyChanged);
        #endregion

        #region Constructor and destructor

        public RoverIoCarousel()
        {
            _carouselView = new CarouselView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(() =>
                {
                    var image = new Image
                    {
                        Aspect = Aspect.AspectFill,
                    };
                    // Binds by name to the ImageSource member of each carousel item.
                    image.SetBinding(Image.SourceProperty, "ImageSource");

                    var tapGestureRecognizer = new TapGestureRecognizer();
                    // Each templated image gets its own handler. The handler finds the item from
                    // the carousel's current Position, not from the image's binding context.
                    tapGestureRecognizer.Tapped += OnImageTapped;
                    image.GestureRecognizers.Add(tapGestureRecognizer);

                    return new CTFrame
                    {
                        CornerRadius = 20,
                        Content = image,
                    };
                })
            };

            if (RoverIoIndicatorViewProperty is not null)
            {
                try
                {
                    // Adds the IndicatorView that exists at construction time. An indicator bound
                    // later is only assigned to _carouselView.IndicatorView by UpdateCarousel and
                    // is never placed in this stack.
                    Content = new StackLayout
                    {
                        Children =
                        {
                            _carouselView,
                            RoverIoIndicatorView
                        }
                    };
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        _carouselView
                    }
                };
            }
        }

        /// <summary>
        /// All three callbacks reapply the full state, so one property change also refreshes the
        /// other two.
        /// </summary>
        private static void RoverIoCarouselPositionPropertyChanged(BindableObject bindable, object oldValue, object newValue) => ((RoverIoCarousel)bindable).UpdateCarousel();

        private static void RoverIoCarouselImagesPropertyChanged(BindableObject bindable, object oldValue, object newValue) => ((RoverIoCarousel)bindable).UpdateCarousel();

        private static void RoverIoIndicatorViewPropertyChanged(BindableObject bindable, object oldValue, object newValue) => ((RoverIoCarousel)bindable).UpdateCarousel();

        #endregion

        #region Properties

        public ObservableCollectionFast<global::RoverIoCarouselItem> RoverIoCarouselImages
        {
            get => (ObservableCollectionFast<global::RoverIoCarouselItem>)GetValue(RoverIoCarouselImagesProperty);
            set => SetValue(RoverIoCarouselImagesProperty, value);
        }

        public int RoverIoCarouselPosition
        {
            get => (int)GetValue(RoverIoCarouselPositionProperty);
            set => SetValue(RoverIoCarouselPositionProperty, value);
        }

        public IndicatorView RoverIoIndicatorView
        {
            get => (IndicatorView)GetValue(RoverIoIndicatorViewProperty);
            set => SetValue(RoverIoIndicatorViewProperty, value);
        }

        #endregion

        #region Methods

        private void UpdateCarousel()
        {
            // Assigns the items before the position, so the position index refers to the current
            // collection.
            _carouselView.ItemsSource = RoverIoCarouselImages;
            _carouselView.Position = RoverIoCarouselPosition;
            _carouselView.IndicatorView = RoverIoIndicatorView;
        }
        /// <summary>
        /// Opens the website link of the tapped carousel item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnImageTapped(object sender, EventArgs e)
        {
            if (sender is Image)
            {
                // Requires RoverIoCarouselImages to be set and the carousel position to be inside
                // its range; otherwise, the indexer throws.
                global::RoverIoCarouselItem item = RoverIoCarouselImages[_carouselView.Position];
                if (item == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(item.WebsiteUrl))
                {
                    return;
                }

                // Only absolute URIs are opened. Relative or malformed links are ignored without
                // any message.
                if (!Uri.TryCreate(item.WebsiteUrl, UriKind.Absolute, out Uri websiteUri))
                {
                    return;
                }

                // The launch is posted to the main thread and wrapped in a one-off AsyncCommand,
                // so the tap handler itself returns immediately.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await new AsyncCommand(async () =>
                    {
                        await Xamarin.Essentials.Launcher.OpenAsync(websiteUri);
                    }).ExecuteAsync();
                });
            }


        }
        #endregion
    }
}
