/*
 * Holds one attendee badge: initials and an optional profile photo URI, built either empty or from
 * an event guest.
 */
using System;

namespace Zensano.Tenant
{
    public class GuestInitial
    {
        public GuestInitial()
        {
        }

        public GuestInitial(Zensano.Data.EventGuest eg)
        {
            // Math.Min stops Substring from throwing on an empty name; an empty name adds no
            // letter.
            Initials = eg.FirstName.Substring(0, Math.Min(1, eg.FirstName.Length)) + eg.LastName.Substring(0, Math.Min(1, eg.LastName.Length));
            HasProfilePic = false;
        }

        public string Initials { get; set; }

        public Uri ProfilePhotoUri { get; set; }

        public bool HasProfilePic { get; set; }
    }
}
