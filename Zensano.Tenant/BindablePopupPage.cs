/*
 * Provides a ContentPage base for popups with a default surrounding colour and navigation resolved
 * from the DI container. OnGettingVisible raises the public handler with null sender and
 * arguments.
 */
using System;
using Autofac;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindablePopupPage : ContentPage
    {
        public BindablePopupPage() { }

        public Color DefaultBackgroundColor => Colors.DefaultPopupSurroundingColor;

        /// <summary>
        /// Resolved from the container again on every access, not cached.
        /// </summary>
        public INavigationPage Nav => DIContainer.Instance.Resolve<INavigationPage>();

        public EventHandler OnGettingVisibleHandler;

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public void OnGettingVisible()
        {
            OnGettingVisibleHandler?.Invoke(null, null);
        }

        public void SendBackgroundClick() { }
    }
}
