/*
 * Holds a parking name with the start and end time of a booking.
 */
using System;

namespace Zensano.Data
{
    public class BookedReservation
    {
        public string ParkingName { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime StartTime { get; set; }
    }
}
