/*
 * Holds contact search criteria, sent as JSON with each property under its own name.
 */
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    public class ContactSearch
    {
        [JsonProperty("OrgName")]
        public string OrgName { get; set; }

        [JsonProperty("ContactName")]
        public string ContactName { get; set; }

        /// <summary>
        /// Sectors is a single string here, not a list of Sector objects.
        /// </summary>
        [JsonProperty("Sectors")]
        public string Sectors { get; set; }

        [JsonProperty("PageIndex")]
        public int PageIndex { get; set; }

        [JsonProperty("ContactId")]
        public string ContactId { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }
    }
}
