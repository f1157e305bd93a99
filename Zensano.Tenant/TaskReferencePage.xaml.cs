/*
 * Xamarin.Forms page with build-time compiled XAML that hands its view model to the base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskReferencePage : BindableNavigablePage<TaskReferenceViewModel>
    {
        public TaskReferencePage(TaskReferenceViewModel vm) : base(vm)
        {
            // Builds the XAML-declared controls after the base constructor has received the view
            // model.
            InitializeComponent();
        }
    }
}
