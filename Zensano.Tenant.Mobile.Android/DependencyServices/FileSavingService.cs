/*
 * Writes a byte array as a new file in a Downloads folder and reports the outcome as a
 * StoreFileResult instead of throwing. StoreFileToDownloadsAsync first rejects empty data and
 * unusable names. DataFolder then picks the base directory, and FreePath finds a name not yet
 * taken. The file is opened with CreateNew, so an existing file is never overwritten. Folder
 * errors map to ExternalDirectoryInaccessible, and errors while writing map to GenericError.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Zensano.Data;
using Zensano.Tenant.Domain.Common;

[assembly: Xamarin.Forms.Dependency(typeof(Zensano.Tenant.Mobile.Droid.DependencyServices.FileSavingService))]
namespace Zensano.Tenant.Mobile.Droid.DependencyServices
{
    /// <summary>
    /// Saves a file into the device's Downloads folder: here Downloads under STANDIN_DATA_DIR (or under a folder in the
    /// system temp dir). A name already taken gets " (1)", " (2)"... as Android's Downloads does.
    /// </summary>
    public class FileSavingService : IFileSavingService
    {
        public async Task<StoreFileResult> StoreFileToDownloadsAsync(byte[] bytes, string fileName)
        {
            // Null and zero-length arrays both give InvalidBytes, so an empty file is never
            // created.
            if (bytes == null || bytes.Length == 0)
                return new StoreFileResult(StoreFileResultType.InvalidBytes);
            // Rejects blank names, characters the platform forbids, any path separator, and names
            // made only of dots such as "." or "..".
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || fileName.IndexOfAny(new[] { '/', '\\' }) >= 0 || fileName.Trim('.').Length == 0)
                return new StoreFileResult(StoreFileResultType.InvalidFileName);

            string folder;
            try
            {
                folder = Path.Combine(DataFolder(), "Downloads");
                Directory.CreateDirectory(folder);
            }
            catch (Exception)
            {
                return new StoreFileResult(StoreFileResultType.ExternalDirectoryInaccessible);
            }

            try
            {
                // The name is trimmed only here, after validation has checked the untrimmed form.
                var path = FreePath(folder, fileName.Trim());
                // If another writer takes the chosen name between FreePath and this open,
                // CreateNew throws and the result is GenericError.
                using (var stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
                    await stream.WriteAsync(bytes, 0, bytes.Length);
                Console.WriteLine($"[device] file saved to {path}");
                return new StoreFileResult(StoreFileResultType.Success, path);
            }
            catch (Exception)
            {
                return new StoreFileResult(StoreFileResultType.GenericError);
            }
        }

        static string DataFolder()
        {
            // A blank or unset STANDIN_DATA_DIR falls back to a fixed folder under the system temp
            // path.
            var folder = Environment.GetEnvironmentVariable("STANDIN_DATA_DIR");
            return string.IsNullOrWhiteSpace(folder) ? Path.Combine(Path.GetTempPath(), "zensano-standin-data") : folder;
        }

        static string FreePath(string folder, string fileName)
        {
            var path = Path.Combine(folder, fileName);
            var name = Path.GetFileNameWithoutExtension(fileName);
            var extension = Path.GetExtension(fileName);
            // Example: if report.pdf and report (1).pdf exist, i=1 is taken and i=2 gives report
            // (2).pdf.
            for (var i = 1; File.Exists(path); i++)
                path = Path.Combine(folder, $"{name} ({i}){extension}");
            return path;
        }
    }
}
