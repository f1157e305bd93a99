/*
 * Describes parking passes, single parking spots with optional start and end times, and three
 * flags for a property's parking setup.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class ParkingPass
    {        
        public DateTime? DateCreated { get; set; }        
        /// <summary>
        /// A pass carries license plates as one string, and spots both as a list and as a single
        /// name.
        /// </summary>
        public string LicensePlates { get; set; }        
        public DateTime? EndTime { get; set; }        
        public Guid Id { get; set; }        
        public List<string> ParkingSpots { get; set; }        
        public DateTime? StartTime { get; set; }        
        public string ParkingSpot { get; set; }        
        /// <summary>
        /// Amounts are strings, so they hold text as given and are not summed or compared as
        /// numbers here.
        /// </summary>
        public string TotalAmount { get; set; }        
        public string TaxAmount { get; set; }        
        public string BaseAmount { get; set; }
    }
    public class ParkingSpot
    {
        public DateTime? EndTime { get; set; }        
        public Guid Id { get; set; }        
        public string Name { get; set; }        
        public DateTime? StartTime { get; set; }
    }
    public class PropertyParkingSetupInfo
    {
        public bool ContainsParkingSpots { get; set; }        
        public bool Enabled { get; set; }        
        public bool IsPaymentInfoSet { get; set; }
    }
}
