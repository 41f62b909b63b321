using System.Collections.Generic;
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// A new group: its subject, the ContactIds of the members other than the creator, and an
    /// optional picture as Base64 with its file name (both empty for none).
    /// </summary>
    public class CreateGroupChatModel
    {
        [JsonProperty("GroupName")]
        public string GroupName { get; set; }

        [JsonProperty("GroupMembers")]
        public IEnumerable<string> GroupMembers { get; set; }

        [JsonProperty("GroupProfile")]
        public string GroupProfile { get; set; }

        [JsonProperty("GroupProfileImageName")]
        public string GroupProfileImageName { get; set; }
    }
}
