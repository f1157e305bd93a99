/*
 * Picks or takes a photo as a stream, reads an image's rotation from its file path, and returns a
 * rotated image as bytes.
 */
using System.IO;
using System.Threading.Tasks;

namespace Zensano.Tenant
{
    public interface IPhotoPickerService
    {
        int GetImageRotation(string filePath);

        Task<Stream> PickPhotoAsync();

        byte[] RotateImage(Stream imageStream, string filePath);

        Task<Stream> TakePhotoAsync();
    }
}
