/*
 * Shows documents through the pdf.js viewer bundled in the app's assets, passing the document
 * location in the viewer's file query parameter. When an element is attached, it loads the asset
 * under Content named by the view's Uri. When Uri later changes to a path that exists on the
 * device, it loads that file instead and enables file access.
 */
using Android.Net;
using Android.OS;
using Android.Webkit;
using Zensano.Tenant.Mobile.Droid.Renderers;
using Java.IO;
using Java.Net;
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Zensano.Tenant.CTWebView), typeof(CTWebViewRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
    public class CTWebViewRenderer : WebViewRenderer
    {
        public CTWebViewRenderer(Android.Content.Context context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if(e.NewElement != null && e.NewElement != null)
            {
                var _element = Element as CTWebView;
                // Lets the asset-hosted viewer page read another file: URL.
                Control.Settings.AllowUniversalAccessFromFileURLs = true;
                // Only the Uri is URL-encoded, inside the inner asset path. For example, "a b.pdf"
                // becomes "a+b.pdf".
                Control.LoadUrl($"file:///android_asset/pdfjs/web/viewer.html?file={$"file:///android_asset/Content/{System.Net.WebUtility.UrlEncode(_element.Uri)}"}");
            }     
        }
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == CTWebView.UriProperty.PropertyName)
            {
                CTWebView formsWebView = sender as CTWebView;

                // A null, empty or missing path is ignored, and the current page stays loaded.
                if (!string.IsNullOrEmpty(formsWebView.Uri) && global::System.IO.File.Exists(formsWebView.Uri))
                {
                    Control.Settings.AllowFileAccess = true;
                    Control.Settings.AllowFileAccessFromFileURLs = true;
                    Control.Settings.AllowUniversalAccessFromFileURLs = true;


                    // Java's File-to-URI conversion turns an absolute path into a file: URL, for
                    // example /data/x.pdf becomes file:/data/x.pdf.
                    URL docUrl = new File(formsWebView.Uri).ToURI().ToURL();
                    Control.LoadUrl($"file:///android_asset/pdfjs/web/viewer.html?file={docUrl}");
                }
            }
        }
    }   
}
