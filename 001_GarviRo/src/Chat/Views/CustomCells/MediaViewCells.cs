namespace GarviRo.Chat.Views.CustomCells
{
    /// <summary>
    /// An own image message.
    /// </summary>
    public class SendMediaViewCell : ChatViewCell
    {
        public SendMediaViewCell() : base(true, false, MediaContent(true))
        {
        }
    }

    /// <summary>
    /// A received image message in a one-to-one conversation.
    /// </summary>
    public class ReceivedMediaViewCell : ChatViewCell
    {
        public ReceivedMediaViewCell() : base(false, false, MediaContent(false))
        {
        }
    }

    /// <summary>
    /// A received image message in a group, under the sender's name.
    /// </summary>
    public class ReceivedGroupMediaViewCell : ChatViewCell
    {
        public ReceivedGroupMediaViewCell() : base(false, true, MediaContent(false))
        {
        }
    }
}
