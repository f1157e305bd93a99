/*
 * Relays a send request to the action last assigned. SendMessageAction must be set first, or
 * SendMessage throws.
 */
using System;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class KeyboardService : IKeyboardService
    {
        public Action SendMessageAction { get; set; }

        public void SendMessage()
        {
            SendMessageAction.Invoke();
        }
    }
}
