/*
 * Copies a ticket's domain fields into settable properties of a view-model type, collapsing the
 * creation timestamp into one display string at construction.
 */
using System;
using System.Collections.Generic;
using Zensano.Tenant.Domain;

namespace Zensano.Tenant
{
   public class BindableTicketDetails : BaseViewModel
    {
        public BindableTicketDetails(TicketDetails ticketDetails)
        {
            Subject = ticketDetails.Subject;
            CategoryAbrv = ticketDetails.CategoryAbrv;
            CategoryName = ticketDetails.CategoryName;
            TicketNumber = ticketDetails.TicketNumber;
            UnitName = ticketDetails.UnitName;
            Complaint = ticketDetails.Complaint;
            TicketFileEntryIds = ticketDetails.TicketFileEntryIds;
            // Both formats use the current culture, so the "/" date separator and the AM/PM
            // designator can vary by locale.
            string Date = ticketDetails.DateCreated.ToString("MM/dd/yy");
            string Time = ticketDetails.DateCreated.ToString("h:mm tt");
            // Joins the two parts with " @ ", so a time of 14:05 gives "<date> @ 2:05 PM"; this
            // value is computed once and does not track later timestamp changes.
            TicketDateCreated = Date + " @ " + Time;
        }

        public string CategoryAbrv { get; set; }
        public string CategoryName { get; set; }
        public string Complaint { get; set; }
        public string Subject { get; set; }
        public string TicketDateCreated { get; set; }
        public IEnumerable<Guid> TicketFileEntryIds { get; set; }
        public int TicketNumber { get; set; }
        public string UnitName { get; set; }
    }
}
