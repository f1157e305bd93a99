/*
 * Exposes a visitor image, given as a URI string, as a bindable ImageSource.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using FFImageLoading;

namespace Zensano.Tenant
{
    public class ButterflyVisitorPreviewViewModel : BaseButterflyMXViewModel
    {
        ImageSource _mediumImageSource;

        public ButterflyVisitorPreviewViewModel ( String mediumImage )
        {
            // The source is set on a thread-pool thread, so MediumImageSource stays null until
            // that task runs; a malformed string throws inside the task, not here.
            Task.Run (() =>
            {
                MediumImageSource = ImageSource.FromUri ( new Uri (mediumImage) );
            } );
        }

        public ImageSource MediumImageSource
        {
            get => _mediumImageSource;
            set => SetProperty ( ref _mediumImageSource, value );
        }
    }
}
