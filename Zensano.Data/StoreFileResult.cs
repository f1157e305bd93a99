/*
 * Reports the outcome of storing a file: the result type, an optional path, and a message.
 */
namespace Zensano.Data
{
    public class StoreFileResult
    {
        /// <summary>
        /// Sets a fixed English message for four error types; for example InvalidFileName gives
        /// "File name is invalid". Any other type leaves Message null unless it is set later.
        /// </summary>
        public StoreFileResult(StoreFileResultType type, string path = null)
        {
            Type = type;
            Path = path;

            switch (type)
            {
                case StoreFileResultType.InvalidBytes:
                    Message = "Invalid file";
                    break;
                case StoreFileResultType.InvalidFileName:
                    Message = "File name is invalid";
                    break;
                case StoreFileResultType.ExternalDirectoryInaccessible:
                    Message = "External storage is not accessible";
                    break;
                case StoreFileResultType.GenericError:
                    Message = "Something went wrong";
                    break;
            }
        }

        public string Message { get; set; }

        public string Path { get; }

        public StoreFileResultType Type { get; }
    }
}
