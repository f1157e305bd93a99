/*
 * Binds the rent view to its view model and hides the button text while the list scrolls down past
 * the top, showing it again otherwise.
 */
using Autofac;
using Autofac.Core;
using Zensano.Tenant.Domain;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RentView : BindableContentView<RentViewModel>
    {
        /// <summary>
        /// Assigned once in the constructor: 0.1 on iOS, 0 elsewhere.
        /// </summary>
        readonly double deltaThreshold;

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // At the very top the visibility stays as it was.
            if(e.VerticalOffset > deltaThreshold)
            {
                // On iOS a delta of 0.05 keeps the text visible, while 0.5 hides it.
                ViewModel.IsButtonTextVisible = e.VerticalDelta <= deltaThreshold;
            }
        }

        public RentView(RentViewModel vm) : base(vm)
        {
            InitializeComponent();

            deltaThreshold = 0;

            if (Device.RuntimePlatform == Device.iOS)
            {
                deltaThreshold = 0.1;
            }
        }
    }
}
