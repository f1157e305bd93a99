/*
 * Xamarin.Forms page that hands its view model to the generic base, then builds its XAML-declared
 * layout.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class ChooseLanguagePage : BindableNavigablePage<ChooseLanguageViewModel>
    {
        public ChooseLanguagePage(ChooseLanguageViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
