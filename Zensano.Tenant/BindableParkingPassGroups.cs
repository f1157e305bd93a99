/*
 * Builds two pass groups, active first and then expired, each with a title from LocalizedString.
 * It places both in one observable collection for a grouped list to bind to.
 */
using System.Collections.Generic;
using Zensano.Tenant.Mobile.Core;

namespace Zensano.Tenant
{
	public class BindableParkingPassGroups : BaseViewModel
	{
		public BindableParkingPassGroups(List<BindableParkingPass> activePasses, List<BindableParkingPass> expiredPasses)
		{
			ActiveParkingPasses = new BindableParkingPassGroup(LocalizedString("ActiveParkingPasses"), activePasses);
			ExpiredParkingPasses = new BindableParkingPassGroup(LocalizedString("ExpiredParkingPasses"), expiredPasses);
			BindableParkingPasses = new ObservableCollectionFast<BindableParkingPassGroup>()
			{
				ActiveParkingPasses,
				ExpiredParkingPasses
			};
			// The collection is an auto-property set in the constructor, so its change is raised
			// by hand.
			RaisePropertyChanged(nameof(BindableParkingPasses));
		}

		public BindableParkingPassGroup ActiveParkingPasses { get; private set; }

		public ObservableCollectionFast<BindableParkingPassGroup> BindableParkingPasses { get; private set; }

		public BindableParkingPassGroup ExpiredParkingPasses { get; private set; }
	}
}
