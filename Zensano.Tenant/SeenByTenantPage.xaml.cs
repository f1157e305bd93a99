/*
 * Popup page that keeps the navigation object passed to its constructor and, when its close button
 * is clicked, uses that object to dismiss the popup.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeenByTenantPage : BindableRgPluginsPopupPage
    {
        INavigationPage NavPage;
        public SeenByTenantPage(INavigationPage navpage)
        {
            NavPage = navpage;
            InitializeComponent();
        }


        private void ClosePopUpButtonClicked(object sender, EventArgs e)
        {
            // Dismissal goes through the stored navigation object rather than the page itself.
            NavPage.PopRgPluginsModalAsync(true);
        }
    }
}
