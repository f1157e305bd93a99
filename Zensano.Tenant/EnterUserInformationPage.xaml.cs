/*
 * Page code-behind taking its view model through the base constructor, with an event handler that
 * passes scrollView and stkMain to ViewUtil.ScrollToBottom.
 */
using System;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class EnterUserInformationPage : BindableNavigablePage<EnterUserInformationViewModel>
    {

        void CTFloatingLabelInput_ScrollToBottom(object sender, EventArgs e)
        {
            ViewUtil.ScrollToBottom(scrollView, stkMain);
        }

        public EnterUserInformationPage(EnterUserInformationViewModel vm) : base(vm)
        {
            // Creates the XAML-declared elements, so scrollView and stkMain are only set after
            // this call.
            InitializeComponent();
        }

    }
}
