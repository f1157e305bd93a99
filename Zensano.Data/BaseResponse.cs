/*
 * Two paged-result wrappers. BaseResponse carries one page with its number, size and overall
 * total. Dataset pairs records, which start as an empty list, with a total count.
 */
using System.Collections.Generic;

namespace Zensano.Data
{
    public class BaseResponse<T>
    {
        public List<T> Item { get; set; }

        public int Page { get; set; }

        public int RecordsPerPage { get; set; }

        public int TotalRecords { get; set; }
    }

    public class Dataset<T>
    {
        public IEnumerable<T> Records { get; set; } = new List<T>();

        public int TotalRecordCount { get; set; }
    }
}
