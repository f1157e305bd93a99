/*
 * Declares small response types: a payment response that adds a result type, a lease document
 * record and its paged list, and an empty ticket status enum.
 */
using System;
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public class PaymentServiceHttpResponse<T> : TenantHttpResponse<T>
    {
        public PaymentServiceResultType ResponseType { get; set; }
    }

    public class LeaseDocument
    {
        public DateTime? DateCreated { get; set; }

        public string FileExtension { get; set; }

        public string FileName { get; set; }

        public Guid Id { get; set; }

        public bool IsReadByUser { get; set; }
    }

    public class LeaseDocumentListResponse : BaseResponse<LeaseDocument>
    {
    }

    public enum TicketStatusValueType
    {
    }
}
