/*
 * Provides a base for Rg.Plugins.Popup pages with the default surrounding colour and DI-resolved
 * navigation. OnGettingVisible raises the handler with null sender and arguments.
 */
using System;
using Autofac;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindableRgPluginsPopupPage : PopupPage
    {
        public EventHandler OnGettingVisibleHandler;

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        public BindableRgPluginsPopupPage() { }

        public Color DefaultBackgroundColor => Colors.DefaultPopupSurroundingColor;

        /// <summary>
        /// Resolved from the container on every access.
        /// </summary>
        public INavigationPage Nav => DIContainer.Instance.Resolve<INavigationPage>();

        public void OnGettingVisible()
        {
            OnGettingVisibleHandler?.Invoke(null, null);
        }
    }
}
