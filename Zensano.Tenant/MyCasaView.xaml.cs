/*
 * Compiled XAML view that passes its MyCasaViewModel to the generic base class, then builds its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCasaView : BindableContentView<MyCasaViewModel>
    {
        public MyCasaView(MyCasaViewModel vm):base(vm)
        {
            // Creates the controls declared in this view's XAML file.
            InitializeComponent();
        }
    }
}
