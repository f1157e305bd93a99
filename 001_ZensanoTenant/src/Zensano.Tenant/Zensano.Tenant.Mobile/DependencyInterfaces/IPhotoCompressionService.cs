using System.IO;
using System.Threading.Tasks;

namespace Zensano.Tenant.Contracts
{
    public interface IPhotoCompressionService
    {
        byte[] Compress(
            string sourceFilePath,
            string targetFilePath,
            int quality,
            int maxWidth = 1280,
            int maxHeight = 720,
            bool useSquare = false);

        string Compress(
            Stream sourceStream,
            string targetFilePath,
            int quality,
            int maxWidth = 1280,
            int maxHeight = 720,
            bool useSquare = false);

        byte[] GetBytes(
            Stream sourceStream,
            int quality,
            int maxWidth = 1280,
            int maxHeight = 720,
            bool useSquare = false);

        Task<byte[]> GetBytesAsync(
            string sourceFilePath,
            int quality,
            int maxWidth = 1280,
            int maxHeight = 720,
            bool useSquare = false);

        Task<string> GetBytesAsync(
            Stream sourceStream,
            string targetFilePath,
            int quality,
            int maxWidth = 1280,
            int maxHeight = 720,
            bool useSquare = false);
    }
}
