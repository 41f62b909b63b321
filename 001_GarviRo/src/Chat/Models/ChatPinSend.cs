/*
 * Carries a pin or unpin request for the listed ids as JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    public class ChatPinSend
    {
        [JsonProperty("ToId")]
        public List<string> ToId { get; set; }

        [JsonProperty("IsPinned")]
        public bool IsPinned { get; set; }
    }
}
