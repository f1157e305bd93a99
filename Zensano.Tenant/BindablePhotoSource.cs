/*
 * Exposes a file parameter's bytes to the UI as an image source, together with a bindable
 * selection flag.
 */
using System.IO;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindablePhotoSource : BaseViewModel
    { 
        private Zensano.Data.FileParameter fileParameter;
        private bool isSelected;

        public Zensano.Data.FileParameter FileParameter
        {
            get => fileParameter;
            set => SetProperty(ref fileParameter, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public Command RemoveFromListCommand { get; }

        /// <summary>
        /// Each read builds a new ImageSource whose factory wraps FileParameter.File in a fresh
        /// MemoryStream every time it is opened. The result is null while FileParameter is null.
        /// </summary>
        public ImageSource Source
        {
            get
            {
                if (FileParameter != null)
                {
                    return ImageSource.FromStream(() => new MemoryStream(FileParameter.File));
                }

                return null;
            }
        }
    }
}
