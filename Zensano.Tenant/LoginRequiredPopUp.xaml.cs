/*
 * Login-required page: tapping swaps the PIN button for a running busy indicator and asks the App
 * to show the PIN entry page, and each OnAppearing restores the button and hides the indicator.
 */
using System;
using Zensano.Tenant.Controls;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginRequiredPopUp : BindableNavigablePage
    {
        public LoginRequiredPopUp()
        {
            InitializeComponent();
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The button stays hidden until OnAppearing runs again.
            EnterPINButton.IsVisible = false;
            Indicator.IsVisible = true;
            Indicator.IsRunning = true;
            (Application.Current as App).ShowEnterPinPage();
        }

        protected override void OnAppearing()
        {
            // true.ToString() yields "True", which is sent as the message's sender argument.
            MessagingCenter.Send<string>(true.ToString(), "SetStatusBarToLight");
            EnterPINButton.IsVisible = true;
            Indicator.IsVisible = false;
            base.OnAppearing();
        }
    }
}
