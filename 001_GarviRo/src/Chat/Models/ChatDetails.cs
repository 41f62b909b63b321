using System.Collections.Generic;
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// One page of a conversation, in chronological order, with the picture of the peer or group
    /// and whether the other side can still be written to.
    /// </summary>
    public class ChatDetails
    {
        [JsonProperty("ChatDetail")]
        public List<ChatDetail> ChatDetail { get; set; }

        [JsonProperty("UserProfile")]
        public string UserProfile { get; set; }

        [JsonProperty("IsAvailable")]
        public bool IsAvailable { get; set; }
    }
}
