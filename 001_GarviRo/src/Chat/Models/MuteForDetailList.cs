using System.Collections.Generic;
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    public class MuteForDetailList
    {
        [JsonProperty("MuteForDetail")]
        public List<MuteForDetail> MuteForDetail { get; set; }
    }

    /// <summary>
    /// One mute period: Id 1 to 7 (1 hour, 8 hours, 1 day, 7 days, 30 days, 365 days, always)
    /// with its label. IsSelected marks the chosen period.
    /// </summary>
    public class MuteForDetail : BaseModel
    {
        /// <summary>
        /// The periods of the last successful fetch, kept for the app session.
        /// </summary>
        public static List<MuteForDetail> MuteForDetailList;

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("MuteFor")]
        public string MuteFor { get; set; }
    }
}
