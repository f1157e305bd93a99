/*
 * Hides or shows the view model's button text as the list scrolls, and jumps the list back to its
 * first item when the view model raises a scroll request. The request handler is attached on
 * appearing and detached on disappearing, so requests are only handled while the view is shown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenanceView : BindableContentView<MaintenancePageViewModel>
    {
        readonly double deltaThreshold;
        public MaintenanceView(MaintenancePageViewModel vm) : base(vm)
        {
            InitializeComponent(); 
            deltaThreshold = 0;
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // At the very top (offset 0) nothing changes; below it, scrolling down (delta 5) hides
            // the text, while scrolling up (delta -5) shows it.
            if (e.VerticalOffset > deltaThreshold)
            {
                ViewModel.IsButtonTextVisible = e.VerticalDelta <= deltaThreshold;
            }
        }

        private void ViewModel_ScrollToNewRequest()
        {
            // ScrollTo and the loading flag touch the UI, so the work is queued on the main
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (list != null && ViewModel?.BindableTicketGroups.BindableTickets?.Any() == true)
                {
                    await Task.Delay(50);
                    list.ScrollTo(0, 0, ScrollToPosition.Start, false);
                    // IsLoading is cleared only when the list exists and holds tickets; otherwise
                    // it keeps its value.
                    ViewModel.IsLoading = false;
                }
            });
        }


        protected override void AfterOnAppearing()
        {
            base.AfterOnAppearing();
            ViewModel.ScrollToNewRequest += ViewModel_ScrollToNewRequest;
        }

        protected override void AfterOnDisappearing()
        {
            base.AfterOnDisappearing();
            ViewModel.ScrollToNewRequest -= ViewModel_ScrollToNewRequest;
        }
    }
}
