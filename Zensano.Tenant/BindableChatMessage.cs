/*
 * Wraps one chat message as a bindable chat-history item for the chat screen. The constructor
 * copies the message fields and keeps the optional confirm and retry callbacks. It turns the
 * chatbot response into navigation info and builds the photo list, either from inline bytes or
 * from file ids that the chat service turns into URLs. The commands then forward taps to those
 * callbacks, open a linked screen through the DI container, or show the ticket's request details.
 * The shared _chatbotResponseInfo field drives IsLinkedScreenEnabled, RequireConfirmation and the
 * navigation done by the linked-screen command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Zensano.Tenant.Domain;
using Zensano.Tenant.Mobile.Core;
using Zensano.Data;
using Zensano.Tenant.Controls.Compound;

namespace Zensano.Tenant
{
	public class BindableChatMessage : BindableChatHistoryItem
	{
		private BindableTicket _bindableTicket;
		private bool _isIncomingMessage;
		private bool _isLoading;
		private string _message;
		private bool _failedToSend;
		private bool _taskIsSelected;
		private string _linkedPageName;
		private ChatbotViewModelInfo _chatbotResponseInfo;
		private Func<Guid, Task> _retrySendAsync = null;
		private Func<bool, Task> _confirmActionAsync = null;
		private string _senderName;
		private string _confirmationButtonYes;
		private string _confirmationButtonNo;
		private string _transferToManagerText;
		private string _linkedScreenButtonText;

		public BindableChatMessage(IChatService chatService, ChatMessage chatMessage, BindableTicket bindableTicket, ChatbotResponseMessage chatbotResponse, BindableChatMessageActions actions)
			: base(chatMessage)
		{
			Photos = new ObservableCollectionFast<BindableChatPhoto>();
			IsLoading = false;

			BindableTicket = bindableTicket;
			Message = chatMessage.Message;
			TaskIsSelected = chatMessage.TaskIsSelected;
			IsIncomingMessage = chatMessage.IsIncomingMessage;
			TenantChatFileEntryIds = chatMessage.TenantChatFileEntryIds;
			SenderName = chatMessage.SenderDisplayName;
			SuppressTypingIndicator = chatMessage.SuppressTypingIndicator;

			// With null actions both callbacks stay null, and the confirmation and retry commands
			// then do nothing.
			this._confirmActionAsync = actions?.ConfirmActionAsync;
			this._retrySendAsync = actions?.RetrySendMessageAsync;

			ParseChatbotResponse(chatMessage, chatbotResponse);
			// Runs after TenantChatFileEntryIds is assigned above, because the fallback photo
			// source reads that property.
			SetMessagePhotosList(chatService, chatMessage);
			ConfirmationCommand = new AsyncCommand<bool>(async value => await ConfirmActionAsync(value));
			RetryMessageCommand = new AsyncCommand(ResendMessage);
			ShowRequestDetailsCommand = new AsyncCommand(ShowRequestDetails);
			OpenLinkedScreenCommand = new AsyncCommand(OpenLinkedScreenAsync);
		}

		public bool SuppressTypingIndicator { get; set; }

		public BindableTicket BindableTicket
		{
			get { return _bindableTicket; }
			set { SetProperty(ref _bindableTicket, value); }
		}

		/// <summary>
		/// Photo counts split into 1, 2, 3 and more than 3 (4 or more). With no photos every one of
		/// these flags is false.
		/// </summary>
		public bool HasMultiplePhotos => IsPhotoMessage && Photos.Count > 3;

		public bool HasOnePhoto => IsPhotoMessage && Photos.Count == 1;

		public bool HasThreePhotos => IsPhotoMessage && Photos.Count == 3;

		public bool HasTwoPhotos => IsPhotoMessage && Photos.Count == 2;

		public bool IsIncomingMessage
		{
			get { return _isIncomingMessage; }
			set { SetProperty(ref _isIncomingMessage, value); }
		}

		public bool IsLoading
		{
			get { return _isLoading; }
			set { SetProperty(ref _isLoading, value); }
		}

		public string LinkedPageText
		{
			get { return _linkedPageName; }
			set { SetProperty(ref _linkedPageName, value); }
		}

		public bool IsPhotoMessage => Photos.Any();

		public bool FailedToSend
		{
			get { return _failedToSend; }
			set { SetProperty(ref _failedToSend, value); }
		}

		/// <summary>
		/// A null or empty message counts as non-text, so a photo-only message has IsTextMessage
		/// false.
		/// </summary>
		public bool IsTextMessage => !string.IsNullOrEmpty(Message);

		public string Message
		{
			get { return _message; }
			set { SetProperty(ref _message, value); }
		}

		public ObservableCollectionFast<BindableChatPhoto> Photos { get; }

		public ICommand ConfirmationCommand { get; }

		public ICommand RetryMessageCommand { get; }

		public ICommand ShowRequestDetailsCommand { get; }

		public ICommand OpenLinkedScreenCommand { get; }

		public bool TaskIsSelected
		{
			get { return _taskIsSelected; }
			set { SetProperty(ref _taskIsSelected, value); }
		}

		/// <summary>
		/// False both when there is no chatbot info and when ChatbotHelper mapped the redirection
		/// to no view model type, as in its default branch.
		/// </summary>
		public bool IsLinkedScreenEnabled => _chatbotResponseInfo?.ViewModelType != null;

		/// <summary>
		/// Comparing with true turns a missing chatbot info (null) into false.
		/// </summary>
		public bool RequireConfirmation => _chatbotResponseInfo?.RequireConfirmation == true;

		public IEnumerable<Guid> TenantChatFileEntryIds { get; }

		public string SenderName
		{
			get { return _senderName; }
			set { SetProperty(ref _senderName, value); }
		}

		public string ConfirmationButtonYes
		{
			get { return _confirmationButtonYes; }
			set { SetProperty(ref _confirmationButtonYes, value); }
		}

		public string ConfirmationButtonNo
		{
			get { return _confirmationButtonNo; }
			set { SetProperty(ref _confirmationButtonNo, value); }
		}

		public string TransferToManagerText
		{
			get { return _transferToManagerText; }
			set { SetProperty(ref _transferToManagerText, value); }
		}

		public string LinkedScreenButtonText
		{
			get { return _linkedScreenButtonText; }
			set { SetProperty(ref _linkedScreenButtonText, value); }
		}

		private async Task ConfirmActionAsync(bool isConfirmed)
		{
			if (_confirmActionAsync != null)
			{
				await _confirmActionAsync(isConfirmed);
			}
		}

		/// <summary>
		/// Passes the base item's InternalId so the owner of the callback can find which message to
		/// resend.
		/// </summary>
		private async Task ResendMessage()
		{
			if (_retrySendAsync != null)
			{
				await _retrySendAsync(InternalId);
			}
		}

		/// <summary>
		/// Inline photo bytes take precedence, and the file ids are used only when Photos is null.
		/// Inline photos keep the default Guid as Id.
		/// </summary>
		private void SetMessagePhotosList(IChatService chatService, ChatMessage chatMessage)
		{
			if (chatMessage.Photos != null)
			{
				foreach (var photo in chatMessage.Photos)
				{
					// The factory opens a new stream over the same byte array each time the image
					// source is read, so the image can be loaded more than once.
					Photos.Add(new BindableChatPhoto
					{
						PhotoSource = ImageSource.FromStream(() => new MemoryStream(photo))
					});
				}
			}
			else if (TenantChatFileEntryIds?.Any() == true)
			{
				foreach (var id in this.TenantChatFileEntryIds)
				{
					// The string must be an absolute URI, or the Uri constructor throws.
					var url = new Uri(chatService.GetChatPhotoUrl(id));

					Photos.Add(new BindableChatPhoto
					{
						PhotoSource = ImageSource.FromUri(url),
						Id = id
					});
				}
			}
		}

		/// <summary>
		/// Sets the default button labels and then derives the chatbot info. A message with
		/// AskForHumanAgent forces confirmation even when the response's HumanAgent flag was false.
		/// With no chatbot info, LinkedPageText is left unset.
		/// </summary>
		private void ParseChatbotResponse(ChatMessage message, ChatbotResponseMessage chatbotResponse)
		{
			this.ConfirmationButtonNo = "No";
			this.ConfirmationButtonYes = "Yes";
			this.TransferToManagerText = "\r\nTransfer me to the Manager";
			this.LinkedScreenButtonText = "Go";

			_chatbotResponseInfo = ChatbotHelper.GetViewModelInfo(chatbotResponse);

			if (_chatbotResponseInfo != null)
			{
				if (!_chatbotResponseInfo.RequireConfirmation && message.AskForHumanAgent)
				{
					_chatbotResponseInfo.RequireConfirmation = true;
				}

				// Example: PageName "Lease Details" gives a line break followed by Take me to
				// "Lease Details".
				LinkedPageText = _chatbotResponseInfo.ViewModelType != null ? $"\r\nTake me to \"{_chatbotResponseInfo.PageName}\"" : string.Empty;
			}

			// Raised by hand because both properties are computed from the plain field
			// _chatbotResponseInfo, which SetProperty does not track.
			RaisePropertyChanged(nameof(IsLinkedScreenEnabled));
			RaisePropertyChanged(nameof(RequireConfirmation));
		}

		private string LocalizedString(string nameofKey)
		{
			try
			{
				return ResourceLoader.Instance.GetString(nameofKey).Value;
			}
			catch
			{

				return nameofKey;
			}
		}

		/// <summary>
		/// Attached as ExternalInitialization on a view model pushed by OpenLinkedScreenAsync. The
		/// async initialization runs on the thread pool and is not awaited, so the caller continues
		/// at once.
		/// </summary>
		private void InitializeViewModelFromChatbotResponse(BaseViewModel viewModel)
		{
			if (!IsLinkedScreenEnabled)
			{
				return;
			}

			Task.Run(async () =>
			{
				await viewModel.InitializeViewModelFromChatbotResponseAsync(_chatbotResponseInfo);
			});
		}

		/// <summary>
		/// Clearing the flag hides the confirmation buttons. Without chatbot info there is nothing
		/// to clear.
		/// </summary>
		public void RemoveConfirmationButtons()
		{
			if (_chatbotResponseInfo != null)
			{
				_chatbotResponseInfo.RequireConfirmation = false;
				RaisePropertyChanged(nameof(RequireConfirmation));
			}
		}

		/// <summary>
		/// Takes one of three navigation paths by view model type, and any exception ends in the
		/// generic error toast.
		/// </summary>
		private async Task OpenLinkedScreenAsync()
		{
			if (_chatbotResponseInfo?.ViewModelType == null)
			{
				await ToastProvider.ShowGenericErrorToastAsync();
				return;
			}

			try
			{
				// Maintenance and Rent are shown inside the root page container, and the current
				// page is then popped instead of pushing a new page.
				if (_chatbotResponseInfo.ViewModelType == typeof(MaintenancePageViewModel) ||
					_chatbotResponseInfo.ViewModelType == typeof(RentViewModel))
				{
					BaseViewModel containerPageViewModel = _chatbotResponseInfo.ViewModelType == typeof(MaintenancePageViewModel) ? DIContainer.Instance.Resolve<MaintenancePageViewModel>() : DIContainer.Instance.Resolve<RentViewModel>();

					var rootPage = (RootPage)NavPage.GetRootPage();

					rootPage.Show(containerPageViewModel);

					await NavPage.PopPageAsync(animated: true, invalidatePrevious: false);
				}
				else if (_chatbotResponseInfo.ViewModelType == typeof(ChatPageViewModel))
				{
					// The parse is case-sensitive, and on failure selectedTab keeps the default
					// ChatPageTab value.
					Enum.TryParse(_chatbotResponseInfo.PageTab, false, out ChatPageTab selectedTab);
					var chatPage = DIContainer.Instance.Resolve<ChatPageViewModel>();
					await chatPage.TabSelectorCommand.ExecuteAsync(selectedTab);
				}
				else
				{
					// The resolved type must derive from BaseViewModel, or the cast throws and is
					// caught below.
					var vm = (BaseViewModel)DIContainer.Instance.Resolve(_chatbotResponseInfo.ViewModelType);
					vm.ExternalInitialization = InitializeViewModelFromChatbotResponse;

					var page = PageResolver.ResolvePage(vm);
					await NavPage.PushPageAsync(page, animated: true);
				}



			}
			catch (Exception ex)
			{
				_ = ex;
				await ToastProvider.ShowGenericErrorToastAsync();
			}
		}

		/// <summary>
		/// Flags the shared chat view model as viewing an external screen before pushing.
		/// BindableTicket must be non-null here, and its Id is passed as a typed constructor
		/// parameter together with a boolean parameter.
		/// </summary>
		private async Task ShowRequestDetails()
		{
			DIContainer.Instance.Resolve<ChatPageViewModel>().IsViewingExternalScreen = true;

			var vm = DIContainer.Instance.Resolve<RequestDetailsViewModel>(
				new TypedParameter(BindableTicket.Id.GetType(), BindableTicket.Id),
				true.ToDIParameter());

			var page = PageResolver.ResolvePage(vm);
			await NavPage.PushPageAsync(page, animated: true);
		}
	}
}
