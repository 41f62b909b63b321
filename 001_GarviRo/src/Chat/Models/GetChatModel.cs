using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// Request for one page of a conversation. ToContactId is the conversation key: the peer's
    /// ContactId, or the GroupId when IsGroup is set.
    /// </summary>
    public class GetChatModel
    {
        [JsonProperty("PageIndex")]
        public int PageIndex { get; set; }

        [JsonProperty("ToContactId")]
        public string ToContactId { get; set; }

        [JsonProperty("IsGroup")]
        public bool IsGroup { get; set; }
    }
}
