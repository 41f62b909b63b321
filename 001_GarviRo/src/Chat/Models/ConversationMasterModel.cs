/*
 * Describes one conversation row read from JSON and adds display values derived from its unread
 * count, which are kept out of JSON. PendingMessage sets the badge width, whether the badge shows,
 * and the row's font weight and colour. IsMute is the only property that calls OnPropertyChanged
 * when set, so a bound view sees mute changes but not changes to other fields.
 */
using System;
using PagingList;
using Newtonsoft.Json;
using Xamarin.Forms;
namespace GarviRo.Chat.Models
{
    public class ConversationMasterModel : BaseModel
    {
        [JsonIgnore]
        public int Index;

        [JsonProperty("ChatFromContactId")]
        public string ContactId { get; set; }

        [JsonProperty("ChatFromPerson")]
        public string ContactName { get; set; }

        [JsonProperty("ProfileImage")]
        public string Profile { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so it uses the JSON key LastUpdate.
        /// </summary>
        public string LastUpdate { get; set; }

        [JsonProperty("CurrentChatMSG")]
        public string LastMessage { get; set; }

        [JsonProperty("TotalUnRead")]
        public int PendingMessage { get; set; }

        [JsonProperty("MSGDATE")]
        public string TimeNotation { get; set; }

        [JsonProperty("IsPinned")]
        public bool IsPin { get; set; }

        private bool _IsMute;
        [JsonProperty("IsMute")]
        public bool IsMute { get => _IsMute; set { _IsMute = value; OnPropertyChanged("IsMute"); } }

        [JsonProperty("IsGroup")]
        public bool IsGroup { get; set; }

        [JsonIgnore]
        public int BadgeWidth
        {
            get
            {
                // Example: 500 gives 15, 999 gives 15, 1000 gives 30, 9999 gives 30, and 10000
                // gives 40.
                return PendingMessage > 999 && PendingMessage <= 9999 ? 30 : PendingMessage > 9999 ? 40 : 15;
            }
        }

        [JsonIgnore]
        public bool PendingMessageVisible { get { return PendingMessage > 0; } }

        [JsonIgnore]
        public FontAttributes GetFontAttributes { get { return PendingMessageVisible ? FontAttributes.Bold : FontAttributes.None; } }

        /// <summary>
        /// Reads the darkGray resource from the running application, so that key must exist there.
        /// </summary>
        [JsonIgnore]
        public Color GetColor { get { return PendingMessageVisible ? Color.Black : (Color)Application.Current.Resources["darkGray"]; } }
    }
}
