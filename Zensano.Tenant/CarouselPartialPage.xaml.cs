/*
 * Content view over a caller-supplied HomePageViewModel, built from compiled XAML, that returns
 * false for SendViewModelOnAppearing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarouselPartialPage : BindableContentView<HomePageViewModel>
    {
        public CarouselPartialPage(HomePageViewModel vm) : base(vm)
        {
            // Loads and builds the view from its compiled XAML markup.
            this.InitializeComponent();
        }

        public override bool SendViewModelOnAppearing => false;        
    }
}
