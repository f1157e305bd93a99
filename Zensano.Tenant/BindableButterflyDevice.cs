/*
 * Wraps a ButterflyDevice for data binding: the constructor copies its id, name, type and unit id
 * into settable properties and turns the supplied callback into a tap command.
 */
using System;
using Zensano.Data;
using Xamarin.CommunityToolkit.ObjectModel;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Zensano.Tenant
{
    public class BindableButterflyDevice : BaseViewModel
    {
        public BindableButterflyDevice ( ButterflyDevice domain, Func<BindableButterflyDevice, Task> onButterflyDeviceTapped )
        {
            Name = domain.Attributes.Name;
            Id = domain.Id;
            Type = domain.Type;
            UnitId = domain.UnitId;

            _onButterflyDeviceTapped = onButterflyDeviceTapped;
            TappedCommand = new AsyncCommand ( OnDeviceTappedAsync );
        }

        public String Id { get; set; }

        public String Name { get; set; }

        public String UnitId { get; set; }

        public ICommand TappedCommand { get; set; }

        public String Type { get; set; }


        readonly Func<BindableButterflyDevice, Task> _onButterflyDeviceTapped;

        /// <summary>
        /// TappedCommand runs this method, which passes this wrapper itself to the callback so the
        /// handler knows which device was tapped.
        /// </summary>
        Task OnDeviceTappedAsync ()
        {
            return _onButterflyDeviceTapped.Invoke ( this );
        }

    }
}
