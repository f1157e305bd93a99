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
        public Stream compressImage(Stream _image, int _compressAmount)
        {
            if (_compressAmount < 1 || _compressAmount > 100) { return null; }
            _image.Position = 0;
            Bitmap _bitmap = BitmapFactory.DecodeStream(_image);
            var _result = new MemoryStream();
            _bitmap.Compress(Bitmap.CompressFormat.Jpeg, _compressAmount, _result);
            _result.Position = 0;
            return _result;
        }
    }
}
