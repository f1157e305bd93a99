/*
 * Carries one notification for a tenant as settable properties: subject, message, attachments,
 * creation time, tenant id and optional property id. PropertyId is nullable, so a notification can
 * have no property, while TenantId always holds a value.
 */
#region Using Directives
using Zensano.Data;
using System;
using System.Collections.Generic;
#endregion

namespace Zensano.Tenant.Domain
{
	/// <summary>
	/// Class TenantNotificationPushNotificationMessage.
	/// </summary>
	public class TenantNotificationPushNotificationMessage
	{
		public List<NotificationAttachment> Attachments { get; set; }

		public DateTime DateCreated { get; set; }

		public Guid Id { get; set; }

		public string Message { get; set; }

		public Guid? PropertyId { get; set; }

		public string Subject { get; set; }

		public Guid TenantId { get; set; }
	}
}
