/*
 * Code-behind for a XAML content view typed on ChatPageViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant 
{
    
    public partial class ChatPageSkeletonView : BindableContentView<ChatPageViewModel> 
    {
        public ChatPageSkeletonView()
        {
            // Builds the elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
