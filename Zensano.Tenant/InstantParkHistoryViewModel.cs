/*
 * Shows a history of parking passes, reloading them each time the page appears. The service
 * supplies the passes and a config whose StartHour sets the cutoff. Passes are split into active
 * and expired groups, each wrapped with a tap handler. The groups are then published to the view,
 * with each group's header visible only when it has passes. IsBusy is set while loading and
 * cleared on success or failure.
 */
using Zensano.Data;
using Zensano.Tenant.Domain;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace Zensano.Tenant
{
    public class InstantParkHistoryViewModel : BaseInstantParkViewModel
    {
        /// <summary>
        /// Injected through the constructor and used only by LoadData.
        /// </summary>
        readonly IInstantParkService _instantParkService;


        public InstantParkHistoryViewModel(IInstantParkService instantParkService)
        {
            _instantParkService = instantParkService;
        }


        public BindableParkingPassGroups BindableParkingPassGroups { get; set; }
        public override string LeftIcon => Images.BlueLeftArrow18;
        public override EventHandler LeftIconClick => null;
        public override Color LeftIconColor => Color.Default;
        [LocalizedString]
        public override string PageTitle => LocalizedString("ParkingPassHistory");


        async Task LoadData()
        {
            try
            {
                ParkingIconFrameIsVisible = true;
                IsBusy = true;
                var tParkingPasses = await _instantParkService.GetParkingPassesAsync();
                var instantParkConfig = await _instantParkService.GetInstantParkConfigAsync();


                // Cutoff is today's UTC date plus StartHour. For example, with StartHour 6 the
                // cutoff is 06:00 UTC today: a pass ending at 05:00 UTC today is expired, and one
                // ending at exactly 06:00 UTC is active.
                var activeParkingPassesRaw =
                    tParkingPasses
                        .Where(p => p.EndTime >= DateTime.UtcNow.Date.AddHours(instantParkConfig.StartHour))
                        .ToList();

                var expiredParkingPassesRaw =
                    tParkingPasses
                        .Where(p => p.EndTime < DateTime.UtcNow.Date.AddHours(instantParkConfig.StartHour))
                        .ToList();


                var bindableParkingPasses =
                    activeParkingPassesRaw
                        .Select(i => new
                            BindableParkingPass
                            (i, OnParkingPassTappedAsync))
                        .ToList();

                var expiredParkingPasses =
                    expiredParkingPassesRaw
                        .Select(i => new
                            BindableParkingPass
                            (i, OnParkingPassTappedAsync))
                        .ToList();


                // The group object is replaced rather than edited, and its setter raises no
                // change, so the explicit RaisePropertyChanged below is needed to refresh
                // bindings.
                BindableParkingPassGroups =
                    new BindableParkingPassGroups(bindableParkingPasses, expiredParkingPasses);


                BindableParkingPassGroups.ActiveParkingPasses.NameIsVisible =
                    activeParkingPassesRaw.Count > 0;


                BindableParkingPassGroups.ExpiredParkingPasses.NameIsVisible =

                    expiredParkingPassesRaw.Count > 0;


                RaisePropertyChanged(nameof(BindableParkingPassGroups));
                IsBusy = false;
            }
            catch
            {
                // Service errors are swallowed, so the previous groups stay displayed.
                IsBusy = false;
            }
        }


        public async override void OnAppearing()
        {
            base.OnAppearing();
            await LoadData();
        }
    }
}
