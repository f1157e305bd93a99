/*
 * View-model base that adds a busy flag, two popup opacity values and a command that closes the
 * current modal page; each property setter goes through SetProperty so bound views are notified of
 * changes.
 */
using System.Threading.Tasks;

using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant
{
    public class BaseButterflyMXViewModel : BaseViewModel
    {
        public BaseButterflyMXViewModel()
        {
            // The command wraps the async close so that a view can bind to it directly; closing is
            // handed to NavPage, which comes from the base class.
            ClosePopupCommand = new AsyncCommand(async () => await ClosePopupAsync());
        }

        private bool _isBusy;

        public System.Windows.Input.ICommand ClosePopupCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private float _popupAmountOpacity;

        public float PopupAmountOpacity
        {
            get => _popupAmountOpacity;
            set => SetProperty(ref _popupAmountOpacity, value);
        }

        private float _popupOpacity;

        public float PopupOpacity
        {
            get => _popupOpacity;
            set => SetProperty(ref _popupOpacity, value);
        }

        private async Task ClosePopupAsync()
        {
            await NavPage.PopModalAsync();
        }
    }
}
