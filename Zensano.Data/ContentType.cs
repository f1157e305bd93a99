/*
 * The three request body encodings: JSON, URL-encoded form, and multipart with files.
 */
namespace Zensano.Data
{
    public enum ContentType
    {
        Json,
        UrlEncoded,
        MultipartFiles
    }
}
