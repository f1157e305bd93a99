/*
 * Holds the title, message text and update link the update pop-up shows; each setter goes through
 * SetProperty so bound views see changes.
 */
namespace Zensano.Tenant
{
    public class AppUpdatePopupViewModel : BaseViewModel
    {
        private string _messageContent;
        private string _messageTitle;
        private string _updateLink;

        public AppUpdatePopupViewModel()
        {
        }

        #region -- Public properties --

        public string MessageContent { get => _messageContent; set => SetProperty(ref _messageContent, value); }

        public string MessageTitle { get => _messageTitle; set => SetProperty(ref _messageTitle, value); }

        /// <summary>
        /// The page passes this to new Uri on tap, so it must be an absolute URI string.
        /// </summary>
        public string UpdateLink { get => _updateLink; set => SetProperty(ref _updateLink, value); }

        #endregion

        public override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
