/*
 * Carries the details of one event: dates, property and location, capacity and age rules, images,
 * description, guests, a participation flag and a changes flag.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class EventDetailDto
    {        
        public Guid Id { get; set; }        
        public string Name { get; set; }        
        public DateTime StartDate { get; set; }        
        public DateTime EndDate { get; set; }        
        public DateTime DateUpdated { get; set; }        
        public string PropertyName { get; set; }        
        public string EventLocation { get; set; }        
        /// <summary>
        /// GuestsAllowed, AttendeesLimit and MinimumAge are nullable, so each can hold no value,
        /// while AttendeesRegistered is always a number. Nothing in this class checks it against
        /// AttendeesLimit.
        /// </summary>
        public int? GuestsAllowed { get; set; }        
        public int AttendeesRegistered { get; set; }        
        public int? AttendeesLimit { get; set; }        
        public bool AdultsOnly { get; set; }        
        public int? MinimumAge { get; set; }        
        public string EventImage { get; set; }        
        public string Thumbnail { get; set; }        
        public string Description { get; set; }        
        public bool IsParticipating { get; set; }        
        public IEnumerable<EventGuest> EventGuests { get; set; }        
        public bool ContainsChanges { get; set; }
    }
}
