/*
 * Carries one page of items together with the total count of all matching items.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Shared.Models
{
    public class PagingResponse<T>
    {
        public List<T> DataList { get; set; }
        public int TotalCount { get; set; }
    }
}
