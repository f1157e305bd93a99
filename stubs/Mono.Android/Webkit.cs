// Stand-in for Android.Webkit and Android.Net (Mono.Android): a WebView that remembers the settings and the
// last URL it was asked to load (and prints it), and Android.Net.Uri over System.Uri. Nothing is shown.
using System;
using Android.Content;

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
    }

    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
            Console.WriteLine($"[webview] load {url}");
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly System.Uri uri;

        Uri(System.Uri uri) => this.uri = uri;

        /// <summary>
        /// System.Uri throws UriFormatException on some malformed strings; Android's Uri.Parse does
        /// no validation.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(new System.Uri(uriString, UriKind.RelativeOrAbsolute));

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath));

        public string Scheme => uri.IsAbsoluteUri ? uri.Scheme : null;
        public string Path => uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;

        public override string ToString() => uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;
    }
}
