/*
 * A guest on an event: name, email, an id, and flags for being a minor or a resident.
 */
using System;

namespace Zensano.Data
{
    public class EventGuest
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public Guid Id { get; set; }

        public bool IsMinor { get; set; }

        public bool IsResident { get; set; }

        public string LastName { get; set; }
    }
}
