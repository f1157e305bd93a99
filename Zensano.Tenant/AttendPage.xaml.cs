/*
 * Code-behind for a XAML page that receives its view model through the constructor and hands it to
 * the generic base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendPage : BindableNavigablePage<AttendViewModel>
    {
        public AttendPage(AttendViewModel vm) : base(vm)
        {
            // Builds the controls declared in this page's XAML, which the attribute compiles ahead
            // of time.
            InitializeComponent();
        }
    }
}
