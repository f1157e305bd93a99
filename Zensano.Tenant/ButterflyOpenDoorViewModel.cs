/*
 * Backs the open-door page: each time it appears, it loads the user's tenancies and their door
 * devices in the background and exposes them as tappable items. LoadData reads the service
 * response in stages: it collects tenant entries with their panel and keypad ids, fills in device
 * names from the matching included entries, then flattens everything into one device list. Each
 * device carries its tenant's unit id and a tap callback. On a tap, OnDeviceTappedAsync serialises
 * an open-door request for that device and unit and shows a success or failure toast. IsBusy is
 * raised for the length of a load and cleared on both success and error.
 */
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;


namespace Zensano.Tenant
{
	public class ButterflyOpenDoorViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
		#region fields

		private readonly IButterflyMXService _butterflyMXService;
		private readonly ILookupPropertyService _lookupPropertyService;
		private readonly IUserContext _userContext;
		private string _welcomeText;
		private bool _isBusy;
		private BindableUserProperty _selectedProperty;

		#endregion fields

		#region constructors

		public ButterflyOpenDoorViewModel(IButterflyMXService butterflyMXService, IUserContext userContext, ILookupPropertyService lookupPropertyService)
		{
			_butterflyMXService = butterflyMXService;
			_userContext = userContext;
			_lookupPropertyService = lookupPropertyService;

			// Gives the page an empty list to bind to before the first load finishes.
			Devices = new ObservableCollectionFast<BindableButterflyDevice>();
		}

		#endregion constructors

		#region properties

		public ObservableCollectionFast<BindableButterflyDevice> Devices { get; set; }

		[LocalizedString]
		public string WelcomeText
		{
			get => _welcomeText;
			set => SetProperty(ref _welcomeText, value);
		}

		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}

		public override string LeftIcon => Images.BlueLeftArrow18;

		public override EventHandler LeftIconClick => null;

		public override Color LeftIconColor => Color.Default;

		public ICommand OpenDoorCommand { get; set; }

		[LocalizedString]
		public override string PageTitle => LocalizedString("OpenDoor");

		/// <summary>
		/// Null when the carousel has no images.
		/// </summary>
		public ImageSource PropertyImage => ViewUtil.CarouselImages.FirstOrDefault();

		public BindableUserProperty SelectedProperty
		{
			get => _selectedProperty;
			set => SetProperty(ref _selectedProperty, value);
		}

		#endregion properties

		#region methods
		
		private async Task LoadData()
		{
			try
			{
				IsBusy = true;
				
				// A fresh collection per load keeps items from piling up when the page appears
				// again. Because Devices has a plain setter, the view only sees it after the
				// explicit notification further down.
				Devices = new ObservableCollectionFast<BindableButterflyDevice>();

				var userInfo = _userContext.GetUserInfo();
				WelcomeText = LocalizedString("Welcome") + ", " + userInfo.FirstName + "!";

				SelectedProperty = new BindableUserProperty(_lookupPropertyService.GetCurrentProperty());

				var result = await _butterflyMXService.GetUserTenanciesAndDevices();

				//Load tenants
				var includedTenants = new List<ButterflyIncludedTenant>();
				// Only included items typed "tenants" start an entry; panels and keypads are
				// looked up from them later.
				foreach (var included in result.Included.Where(o => o.Type.Equals("tenants")))
				{
					var includedTenant = new ButterflyIncludedTenant();
					includedTenant.Id = included.Id;
					// Device references are split by type; any type other than "keypads" or
					// "panels" is dropped.
					included.Relationships.Devices.Data.Where(o => o.Type.Equals("keypads")).ForEach(d =>
					{
						includedTenant.Keypads.Add(new IncludedTenantKeypad
						{
							Id = d.Id,
						});
					});

					included.Relationships.Devices.Data.Where(o => o.Type.Equals("panels")).ForEach(d =>
					{
						includedTenant.Panels.Add(new IncludedTenantPanel
						{
							Id = d.Id,
						});
					});

					includedTenant.Attributes.UnitId = included.Attributes.UnitId;

					includedTenants.Add(includedTenant);
				}

				//Load panels and keypads
				foreach (var includedTenant in includedTenants)
				{
					foreach (var includedPanel in includedTenant.Panels)
					{
						// Matches on both type and id. If several included items match, the last
						// one's name is kept; if none match, this loop never sets Attributes.
						var includedPanels = result.Included.Where(o => o.Type.Equals("panels")).Where(o => o.Id.Equals(includedPanel.Id));

						foreach (var includedInfo in includedPanels)
						{
							includedPanel.Attributes = new IncludedTenantPanelAttributes
							{
								Name = includedInfo.Attributes.DeviceName
							};
						}
					}
				}

				foreach (var includedTenant in includedTenants)
				{
					foreach (var includedKeypad in includedTenant.Keypads)
					{
						var includedKeypads = result.Included.Where(o => o.Type.Equals("keypads")).Where(o => o.Id.Equals(includedKeypad.Id));

						foreach (var includedInfo in includedKeypads)
						{
							includedKeypad.Attributes = new IncludedTenantKeypadAttributes
							{
								Name = includedInfo.Attributes.DeviceName
							};
						}
					}
				}

				// All panels across all tenants come first, then all keypads. A device listed
				// under two tenants appears twice, once with each tenant's unit id.
				var devices = new List<BindableButterflyDevice>();
				foreach (var tenant in includedTenants)
				{
					foreach (var panel in tenant.Panels)
					{
						devices.Add(new BindableButterflyDevice(
							new ButterflyDevice
							{
								Id = panel.Id,
								Attributes = new ButterflyDeviceAttributes
								{
									Name = panel.Attributes.Name
								},
								Type = "panels",
								UnitId = tenant.Attributes.UnitId
							},
							OnDeviceTappedAsync));
					}
				}

				foreach (var tenant in includedTenants)
				{
					foreach (var keypad in tenant.Keypads)
					{
						devices.Add(new BindableButterflyDevice(
							new ButterflyDevice
							{
								Id = keypad.Id,
								Attributes = new ButterflyDeviceAttributes
								{
									Name = keypad.Attributes.Name
								},
								Type = "keypads",
								UnitId = tenant.Attributes.UnitId
							},
							OnDeviceTappedAsync));
					}
				}

				Devices.AddRange(devices);
				// Required because Devices was replaced rather than changed in place.
				RaisePropertyChanged(nameof(Devices));

				IsBusy = false;
			}
			catch (Exception)
			{
				IsBusy = false;
				await ToastProvider.ShowErrorToastAsync(LocalizedString("DeviceLoadingError"));
				// Every load failure, whatever its cause, ends here with a generic toast; the
				// exception is not rethrown.
				return;
			}
		}

		/// <summary>
		/// The device's own type and id go in the "panel" relationship even for keypads, and the
		/// unit comes from the tenant it was listed under.
		/// </summary>
		private async Task OnDeviceTappedAsync(BindableButterflyDevice device)
		{
			var data = new DataInfo
			{
				Type = device.Type,
				Id = device.Id
			};

			var post = new ButterflyOpenDoorPost
			{
				Data = new DataItem
				{
					Relationships = new OpenDoorRelationships
					{
						Panel = new Panel
						{
							Data = data
						},
						Unit = new Unit
						{
							Data = new DataInfo
							{
								Type = "units",
								Id = device.UnitId
							}
						}
					}
				}
			};

			var json = JsonConvert.SerializeObject(post);
			
			var result = await _butterflyMXService.OpenTheDoor(json);

			// The service's boolean alone decides which toast appears.
			if (result)
			{
				await ToastProvider.ShowSuccessToastAsync(LocalizedString("SuccesfullyOpenedDoor"));
				return; 
			}

			await ToastProvider.ShowErrorToastAsync(LocalizedString("DoorFailedToOpen"));
		}

		#endregion

		#region events

		public override void OnAppearing()
		{
			base.OnAppearing();

			// The load runs on a pool thread and is not awaited, so OnAppearing returns at once.
			// LoadData catches its own exceptions, so this task does not fault from them.
			Task.Run(async () =>
			{
				await LoadData();
			});
		}

		#endregion events
	}
}
