/*
 * Wraps one door-release record as a tappable list item. The constructor copies display values
 * from the record, loads the thumbnail image source on a background task, and stores the owner's
 * callback. Taps run TappedCommand, which hands this item to that callback so the owner knows
 * which release was chosen.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Zensano.Data;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindableDoorRelease: BaseViewModel
    {
        private ImageSource _thumbnailImageSource;
        public string _mediumImage;
        private readonly Func<BindableDoorRelease, Task> _onDoorReleaseTapped;

        public BindableDoorRelease(ButterflyDoorReleaseData butterflyDoorRelease, Func<BindableDoorRelease, Task> onDoorReleaseTapped)
        {
            // Joins the release name and release type with " - ", so name "A" and type "B" display
            // as "A - B".
            Name = $"{butterflyDoorRelease.Attributes.Name} - {butterflyDoorRelease.Attributes.DoorReleaseType}";
            // The record's timestamp is converted to the device's local time zone for display.
            CreatedAt = butterflyDoorRelease.Attributes.CreatedAt.ToLocalTime();

            // Fire-and-forget. The thumbnail is assigned later through the property setter
            // (SetProperty) rather than the field, so a bound image can pick it up after
            // construction.
            _ = Task.Run(() =>
            {
                ThumbnailImageSource = ImageSource.FromUri(new Uri(butterflyDoorRelease.Attributes.ThumbnailUrl));

            });

            MediumImage = butterflyDoorRelease.Attributes.MediumUrl;
            DeviceName = butterflyDoorRelease.Attributes.DeviceName;
            TappedCommand = new AsyncCommand(OnDoorReleaseTapped);
            // Assigning the callback after creating the command is fine because the command only
            // reads the field when it runs.
            _onDoorReleaseTapped = onDoorReleaseTapped;
        }

        public string Name { get; set; }
        public DateTime CreatedAt { get; set; }
        

        public ImageSource ThumbnailImageSource
        {
            get => _thumbnailImageSource;
            set => SetProperty(ref _thumbnailImageSource, value);
        }

        public string MediumImage
        {
            get => _mediumImage;
            set => SetProperty(ref _mediumImage, value);
        }

        public string DeviceName { get; set; }
        public ICommand TappedCommand { get; set; }

        /// <summary>
        /// Passes this item so the shared handler can read its MediumImage.
        /// </summary>
        private Task OnDoorReleaseTapped() => _onDoorReleaseTapped.Invoke(this);
    }
}
