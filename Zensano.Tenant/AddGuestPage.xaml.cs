/*
 * Xamarin.Forms page that hands its view model to the base page and scrolls its scroll view back
 * to the top when the handler fires.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddGuestPage : BindableNavigablePage<AddGuestViewModel>
    {
        public AddGuestPage(AddGuestViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Animates scrollView back to offset 0, 0.
        /// </summary>
        async void CTFloatingLabelInput_ScrollToTop(object sender, System.EventArgs e)
            => await scrollView.ScrollToAsync(0, 0, true);
    }
}
