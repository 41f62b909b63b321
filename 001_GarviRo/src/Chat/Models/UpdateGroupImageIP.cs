using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// A new group picture as Base64 with its file name; both empty remove the picture.
    /// </summary>
    public class UpdateGroupImageIP
    {
        [JsonProperty("GroupId")]
        public string GroupId { get; set; }

        [JsonProperty("NEWGroupImageContent")]
        public string NEWGroupImageContent { get; set; }

        [JsonProperty("NEwGroupImageName")]
        public string NEwGroupImageName { get; set; }
    }
}
