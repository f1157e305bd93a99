/*
 * Code-behind for a page bound to its view model that scrolls to the bottom when the digital input
 * control asks and clears that input when a resend is requested.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuccessfulVerificationPage : BindableNavigablePage<SuccessfulVerificationViewModel>
    {
        private void MyDigitalInputControl_ScrollToBottom(object sender, EventArgs e)
        {
            ViewUtil.ScrollToBottom(scrollView, gridView);
        }

        private void ResendCodeRequested(object sender, EventArgs e)
        {
            // Discards any digits typed for the previous code.
            MyDigitalInputControl.Clear();
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public SuccessfulVerificationPage(SuccessfulVerificationViewModel vm) : base(vm)
        {
            // Creates the XAML-named elements that both handlers use.
            InitializeComponent();
        }
    }
}
