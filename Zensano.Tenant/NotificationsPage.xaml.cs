/*
 * Builds the notifications page from compiled XAML after passing its view model to the base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : BindableNavigablePage<NotificationsViewModel>
    {
        public NotificationsPage(NotificationsViewModel vm)
            : base(vm)
        {
            // Loads the XAML layout only after the base constructor has received the view model.
            InitializeComponent();
        }
    }
}
