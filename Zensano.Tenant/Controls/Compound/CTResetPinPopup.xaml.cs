/*
 * A modal PIN-reset confirmation: Cancel only closes the popup, while Yes asks the user context to
 * invalidate the login and then starts the registration flow on success or shows a localized error
 * toast on failure.
 */
using Autofac;
using Zensano.Data;
using Zensano.Data.Security;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant.Controls.Compound
{
    public partial class CTResetPinPopup : BindablePopupPage
    {
        /// <summary>
        /// Resolved once, when the popup is created; navigation below is resolved from the
        /// container on each use.
        /// </summary>
        private IUserContext _userContext = DIContainer.Instance.Resolve<IUserContext>();

        public CTResetPinPopup()
        {
            InitializeComponent();
        }

        private INavigationPage navigation => DIContainer.Instance.Resolve<INavigationPage>();


        private void CancelButton_Clicked(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await navigation.PopModalAsync(true);
            });
        }

        private void YesButton_Clicked(object sender, System.EventArgs e)
        {
            // Invalidation runs synchronously on the calling thread, and only the popup closing
            // and the follow-up UI are posted to the main thread.
            if (_userContext.InvalidateLogin())
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await navigation.PopModalAsync(true);

                    (Application.Current as App).ShowRegistrationFlow();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await navigation.PopModalAsync(true);

                    await DIContainer.Instance.Resolve<IToastProvider>().ShowErrorToastAsync(ResourceLoader.Instance.GetString("ErrorCreatePinFlow").Value);
                });
            }
        }
    }
}
