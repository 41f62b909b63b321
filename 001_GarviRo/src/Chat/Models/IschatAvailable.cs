using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// The user's own chat settings: personal messaging on or off, and media auto-download.
    /// </summary>
    public class IschatAvailable
    {
        [JsonProperty("IsAvailabeForChat")]
        public bool IsAvailabeForChat { get; set; }

        [JsonProperty("IsMediaAutoDownload")]
        public bool IsMediaAutoDownload { get; set; }
    }
}
