// Stand-in for Xamarin.Forms.ImageSource (package Xamarin.Forms): a description of where an image comes from.
// Nothing is drawn here; the source only keeps its file name, URI or stream factory.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Each factory and implicit conversion only builds a source that keeps its file name, URI or
    /// stream factory; IsEmpty reports whether that value is missing, and no image is ever loaded
    /// or cached.
    /// </summary>
    public abstract class ImageSource : Element
    {
        public virtual bool IsEmpty => false;

        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };

        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };

        public static implicit operator ImageSource(string source) =>
            Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);

        public static implicit operator ImageSource(Uri uri) => FromUri(uri);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public override bool IsEmpty => string.IsNullOrEmpty(File);

        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };

        public static implicit operator string(FileImageSource file) => file?.File;

        public override string ToString() => $"File: {File}";
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }

        public override bool IsEmpty => Uri == null;

        public override string ToString() => $"Uri: {Uri}";
    }

    public class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }

        public override bool IsEmpty => Stream == null;
    }
}
