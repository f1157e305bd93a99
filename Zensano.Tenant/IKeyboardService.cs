/*
 * Exposes a settable send-message Action alongside a SendMessage method.
 */
using System;

namespace Zensano.Tenant
{
    public interface IKeyboardService
    {
        Action SendMessageAction { get; set; }

        void SendMessage();
    }
}
