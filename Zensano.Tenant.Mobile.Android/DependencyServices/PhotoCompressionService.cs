/*
 * Decodes an image stream into an Android bitmap and re-encodes it as JPEG at the given quality.
 * The result comes back in a new in-memory stream rewound to its start.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using System.IO;
using Zensano.Tenant.Contracts;
using Android.Views;

[assembly: Xamarin.Forms.Dependency(typeof(Zensano.Tenant.Mobile.Droid.DependencyServices.PhotoCompressionService))]
namespace Zensano.Tenant.Mobile.Droid.DependencyServices
{
    public class PhotoCompressionService : IPhotoCompressionService
    {
        public Stream compressImage(Stream image, int compressAmount)
        {
            // Quality must be 1 to 100. Any other value returns null instead of a stream.
            if (compressAmount < 1 || compressAmount > 100) { return null; }
            // Rewinding lets a stream that was already read decode from its first byte, so the
            // input must be seekable.
            image.Position = 0;
            Bitmap bitmap = BitmapFactory.DecodeStream(image);
            var result = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, compressAmount, result);
            result.Position = 0;
            return result;
        }
    }
}
