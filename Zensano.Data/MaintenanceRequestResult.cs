/*
 * Result of a maintenance request: its Guid id, its status, and any error text.
 */
using Zensano.Data.Enum;
using System;

namespace Zensano.Data
{
    public class MaintenanceRequestResult
    {
        public string Error { get; set; }

        public Guid Id { get; set; }

        public MaintenanceRequestStatus Status { get; set; }
    }
}
