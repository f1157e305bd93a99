/*
 * Task record with a name, number, apartment and nullable issued and finished dates.
 */
using System;

namespace Zensano.Data
{
    public class TaskInfo
    {
        public string Apartment { get; set; }
        public DateTime? DateFinished { get; set; }
        public DateTime? DateIssued { get; set; }
        public string TaskName { get; set; }
        public string TaskNumber { get; set; }
    }
}
