/*
 * Describes an image set by link, file count and last update time. The JSON key "LastUpdated"
 * fills LastUpdatedDateTime.
 */
using System;
using Newtonsoft.Json;

namespace GarviRo.Models
{
   public class Images
    {
        [JsonProperty("LastUpdated")]
        public DateTime LastUpdatedDateTime { get; set; }
        public string Link { get; set; }
        public int FileCount { get; set; }
    }
}
