/*
 * Contract that takes an image stream and a compression amount and returns a stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace Zensano.Tenant.Contracts
{
    public interface IPhotoCompressionService
    {
        Stream compressImage(Stream image, int compressAmount);
    }
}
