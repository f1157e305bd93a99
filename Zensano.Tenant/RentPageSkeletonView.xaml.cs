/*
 * Code-behind for a content view whose XAML is compiled at build time, typed to RentViewModel.
 */
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RentPageSkeletonView : BindableContentView<RentViewModel>
    {
        #region Constructor
        public RentPageSkeletonView()
        {
            // Loads the compiled XAML tree; named elements stay null until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
