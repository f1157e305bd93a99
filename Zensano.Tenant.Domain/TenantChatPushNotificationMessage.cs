/*
 * Carries one chat message for a tenant as plain settable properties: text, photos as raw byte
 * arrays, optional property id, sender display name and a flag for asking for a human agent. It
 * has no behavior. Until set, reference properties are null, the flag is false and the Guid ids
 * are empty.
 */
#region Using Directives
using System;
using System.Collections.Generic;
#endregion

namespace Zensano.Tenant.Domain
{
	/// <summary>
	/// Class TenantChatPushNotificationMessage.
	/// </summary>
	public class TenantChatPushNotificationMessage
	{
		public DateTime DateCreated { get; set; }

		public Guid Id { get; set; }

		public string Message { get; set; }

		public List<byte[]> Photos { get; set; }

		public Guid? PropertyId { get; set; }

		public Guid TenantId { get; set; }

		public string AdditionalInformation { get; set; }

		public bool AskForHumanAgent { get; set; }

		public string SenderDisplayName { get; set; }
	}
}
