/*
 * Hosts a payment web view whose navigation events set the view model's loading, success and
 * cancelled flags. Navigating inspects each outgoing URL, and Navigated clears loading once any
 * page finishes.
 */
using System;
using System.Linq;
using System.Web;
using Zensano.Tenant.Domain;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RentPaymentPage : BindableNavigablePage<RentPaymentViewModel>
    {
        #region --- Constructor ---

        public RentPaymentPage(RentPaymentViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        #endregion


        #region --- Events ---

        void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            ViewModel.IsLoading = false;
        }

        void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Url))
                return;

            // Only URLs containing this host count as the payment return. A query with any
            // parameter, such as "?ref=5" (Count 1), marks success. An empty query gives Count 0,
            // which marks cancellation instead.
            if (e.Url.ToLowerInvariant().Contains("rentportal.example"))
            {
                Uri myUri = new Uri(e.Url);
                var responseParams = HttpUtility.ParseQueryString(myUri.Query);

                if (responseParams.Count > 0)
                {
                    ViewModel.IsSuccess = true;

                    return;
                }

                ViewModel.IsCancelled = true;
            }
        }

        #endregion
    }
}
