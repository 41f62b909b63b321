/*
 * Shapes the cast rows from the backend: LiveCastData holds the Table list that GetLiveCastData
 * returns, and each row maps the JSON names LiveFrom and LiveFromTime onto LiveDate and
 * LiveDuration.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarviRo.LiveCast.Model
{
     public  class LiveCastData
    {
        public List<LiveCastModel> Table { get; set; }
    }
    public class LiveCastModel
    {
        [JsonProperty("CastId")]
        public long CastId { get; set; }
        [JsonProperty("Title")]
        public string Title { get; set; }
        [JsonProperty("Link")]
        public string Link { get; set; }
        [JsonProperty("LiveFrom")]
        public string LiveDate { set; get; }
        [JsonProperty("LiveFromTime")]
        public string LiveDuration { set; get; }
        [JsonProperty("Status")]
        public string Status { get; set; }
        [JsonProperty("CreatedBy")]
        public string CreatedBy { get; set; }
        [JsonProperty("CreatedOn")]
        public string CreatedOn { get; set; }
        [JsonProperty("Section")]
        public string Section { get; set; }
        [JsonProperty("Thumbnail")]
        public string Thumbnail { get; set; }
        /// <summary>
        /// Has no JsonProperty, so it binds by its own name; GetLiveCastData does not set it.
        /// </summary>
        public bool AllowForEdit { get; set; }
        [JsonIgnore]
        public string DisplayDateTime { get { return LiveDate + " " + LiveDuration; } }
        
    }
}
