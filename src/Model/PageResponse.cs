/*
 * Pairs one page of items, Content, with Total, a separate overall count.
 */
using System.Collections.Generic;

namespace BmsApplication.Model
{
    public class PageResponse<T>
    {
        public long Total { get; set; }
        public List<T> Content { get; set; }
    }
}
