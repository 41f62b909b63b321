using System.Collections.Generic;

namespace GarviRo.Delegates.Models
{
    /// <summary>
    /// One page of the delegate list, with the number of delegates matching the filter in all.
    /// </summary>
    public class DelegatesListResult
    {
        public List<DelegatesModel> B2BdelegateModelApp { get; set; }
        public int ListCount { get; set; }
    }
}
