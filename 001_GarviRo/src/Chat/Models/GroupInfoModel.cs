using System.Collections.Generic;
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// A group with its media and members. GroupProfile is the picture URL, or "GroupIcon.png"
    /// when the group has no picture.
    /// </summary>
    public class GroupInfoModel
    {
        [JsonProperty("GroupId")]
        public string GroupId { get; set; }

        [JsonProperty("GroupName")]
        public string GroupName { get; set; }

        [JsonProperty("GroupProfile")]
        public string GroupProfile { get; set; }

        [JsonProperty("CreatedBy")]
        public string CreatedBy { get; set; }

        [JsonProperty("groupMedias")]
        public List<GroupMedia> groupMedias { get; set; }

        [JsonProperty("MemberDetailLists")]
        public List<GroupMemberDetail> MemberDetailLists { get; set; }
    }

    /// <summary>
    /// An image posted in a group: the full image and its thumbnail.
    /// </summary>
    public class GroupMedia
    {
        [JsonProperty("Image")]
        public string Image { get; set; }

        [JsonProperty("ThumbImage")]
        public string ThumbImage { get; set; }
    }

    public class GroupMemberDetail
    {
        [JsonProperty("ProfileImage")]
        public string ProfileImage { get; set; }

        [JsonProperty("MemberName")]
        public string MemberName { get; set; }

        [JsonProperty("Designation")]
        public string Designation { get; set; }

        [JsonProperty("Organization")]
        public string Organization { get; set; }

        [JsonProperty("IsAdmin")]
        public bool IsAdmin { get; set; }
    }
}
