/*
 * Code-behind for a view typed to HomePageViewModel, with its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class WeatherPartialPage : BindableContentView<HomePageViewModel>
    {
        /// <summary>
        /// InitializeComponent builds the XAML-defined content, so it runs when the view is
        /// constructed.
        /// </summary>
        public WeatherPartialPage () => InitializeComponent ();
    }
}
