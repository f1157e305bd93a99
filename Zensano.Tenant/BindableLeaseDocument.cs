/*
 * Wraps a LeaseDocument for the documents list. The constructor copies the name, id, read flag and
 * extension and builds a display date. IsPdf and IsImage classify the file by its extension, which
 * is how the lease view model chooses between the PDF viewer, an image preview and a plain preview
 * page.
 */
using System;
using Zensano.Tenant.Domain;
using SkiaSharp;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindableLeaseDocument : BaseViewModel
    {
        private string _dateCreated;
        private string _dateUpdated;
        private string _documentTypeImage;
        private string _fileExtension;
        private string _formattedDate;
        private Guid _id;
        private bool _isDownloading;
        private bool _isRead;
        private string _name;
        private byte[] _photoSource;
        private Uri _photoUri;
        /// <summary>
        /// The constructor fills only Name, Id, IsRead, FileExtension and FormattedDate; every
        /// other property keeps its default value here.
        /// </summary>
        public BindableLeaseDocument(LeaseDocument domain)
        {
            Name = domain.FileName;
            Id = domain.Id;
            IsRead = domain.IsReadByUser;
            FileExtension = domain.FileExtension.ToString();
            // The date and the 12-hour time with AM/PM are joined by two spaces, so hour 15 shows
            // as 03 PM. With a null DateCreated both parts are empty and only the spaces remain.
            FormattedDate = $"{domain.DateCreated?.ToString("MM/dd/yyyy")}  {domain.DateCreated?.ToString("hh:mm tt")}";
        }
        public string DateCreated
        {
            get => _dateCreated;
            set => SetProperty(ref _dateCreated, value);
        }
        public string DateUpdated
        {
            get => _dateUpdated;
            set => SetProperty(ref _dateUpdated, value);
        }
        public string DocumentTypeImage
        {
            get => _documentTypeImage;
            set => SetProperty(ref _documentTypeImage, value);
        }
        public string FileExtension
        {
            get => _fileExtension;
            set => SetProperty(ref _fileExtension, value);
        }
        public string FormattedDate
        {
            get => _formattedDate;
            set => SetProperty(ref _formattedDate, value);
        }
        public Guid Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }
        /// <summary>
        /// Raised by the lease view model while the file downloads, and cleared before the viewer
        /// or preview page opens.
        /// </summary>
        public bool IsDownloading
        {
            get => _isDownloading;
            set => SetProperty(ref _isDownloading, value);
        }
        /// <summary>
        /// The comparisons include the leading dot and ignore case, so ".JPG" matches but "jpg"
        /// without a dot does not.
        /// </summary>
        public bool IsImage => FileExtension.Equals(".png", StringComparison.InvariantCultureIgnoreCase) || FileExtension.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase) || FileExtension.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase);
        public bool IsPdf => FileExtension.Equals(".pdf", StringComparison.InvariantCultureIgnoreCase);
        /// <summary>
        /// Set to true by the lease view model once the service has marked the document as seen.
        /// </summary>
        public bool IsRead
        {
            get => _isRead;
            set => SetProperty(ref _isRead, value);
        }
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public byte[] PhotoSource
        {
            get => _photoSource;
            set => SetProperty(ref _photoSource, value);
        }
        public Uri PhotoUri
        {
            get => _photoUri;
            set => SetProperty(ref _photoUri, value);
        }

        public UriImageSource UriImageSource { get; set; }
    }
}
