using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// A message to send: text, an image (ImageName with the bytes as Base64 in ImageSource) or a
    /// document (AttachmentName with the bytes as Base64 in Attachment).
    /// </summary>
    public class SendMessageModel
    {
        [JsonProperty("ContactId")]
        public string ContactId { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("IsGroup")]
        public bool IsGroup { get; set; }

        [JsonProperty("ImageName")]
        public string ImageName { get; set; }

        [JsonProperty("ImageSource")]
        public string ImageSource { get; set; }

        [JsonProperty("Attachment")]
        public string Attachment { get; set; }

        [JsonProperty("AttachmentName")]
        public string AttachmentName { get; set; }
    }
}
