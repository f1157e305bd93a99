/*
 * Shows the tickets from the inherited maintenance-list fetch as one flat list and passes the one
 * the user picks to the caller's SelectTask callback. OnAppearing starts loading on a background
 * task. After the base fetch, OnAfterFetchAsync flattens BindableTicketGroups into a new Tickets
 * collection. Setting SelectedItem or tapping a ticket invokes SelectTask, and a tap also pops the
 * page, so SelectTask must be set before either happens.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class TaskReferenceViewModel : BaseMaintenanceListViewModel, IDefaultControlTemplateUser
    {
        private BindableTicket _selectedItem;
        public TaskReferenceViewModel(ILookupService lookupService, ILookupPropertyService lookupPropertyService,
            ITicketService ticketService) : base(lookupService, lookupPropertyService, ticketService)
        {
        }

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString]
        public override string PageTitle => LocalizedString("ReferenceInChat");

        public BindableTicket SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                SelectTask.Invoke(value);
            }
        }

        public Action<BindableTicket> SelectTask { get; set; }
        
        public ObservableCollectionFast<BindableTicket> Tickets { get; set; }

        protected override Task OnAfterFetchAsync()
        {
            base.OnAfterFetchAsync();

            // If BindableTicketGroups or BindableTickets is null, the result is an empty array, so
            // Tickets is never null after a fetch; groups of 2 and 3 tickets give 5.
            var tasks = BindableTicketGroups?.BindableTickets?
                .SelectMany(group => group)
                .ToArray() ?? Array.Empty<BindableTicket>();

            Tickets = new ObservableCollectionFast<BindableTicket>(tasks);
            // Tickets is a plain auto-property replaced wholesale, so bindings learn of the new
            // collection only through this notification.
            RaisePropertyChanged(nameof(Tickets));
            return Task.CompletedTask;
        }

        protected override async Task OnTicketTappedAsync(BindableTicket ticket)
        {
            SelectTask.Invoke(ticket);
            await NavPage.PopPageAsync(true, false);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Task.Run(async () =>
            {
                await LoadDataAsync();
            });
        }
    }
}
