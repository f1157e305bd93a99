/*
 * Flattened keychain summary: name, start and end times, weekdays as one string, a virtual key
 * count and per-recipient KeychainUserDetails.
 */
using Zensano.Data;

using System.Collections.Generic;
using System.Dynamic;

namespace Zensano.Data
{
    public class ButterflyKeychainDetails
    {
        public string EndTime { get; set; }
        public string Name { get; set; }
        public string StartTime { get; set; }
        public List<KeychainUserDetails> UserDetails { get; set; }
        public int VirtualKeyCount { get; set; }
        public string Weekdays { get; set; }
    }
}
