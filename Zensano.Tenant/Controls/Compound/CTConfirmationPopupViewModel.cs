/*
 * Drives a modal confirmation popup: it holds the title, message, header image and settings for
 * two buttons, and turns approve, deny and backdrop taps into async commands. Each tap first
 * awaits the optional before-close callback, then fades the popup out and pops the modal page.
 * Approve and deny then await the optional after-close callback with their response. The fade-out
 * only runs after PopupFadeIn has armed the shared _canFadeOut flag, so PopupFadeIn should be
 * called when the popup is shown.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant.Controls.Compound
{
    public class CTConfirmationPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// PopupFadeIn arms this flag and PopupFadeOut clears it, so the modal page is popped at
        /// most once per fade-in even when several taps arrive.
        /// </summary>
        private bool _canFadeOut;
        private float _popupOpacity;

        // ********************************** DELEGATED ********************************** //
        private Func<CTConfirmationResponse, Task> _onAfterClose { get; set; }
        /// <summary>
        /// Either callback may be null, and each use checks for null before awaiting it.
        /// </summary>
        private Func<CTConfirmationResponse, Task> _onBeforeClose { get; set; }

        // ********************************** DELEGATED ********************************** //
        private async Task ApprovalButtonHandle()
        {
            //Before close event must handle close event and save memory
            if (_onBeforeClose != null)
                await _onBeforeClose.Invoke(CTConfirmationResponse.Approved);

            await PopupFadeOut();

            // This runs once the fade-out and pop have finished, or straight away if the fade-out
            // was skipped because the popup was never faded in.
            if (_onAfterClose != null)
                await _onAfterClose.Invoke(CTConfirmationResponse.Approved);
        }

        private async Task BackgroundClickHandle()
        {
            // When BackdropDisabled is true, a backdrop tap does nothing. Otherwise it counts as a
            // denial, but unlike the deny button it never calls the after-close callback.
            if (!BackdropDisabled)
            {
                //Before close event must handle close event and save memory
                if (_onBeforeClose != null)
                    await _onBeforeClose.Invoke(CTConfirmationResponse.Denied);

                await PopupFadeOut();
            }
        }

        private async Task DenyingButtonHandle()
        {
            //Before close event must handle close event and save memory
            if (_onBeforeClose != null)
                await _onBeforeClose.Invoke(CTConfirmationResponse.Denied);

            await PopupFadeOut();

            if (_onAfterClose != null)
                await _onAfterClose.Invoke(CTConfirmationResponse.Denied);
        }

        /// <summary>
        /// By default only the approval button ("Ok") is enabled, and the deny button starts
        /// disabled. BackdropDisabled is not set here, so it stays false.
        /// </summary>
        private void SetDefaults()
        {
            DialogCornerRadius = 0;
            HeaderImage = string.Empty;
            Title = string.Empty;
            Message = string.Empty;
            AfterMessageBoldText = string.Empty;

            IsDenyingButtonEnabled = false;
            DenyingButtonImage = string.Empty;
            DenyingButtonText = "Cancel";

            IsApprovalButtonEnabled = true;
            ApprovalButtonImage = string.Empty;
            ApprovalButtonText = "Ok";

            ButtonWidth = null;
        }

        // ********************************** CONSTRUCTORS ********************************** //

        public CTConfirmationPopupViewModel(Func<CTConfirmationResponse, Task> onAfterClose) => Initialize(onAfterClose, null);
        /// <summary>
        /// The onClose argument becomes the after-close callback.
        /// </summary>
        public CTConfirmationPopupViewModel(Func<CTConfirmationResponse, Task> onClose, Func<CTConfirmationResponse, Task> onBeforeClose) => Initialize(onClose, onBeforeClose);

        private void Initialize(Func<CTConfirmationResponse, Task> onAfterClose, Func<CTConfirmationResponse, Task> onBeforeClose)
        {
            SetDefaults();

            _onAfterClose = onAfterClose;
            _onBeforeClose = onBeforeClose;
            DenyingButtonCommand = new AsyncCommand(DenyingButtonHandle);
            ApprovalButtonCommand = new AsyncCommand(ApprovalButtonHandle);
            BackgroundClickCommand = new AsyncCommand(BackgroundClickHandle);
        }

        // ********************************** PROPERTIES ********************************** //
        public string AfterMessageBoldText { get; set; }

        public ICommand ApprovalButtonCommand { get; private set; }
        public string ApprovalButtonImage { get; set; }
        [LocalizedString]
        public string ApprovalButtonText { get; set; }

        public bool BackdropDisabled { get; set; }
        public ICommand BackgroundClickCommand { get; private set; }

        public int? ButtonWidth { get; set; }
        public ICommand DenyingButtonCommand { get; private set; }
        public string DenyingButtonImage { get; set; }
        [LocalizedString]
        public string DenyingButtonText { get; set; }

        public int DialogCornerRadius { get; set; }

        public string HeaderImage { get; set; }

        public bool IsApprovalButtonEnabled { get; set; }
        /// <summary>
        /// These flags are computed from their string on each read, so a null or empty string hides
        /// that element; for example, clearing DenyingButtonText hides the deny label.
        /// </summary>
        public bool IsApprovalButtonImageVisible { get => !string.IsNullOrEmpty(ApprovalButtonImage); }
        public bool IsApprovalTextVisible { get => !string.IsNullOrEmpty(ApprovalButtonText); }
        public bool IsDenyingButtonEnabled { get; set; }

        public bool IsDenyingButtonImageVisible { get => !string.IsNullOrEmpty(DenyingButtonImage); }
        public bool IsDenyingTextVisible { get => !string.IsNullOrEmpty(DenyingButtonText); }
        public bool IsVisibleAfterMessageBoldText { get => !string.IsNullOrEmpty(AfterMessageBoldText); }
        public bool IsVisibleHeaderImage { get => !string.IsNullOrEmpty(HeaderImage); }
        public bool IsVisibleMessage { get => !string.IsNullOrEmpty(Message); }

        public bool IsVisibleTitle { get => !string.IsNullOrEmpty(Title); }
        [LocalizedString]
        public string Message { get; set; }
        /// <summary>
        /// This property is set through SetProperty, so each fade step can reach the bound view.
        /// </summary>
        public float PopupOpacity { get => _popupOpacity; set => SetProperty(ref _popupOpacity, value); }

        [LocalizedString]
        public string Title { get; set; }

        public async Task PopupFadeIn()
        {
            _canFadeOut = true;

            PopupOpacity = 0;

            // The steps are 10 ms apart: after the first delay the opacity is 0.1 and after the
            // tenth it is 1.0, so the fade lasts about 100 ms.
            for (int i = 0; i < 10; i++)
            {
                await Task.Delay(10);
                PopupOpacity = 0.1f * (i + 1);
            }

            // This ensures the final value is exactly 1, whatever float rounding happened in the
            // loop.
            PopupOpacity = 1f;
        }
        public async Task PopupFadeOut()
        {
            // This skips both the animation and the pop when the popup was never faded in or is
            // already fading out.
            if (!_canFadeOut)
                return;

            // The flag is cleared before the first await, so a second call during the animation
            // returns at the check above.
            _canFadeOut = false;
            PopupOpacity = 1;

            for (int i = 0; i < 10; i++)
            {
                await Task.Delay(10);
                // For example, i = 0 gives 0.9 and i = 9 gives 1 - 10 * 0.1f, which float
                // arithmetic may leave just off zero, so the next line sets it to exactly 0.
                PopupOpacity = 1f - (i + 1) * 0.1f;
            }

            PopupOpacity = 0f;
            // The page is popped without the platform animation because the opacity fade has
            // already hidden it.
            await NavPage.PopModalAsync(false);
        }
    }
}
