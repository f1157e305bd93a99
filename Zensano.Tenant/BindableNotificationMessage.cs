/*
 * Wraps a NotificationMessage as a bindable chat history item that shows its subject and message
 * and can open its attachments. The command first calls the owner's callback. It then resolves
 * NotificationAttachmentsViewModel from the container with the subject and the attachment list,
 * and pushes the matching page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Xamarin.CommunityToolkit.ObjectModel;
using Zensano.Data;

namespace Zensano.Tenant
{
	public class BindableNotificationMessage : BindableChatHistoryItem
	{
		private readonly List<NotificationAttachment> _attachments;
		private readonly Action _onViewAttachments;
		private string _message;
		private string _subject;

		public BindableNotificationMessage(NotificationMessage notificationMessage, Action onViewAttachments)
			: base(notificationMessage)
		{
			// The list is held by reference, so the attachments page receives the same list
			// instance the message holds.
			_attachments = notificationMessage.Attachments;
			_onViewAttachments = onViewAttachments;

			Subject = notificationMessage.Subject;
			Message = notificationMessage.Message;

			ViewAttachmentsCommand = new AsyncCommand(ViewAttachmentsAsync);
		}

		/// <summary>
		/// A null list and an empty list both count as having no attachments.
		/// </summary>
		public bool HasAttachments => _attachments?.Any() == true;

		public string Message
		{
			get { return _message; }
			set { SetProperty(ref _message, value); }
		}

		public string Subject
		{
			get { return _subject; }
			set { SetProperty(ref _subject, value); }
		}

		public ICommand ViewAttachmentsCommand { get; }

		private async Task ViewAttachmentsAsync()
		{
			_onViewAttachments?.Invoke();

			// The two typed parameters are matched by type, string for the subject and
			// List<NotificationAttachment> for the list.
			var vm = DIContainer.Instance.Resolve<NotificationAttachmentsViewModel>(
				new TypedParameter(typeof(string), Subject),
				new TypedParameter(typeof(List<NotificationAttachment>), _attachments));

			var page = PageResolver.ResolvePage(vm);
			await NavPage.PushPageAsync(page, animated: true);
		}
	}
}
