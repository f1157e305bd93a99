/*
 * Code-behind for a ViewCell whose whole layout is declared in its matching XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class NotificationMessageTemplate : ViewCell
    {
        public NotificationMessageTemplate()
        {
            InitializeComponent();
        }
    }
}
