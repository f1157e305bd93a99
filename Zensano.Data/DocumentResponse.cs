/*
 * Describes a stored tenant document with creation and update times, file name and extension, page
 * count and document type. FindDocumentResponse fixes BaseResponse to DocumentDto and adds no
 * members.
 */
using System;

namespace Zensano.Data
{
    public class DocumentDto
    {        
        public DateTime DateCreated { get; set; }        
        public DateTime DateUpdated { get; set; }        
        public string FileExtension { get; set; }        
        public string FileName { get; set; }        
        public Guid Id { get; set; }        
        public Guid MediaVaultEntryId { get; set; }        
        /// <summary>
        /// NumberOfPages is nullable, so a document can carry no page count.
        /// </summary>
        public int? NumberOfPages { get; set; }        
        public TenantDocumentType TenantDocumentType { get; set; }
    }
    public class FindDocumentResponse : BaseResponse<DocumentDto>
    {
    }
}
