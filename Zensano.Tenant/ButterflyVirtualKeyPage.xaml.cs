/*
 * Shows the key-instructions web page for its view model, clearing the loading flag and injecting
 * a viewport meta tag once navigation finishes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ButterflyVirtualKeyPage : BindableNavigablePage<ButterflyVirtualKeyViewModel>
  {
    const string _jsScript = @"
            var meta = document.createElement('meta');
            meta.name = 'viewport';
            meta.content = 'width=device-width, initial-scale=1, maximum-scale=1';
            document.getElementsByTagName('head')[0].appendChild(meta);
";
    public ButterflyVirtualKeyPage(ButterflyVirtualKeyViewModel vm)
      : base(vm)
    {
      InitializeComponent();
    }
    async void WebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
      ViewModel.IsLoading = false;
      // The injected tag sets the page width to the device width and caps zoom at scale 1, and it
      // is added again after every navigation.
      await WebView_Object.EvaluateJavaScriptAsync(_jsScript);
    }
  }
}
