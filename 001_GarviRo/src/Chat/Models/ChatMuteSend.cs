/*
 * Carries a mute or unmute request for a list of targets, with a time value, as JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    public class ChatMuteSend
    {
        [JsonProperty("MuteTo")]
        public List<string> MuteTo { get; set; }

        /// <summary>
        /// Serialized under the key IsMute, not IsMuted.
        /// </summary>
        [JsonProperty("IsMute")]
        public bool IsMuted { get; set; }

        [JsonProperty("MuteFor")]
        public DateTime MuteFor { get; set; }
    }
}
