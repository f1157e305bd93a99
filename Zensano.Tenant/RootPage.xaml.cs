/*
 * Hosts whichever tab view the root view model selects inside the page's `root` content area. The
 * constructor subscribes `Show` to `ShowChildView` and shows the current view model, and `Dispose`
 * removes that handler. `Show` maps each tab view model to a new view, but for chat it pushes a
 * separate page instead. Reload calls are forwarded to the hosted view.
 */
using System;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class RootPage : BindableNavigablePage<RootViewModel>, IDisposable
    {
        public RootPage(RootViewModel vm) : base(vm)
        {
            InitializeComponent();
            ViewModel.ShowChildView += Show;
            Show(ViewModel.CurrentViewModel);
        }

        public void Dispose()
        {
            ViewModel.ShowChildView -= Show;
        }


        protected override void OnAppearing()
        {

            base.OnAppearing();

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }

        public override void PreReloadData()
        {
            // Forwards only when the hosted view is a `BindableContentView`; otherwise nothing is
            // reloaded.
            if (root?.Content is BindableContentView contentView)
            {
                contentView.PreReloadData();
            }
        }

        public override void ReloadData()
        {
            if (root?.Content is BindableContentView contentView)
            {
                contentView.ReloadData();
            }
        }

        public async void Show(BaseViewModel current)
        {
            // A null view model, such as the one returned for an unmatched tab, leaves the current
            // content in place.
            if (current is null)
            {
                return;
            }
                
            // This is assigned before the type switch, so for chat `CurrentViewModel` becomes the
            // chat view model even though `root.Content` keeps the previous view.
            ViewModel.CurrentViewModel = current;

            ContentView nextView = null;

            if (current is HomePageViewModel homeViewModel)
            {
                nextView = new HomeView(homeViewModel);
            }
            else if (current is RentViewModel rentViewModel)
            {
                nextView = new RentView(rentViewModel);
            }
            else if (current is MaintenancePageViewModel maintenanceViewModel)
            {
                nextView = new MaintenanceView(maintenanceViewModel);
            }
            else if (current is MyCasaViewModel myCasaViewModel)
            {
                nextView = new MyCasaView(myCasaViewModel);

            }
            else if (current is ChatPageViewModel _)
            {
                // Chat is pushed as its own page on the resolved navigation page, and the method
                // returns so the hosted content is not replaced.
                var navPage = DIContainer.Instance.Resolve<INavigationPage>();
                var chatPage = new ChatPage(DIContainer.Instance.Resolve<ChatPageViewModel>());
                await navPage.PushPageAsync(chatPage, true);
                return;
            }
            else
            {
                throw new NotSupportedException("RootPage - Show - unsupported view model " + (current?.GetType()?.Name?.Trim() ?? "'unknown view model type'"));
            }

            root.Content = nextView ??
                           throw new ArgumentException("RootPage - Show - next view is null");
        }
    }
}
