/*
 * Code-behind for a view typed to HomePageViewModel, with its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickLinksPage : BindableContentView<HomePageViewModel>
    {
        public QuickLinksPage()
        {
            // Builds the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
