/*
 * Holds one chat photo's image source and id, and opens the photo in a full-screen preview page.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Zensano.Tenant.Controls.Compound;

namespace Zensano.Tenant
{
	public class BindableChatPhoto : BaseViewModel
	{
		public BindableChatPhoto()
		{
			ShowPhotoFullscreenCommand = new AsyncCommand(ShowPhotoFullScreen);
		}

		public Guid Id { get; set; }

		public ImageSource PhotoSource { get; set; }

		public IAsyncCommand ShowPhotoFullscreenCommand { get; }

		/// <summary>
		/// Marks the chat view model as viewing an external screen, then pushes a previewable PNG
		/// preview. The photo's Id serves as both its name string and its id.
		/// </summary>
		private async Task ShowPhotoFullScreen()
		{
			DIContainer.Instance.Resolve<ChatPageViewModel>().IsViewingExternalScreen = true;
			var viewModel = DIContainer.Instance.Resolve<CTPreviewPageViewModel>();

			viewModel.Title = LocalizedString(nameof(Global.Chat));
			viewModel.IsPreviewable = true;
			viewModel.FileExtension = ".png";

			var page = new CTPreviewPage(viewModel);
			page.SetImageSource(PhotoSource, Id.ToString(), Id);
			await NavPage.PushPageAsync(page, animated: true);
		}
	}
}
