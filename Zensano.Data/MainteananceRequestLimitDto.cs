/*
 * Pairs the current maintenance request count with the allowed maximum.
 */
namespace Zensano.Data
{
    public class MainteananceRequestLimitDto 
    {
        public int ExistingRequestCount { get; set; }

        public int MaxRequestCount { get; set; }
    }
}
