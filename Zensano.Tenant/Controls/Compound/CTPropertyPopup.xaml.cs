/*
 * Builds a popup page bound to its view model that stays open on background taps and slides in and
 * out from the left.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;

namespace Zensano.Tenant.Controls.Compound
{
    public partial class CTPropertyPopup : BindableRgPluginsPopupPage<CTPropertyPopupViewModel>
    {
        public CTPropertyPopup(CTPropertyPopupViewModel vm) : base(vm)
        {
            InitializeComponent();
            // Taps on the dimmed backdrop outside the popup do not dismiss it.
            CloseWhenBackgroundIsClicked = false;
            Animation = new MoveAnimation()
            {
                HasBackgroundAnimation = true,
                PositionIn = MoveAnimationOptions.Left,
                PositionOut = MoveAnimationOptions.Left,
            };
        }
    }
}
