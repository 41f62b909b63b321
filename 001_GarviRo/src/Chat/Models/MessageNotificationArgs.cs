namespace GarviRo.Chat.Models
{
    /// <summary>
    /// Sent through MessagingCenter as "MessageReceived" when a chat push arrives. ContactID is the
    /// conversation key the message belongs to; both members are null when the push is for a
    /// conversation that is not on screen.
    /// </summary>
    public class MessageNotificationArgs
    {
        public ChatDetail Message { get; set; }

        public string ContactID { get; set; }
    }
}
