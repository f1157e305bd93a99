/*
 * A named list of parking passes that implements INotifyPropertyChanged itself. Its change event
 * sits on a private handler exposed through explicit add and remove accessors. Only NameIsVisible
 * raises notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Zensano.Tenant.Mobile.Core;

namespace Zensano.Tenant
{
	public class BindableParkingPassGroup : List<BindableParkingPass>, INotifyPropertyChanged
	{
		#region Backing Fields
		bool _nameIsVisible;

		event PropertyChangedEventHandler _propertyHandler;
		#endregion

		#region Constructors
		/// <summary>
		/// The base constructor copies the items into this list. ParkingPasses keeps the caller's
		/// list, so later changes to one do not appear in the other.
		/// </summary>
		public BindableParkingPassGroup(string name, List<BindableParkingPass> parkingPasses) : base(parkingPasses)
		{
			Name = name;
			ParkingPasses = parkingPasses;
		}
		#endregion

		#region Properties
		[LocalizedString]
		public string Name { get; private set; }

		public bool NameIsVisible { 
			get { return _nameIsVisible; }
			set { SetProperty(ref _nameIsVisible, value);}
		}

		public List<BindableParkingPass> ParkingPasses { get; private set; }
		#endregion

		#region Methods
		protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
		{
			_propertyHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected bool SetProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
		{
			// Equal values raise no event and return false. The static object.Equals compares
			// them, which also handles nulls.
			if (Equals(prop, value))
				return false;

			prop = value;
			RaisePropertyChanged(propertyName);

			return true;
		}
		#endregion

		#region PropertyChanged Implementation
		public event PropertyChangedEventHandler PropertyChanged
		{
			add => _propertyHandler += value;
			remove => _propertyHandler -= value;
		}
		#endregion
	}
}
