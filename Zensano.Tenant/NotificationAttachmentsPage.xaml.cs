/*
 * A Xamarin.Forms page, with its XAML compiled at build time, that the caller supplies with its
 * view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationAttachmentsPage : BindableNavigablePage<NotificationAttachmentsViewModel>
    {
        public NotificationAttachmentsPage(NotificationAttachmentsViewModel vm) : base(vm)
        {
            // Runs after the base constructor has received the view model.
            InitializeComponent();
        }
    }
}
