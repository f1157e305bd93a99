/*
 * Code-behind that builds the new maintenance request page from XAML and relays subject text and
 * time-of-day checkbox changes to its view model.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenanceNewRequestPage : BindableNavigablePage<MaintenanceNewRequestViewModel>
    {
        private void MessageFrame_Tapped(object sender, EventArgs e)
        {
            // Focusing the editor lets a tap anywhere on the surrounding frame start message
            // entry.
            messageEditor.Focus();
        }

        private void SubjectEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.Subject_OnTextChanged(sender, e);
        }

        private void TimeOfDay_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            ViewModel.TimeOfDay_CheckedChanged(sender, e);
        }

        public MaintenanceNewRequestPage(MaintenanceNewRequestViewModel vm) : base(vm)
        {
            // Assigns the named controls, such as messageEditor, that the handlers use.
            InitializeComponent();
        }
    }
}
