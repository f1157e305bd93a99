/*
 * Declares a content view typed to HomePageViewModel whose layout comes from its XAML, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageSkeletonView : BindableContentView<HomePageViewModel>
    {
        #region Constructors

        public HomePageSkeletonView()
        {
            // Builds the XAML-defined children, so named elements are null until this call runs.
            InitializeComponent();
        }

        #endregion
    }
}
