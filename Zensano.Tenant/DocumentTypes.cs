/*
 * Lower-case file extensions used as document types: three image formats, text documents,
 * spreadsheets and PDF.
 */
namespace Zensano.Tenant
{
    public enum DocumentTypes
    {
        png,
        jpg,
        jpeg,
        doc,
        docx,
        xls,
        xlsx,
        pdf
    }
}
