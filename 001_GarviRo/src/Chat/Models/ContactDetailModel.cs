/*
 * Holds one contact's details as read from or written to JSON, plus a local Index.
 */
using System;
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    public class ContactDetailModel : BaseModel
    {
        /// <summary>
        /// Kept out of JSON, so it only ever holds a value set in code.
        /// </summary>
        [JsonIgnore]
        public int Index { get; set; }

        [JsonProperty("ContactName")]
        public string ContactName { get; set; }

        [JsonProperty("Designation")]
        public string Designation { get; set; }

        /// <summary>
        /// Maps the JSON key ProfilePicture onto ImageUrl.
        /// </summary>
        [JsonProperty("ProfilePicture")]
        public string ImageUrl { get; set; }

        [JsonProperty("OrgName")]
        public string OrgName { get; set; }

        [JsonProperty("ContactId")]
        public string ContactId { get; set; }
    }
}
