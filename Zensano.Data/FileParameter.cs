/*
 * One file for a multipart upload. MultiPartClient writes a part as a file only when its value is
 * this type, and uses the part key when FileName is null.
 */
namespace Zensano.Data
{
    public class FileParameter
    {
        public FileParameter(byte[] file, string fileName, string contentType)
        {
            File = file;
            FileName = fileName;
            ContentType = contentType;
        }

        public string ContentType { get; set; }

        public byte[] File { get; set; }

        public string FileName { get; set; }
    }
}
