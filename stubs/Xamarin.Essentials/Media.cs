// Stand-in for the media-picking part of Xamarin.Essentials (package Xamarin.Essentials): there is no camera
// or gallery here. Taking or picking a photo returns the file named by the environment variable
// STANDIN_PHOTO; when it is unset (or the file does not exist) the pick is cancelled and null is returned,
// as when a resident backs out of the picker. Each request is printed ("[device] ...").
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Gives the media picker a photo file taken from the environment instead of a camera or
    /// gallery. FileResult wraps that path. FileBase works out the file name and content type from
    /// the path unless they were set, and opens the file for reading.
    /// </summary>
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        /// <summary>
        /// The options argument is ignored here. In Xamarin.Essentials its Title is passed to the
        /// platform picker.
        /// </summary>
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(StandInPhoto("photo picked from gallery"));

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.FromResult(StandInPhoto("photo taken with camera"));

        static FileResult StandInPhoto(string what)
        {
            var path = Environment.GetEnvironmentVariable("STANDIN_PHOTO");
            if (string.IsNullOrWhiteSpace(path))
            {
                Console.WriteLine($"[device] {what}: cancelled (STANDIN_PHOTO not set)");
                return null;
            }
            if (!File.Exists(path))
            {
                Console.WriteLine($"[device] {what}: cancelled (STANDIN_PHOTO file {path} not found)");
                return null;
            }
            var full = Path.GetFullPath(path);
            Console.WriteLine($"[device] {what}: {full}");
            return new FileResult(full);
        }
    }

    public abstract class FileBase
    {
        internal const string DefaultContentType = "application/octet-stream";

        string contentType;
        string fileName;

        protected FileBase(string fullPath)
        {
            if (fullPath == null)
                throw new ArgumentNullException(nameof(fullPath));
            if (string.IsNullOrWhiteSpace(fullPath))
                throw new ArgumentException("The file path cannot be an empty string.", nameof(fullPath));
            FullPath = fullPath;
        }

        protected FileBase(string fullPath, string contentType) : this(fullPath) => ContentType = contentType;

        public string FullPath { get; }

        public string ContentType
        {
            get => string.IsNullOrWhiteSpace(contentType) ? GuessContentType(FullPath) : contentType;
            set => contentType = value;
        }

        public string FileName
        {
            get => string.IsNullOrWhiteSpace(fileName) ? Path.GetFileName(FullPath) : fileName;
            set => fileName = value;
        }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));

        static string GuessContentType(string path)
        {
            // This stub maps a few extensions to fixed types and anything else to
            // application/octet-stream. Xamarin.Essentials looks the extension up in the
            // platform's MIME type map instead.
            switch (Path.GetExtension(path)?.ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                case ".webp": return "image/webp";
                case ".heic": return "image/heic";
                case ".pdf": return "application/pdf";
                default: return DefaultContentType;
            }
        }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath) { }

        public FileResult(string fullPath, string contentType) : base(fullPath, contentType) { }
    }
}
