/*
 * Wraps one recipient name for binding in a list row. Its delete command removes nothing itself:
 * it only hands this instance to the callback that the owner supplied.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant
{
    public class BindableRecipient : BaseViewModel
    {
        private string _name;
        /// <summary>
        /// Supplied by the owner and invoked with this instance each time DeleteRecipientCommand
        /// runs. The task it returns becomes the command's task.
        /// </summary>
        private readonly Func<BindableRecipient, Task> _onDeleteRecipientTapped;

        public BindableRecipient(string name, Func<BindableRecipient, Task> onDeleteRecipientTapped)
        {
            Name = name;
            _onDeleteRecipientTapped = onDeleteRecipientTapped;

            DeleteRecipientCommand = new AsyncCommand(DeleteRecipientAsync);
        }

        public ICommand DeleteRecipientCommand { get; set; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private Task DeleteRecipientAsync()
        {
            return _onDeleteRecipientTapped.Invoke(this);
        }
    }
}
