/*
 * Request, filter and lookup models for maintenance tickets. They cover a new request with
 * optional unit, category and appointment ids, a filter by open state and page size, a ticket log,
 * and category and status lookups built on BaseLookup.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class MainteananceRequest
    {
        public string CategoryName { get; set; }

        public string Complaint { get; set; }

        public bool HasPermissionToEnter { get; set; }

        public string Subject { get; set; }

        public Guid? TenantAppPreferredAppointmentId { get; set; }

        public Guid? TenantAppTicketCategoryId { get; set; }

        public Guid? UnitId { get; set; }
    }

    public class FindTicketModel
    {
        public bool Open { get; set; }

        public int PageSize { get; set; }
    }

    public class TicketLogDto
    {
        public DateTime DateCreated { get; set; }

        public DateTime DateUpdated { get; set; }

        public Guid Id { get; set; }

        public IEnumerable<Message> Messages { get; set; }
    }

    public class MaintenanceCategoryLookup : BaseLookup
    {
        public int? DisplayGridPosition { get; set; }

        public int? SortOrder { get; set; }

        /// <summary>
        /// Fills unset values so sorting never meets null. A missing grid position becomes 0 and a
        /// missing sort order becomes int.MaxValue, which puts unordered categories last in an
        /// ascending sort. Values already set are kept, so a second call changes nothing.
        /// </summary>
        public void ProcessDetails()
        {
            DisplayGridPosition = DisplayGridPosition ?? 0;
            SortOrder = SortOrder ?? int.MaxValue;
        }
    }

    public class MaintenanceTicketStatusLookup : BaseLookup
    {
    }
}
