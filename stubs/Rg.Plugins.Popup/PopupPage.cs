// Stand-in for Rg.Plugins.Popup's PopupPage (package Rg.Plugins.Popup): a ContentPage shown over the current
// page by PopupNavigation. Its properties keep their values (nothing is drawn). A host that stands in for a
// resident's tap on the dimmed background calls SendBackgroundClick(), which raises BackgroundClicked and,
// when OnBackgroundClicked() says so (by default CloseWhenBackgroundIsClicked), removes the popup, as the
// package does.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(
            nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), null, defaultValueCreator: _ => new ScaleAnimation());

        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(
            nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty BackgroundInputTransparentProperty = BindableProperty.Create(
            nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);

        public event EventHandler BackgroundClicked;

        public PopupPage()
        {
            BackgroundColor = Color.FromHex("#80000000");
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public bool BackgroundInputTransparent
        {
            get => (bool)GetValue(BackgroundInputTransparentProperty);
            set => SetValue(BackgroundInputTransparentProperty, value);
        }

        /// <summary>Whether a tap on the background closes the popup.</summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        internal Task AppearingTransactionTask { get; set; }

        internal Task DisappearingTransactionTask { get; set; }

        /// <summary>
        /// Host helper (internal in the package, where the platform renderer calls it): a tap on the popup's
        /// background. Raises BackgroundClicked and removes the popup when OnBackgroundClicked() returns true.
        /// </summary>
        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (OnBackgroundClicked() && PopupNavigation.Instance.PopupStack.Contains(this))
                await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
