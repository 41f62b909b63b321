using System.Collections.Generic;

namespace PagingList
{
    /// <summary>
    /// One page of items as the server sends it: a plain JSON array, at most the requested page
    /// size long. An empty page means there is nothing more in that direction.
    /// </summary>
    public class BasePagingList<T> : List<T>
    {
    }
}
