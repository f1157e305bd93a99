/*
 * Gives a WebView a bindable string Uri property, stored through UriProperty so it can be set by
 * data binding.
 */
using System;

using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class CTWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(CTWebView));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
