/*
 * Binds BaseResponse to NotificationMessage and defines a DTO carrying a notification's Guid id,
 * subject, message text and creation time.
 */
using System;
using System.Net.Http;

namespace Zensano.Data
{
    public class FindNotificationMessageResponse: BaseResponse<NotificationMessage>
    {
    }

    public class NotificationMessageDto
    {
        public DateTime DateCreated { get; set; }

        public Guid Id { get; set; }

        public string Message { get; set; }

        public string Subject { get; set; }
    }
}
