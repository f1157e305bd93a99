/*
 * Builds the home view bound to the given view model, then appends weather, carousel and
 * quick-links partial views to mainStackLayout in that order.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : BindableContentView<HomePageViewModel>
    {
        public HomeView(HomePageViewModel vm)
            : base(vm)
        {
            // Must run first so mainStackLayout exists before children are added.
            InitializeComponent();

            var weatherPartialPage = new WeatherPartialPage { Margin = new Thickness(24, 12, 24, 0) };
            mainStackLayout.Children.Add(weatherPartialPage);

            // Only the carousel receives the view model.
            var carouselPartialPage = new CarouselPartialPage(vm) { Margin = new Thickness(24, 19, 24, 0) };
            mainStackLayout.Children.Add(carouselPartialPage);

            var quickLinksPartialPage = new QuickLinksPage { Margin = new Thickness(0, 17, 0, 0) };
            mainStackLayout.Children.Add(quickLinksPartialPage);
        }
    }
}
