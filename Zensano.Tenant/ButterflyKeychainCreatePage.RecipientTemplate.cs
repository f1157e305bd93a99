/*
 * Supplies the page's recipient row template, building a new ButterflyRecipientTemplate view for
 * each item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class ButterflyKeychainCreatePage : BindableNavigablePage<ButterflyKeychainCreateViewModel>
    {
        private static DataTemplate CreateRecipientTemplate()
        {
            return new DataTemplate(() => new ButterflyRecipientTemplate());
        }
    }
}
