/*
 * Holds one emergency message with its creation time, string id, read flag and message type.
 */
using System;

namespace Zensano.Data
{
    public class EmergencyMessage
    {
        public DateTime DateCreated { get; set; }

        public string Id { get; set; }

        public string Message { get; set; }

        public bool Read { get; set; }

        public EmergencyMessageType Type { get; set; }
    }
}
