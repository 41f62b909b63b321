/*
 * Tab list for the delegate screen: each tab takes its title from RegType and its id from TabId.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarviRo.B2B.Delegates.Model
{
    public class TabModel
    {
        [JsonProperty("tabList")]
        public List<TabDetail> TabDetails { get; set; }
    }

    public class TabDetail
    {

        [JsonProperty("RegType")]
        public string Title { get; set; }
        [JsonProperty("TabId")]
        public long Id { get; set; }
    }
}
