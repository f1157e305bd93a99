/*
 * A ViewCell whose layout comes entirely from its compiled XAML, which the constructor builds
 * through InitializeComponent.
 */
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatHistoryDaySeparatorTemplate : ViewCell
    {
        public ChatHistoryDaySeparatorTemplate()
        {
            InitializeComponent();
        }
    }
}
