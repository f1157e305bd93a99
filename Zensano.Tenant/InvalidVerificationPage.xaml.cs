/*
 * Page code-behind that passes email validation events to its InvalidVerificationViewModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class InvalidVerificationPage : BindableNavigablePage<InvalidVerificationViewModel>
    {
        public InvalidVerificationPage(InvalidVerificationViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        void Email_ValidateInput(object sender, System.EventArgs e)
        {
            // The handler forwards the event and leaves the validation logic to the view model.
            ViewModel.ValidateEmail();
        }
    }
}
