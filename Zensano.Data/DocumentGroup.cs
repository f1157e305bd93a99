/*
 * Wraps one GroupBy group keyed by TenantDocumentType, copying its documents into a list once in
 * the constructor. Also defines a paging request with an optional page number and size.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zensano.Data
{
    public class DocumentGroup
    {
        public DocumentGroup(IGrouping<TenantDocumentType, DocumentDto> group)
        {
            DocumentType = group.Key;
            Documents = group.ToList();
        }

        public List<DocumentDto> Documents { get; }

        public TenantDocumentType DocumentType { get; }
    }

    public class FindDocumentModel
    {
        public int? PageNumber { get; set; }

        public int? PageSize { get; set; }
    }
}
