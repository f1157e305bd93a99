/*
 * Holds one count entry per notification category, such as chat messages, lease notices and rent
 * charges; each entry pairs a Guid id with an integer value.
 */
using System;

namespace Zensano.Data
{
    public class PushNotificationCountDto
    {
        public PushNotificationCountItemDto ChatMessageCount { get; set; }

        public PushNotificationCountItemDto LeaseNotificationCount { get; set; }

        public PushNotificationCountItemDto RentChargesCount { get; set; }

        public PushNotificationCountItemDto RequestUpdateCount { get; set; }

        public PushNotificationCountItemDto TenantNotificationCount { get; set; }
    }

    public class PushNotificationCountItemDto
    {
        public Guid Id { get; set; }

        public int Value { get; set; }
    }
}
