/*
 * Popup page shown by the category list view model when the submission limit is reached, receiving
 * that view model through its base constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmissionsLimitPopup : BindableRgPluginsPopupPage<MaintenanceCategoryListViewModel>
    {
        public SubmissionsLimitPopup(MaintenanceCategoryListViewModel vm)
           : base(vm)
        {
            InitializeComponent();
        }
    }
}
