/*
 * Code-behind for a popup page typed to ChatPageViewModel, whose constructor only loads the XAML
 * compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant.Controls.Compound
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemoveChatImagePopup : BindableRgPluginsPopupPage<ChatPageViewModel>
    {
        public RemoveChatImagePopup()
        {
            InitializeComponent();
        }
    }
}
