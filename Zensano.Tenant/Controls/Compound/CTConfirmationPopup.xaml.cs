/*
 * Confirmation popup page bound to its view model; each time it appears, the view model's fade-in
 * starts in the background.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant.Controls.Compound
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CTConfirmationPopup : BindablePopupPage<CTConfirmationPopupViewModel>
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Started on a thread-pool task and not awaited, so OnAppearing returns before the
            // fade-in ends.
            _ = Task.Run(async () =>
            {
                await ViewModel.PopupFadeIn();
            });
        }
        
        public CTConfirmationPopup(CTConfirmationPopupViewModel vm) : base(vm)
        {
            InitializeComponent();
        }
    }
}
