/*
 * Watches the web view's navigations and copies the code query parameter of a matching redirect
 * URL into the view model.
 */
using System;
using System.Web;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButterflyMXPage : BindableNavigablePage<ButterflyMXViewModel>
    {
        public ButterflyMXPage(ButterflyMXViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Captures only while no code is stored; the lowercased URL makes the match
            // case-insensitive.
            if (string.IsNullOrEmpty(ViewModel.AuthenticationCode) &&
                !string.IsNullOrEmpty(e.Url) &&
                e.Url.ToLowerInvariant().Contains("zensano.com/?"))
            {
                var uri = new Uri(e.Url);
                var query = uri.Query;
                var queryStrings = HttpUtility.ParseQueryString(query);
                // A missing parameter yields null, so a later matching redirect is tried again.
                var code = queryStrings["code"];
                ViewModel.AuthenticationCode = code;
            }
        }
    }
}
