// Stand-in for the Plugin.XamarinFormsSaveOpenPDFPackage package. A working replacement for the saving
// half: SaveAndView writes the stream's bytes to a file under the data folder (STANDIN_DATA_DIR, default a
// folder under the system temp dir), in a "pdf" subfolder, and prints the path it would open in a PDF
// viewer (there is no viewer here).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.XamarinFormsSaveOpenPDFPackage
{
    public enum PDFOpenContext
    {
        InApp,
        ChooseApp
    }

    public interface IXamarinFormsSaveOpenPDFPackage
    {
        Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context = PDFOpenContext.InApp);
    }

    public static class CrossXamarinFormsSaveOpenPDFPackage
    {
        static readonly Lazy<IXamarinFormsSaveOpenPDFPackage> Implementation =
            new Lazy<IXamarinFormsSaveOpenPDFPackage>(() => new SaveOpenPdfImplementation());

        public static IXamarinFormsSaveOpenPDFPackage Current => Implementation.Value;
    }

    class SaveOpenPdfImplementation : IXamarinFormsSaveOpenPDFPackage
    {
        /// <summary>
        /// The context argument only changes the printed text in this stub; the package uses it to
        /// choose whether the PDF opens inside the app or in an app the user picks.
        /// </summary>
        public async Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context = PDFOpenContext.InApp)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            var folder = Environment.GetEnvironmentVariable("STANDIN_DATA_DIR");
            if (string.IsNullOrWhiteSpace(folder))
                folder = Path.Combine(Path.GetTempPath(), "zensano-standin-data");
            folder = Path.Combine(folder, "pdf");
            Directory.CreateDirectory(folder);

            var invalid = Path.GetInvalidFileNameChars();
            var safeName = new string((string.IsNullOrWhiteSpace(fileName) ? "document.pdf" : fileName)
                .Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            var path = Path.Combine(folder, safeName);

            // The whole buffer is written, wherever the stream's position stands (as the package does with ToArray()).
            var bytes = stream.ToArray();
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
                await file.WriteAsync(bytes, 0, bytes.Length);

            Console.WriteLine($"[pdf] saved {bytes.Length} bytes to {path}; would open it ({contentType}, {(context == PDFOpenContext.InApp ? "in app" : "choose app")})");
        }
    }
}
