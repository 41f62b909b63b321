namespace GarviRo.Chat.Views.CustomCells
{
    /// <summary>
    /// An own text message.
    /// </summary>
    public class SendMessageCell : ChatViewCell
    {
        public SendMessageCell() : base(true, false, TextLabel(true, nameof(Models.ChatDetail.Message), "ChatLabel"))
        {
        }
    }

    /// <summary>
    /// A received text message in a one-to-one conversation.
    /// </summary>
    public class ReceivedMessageCell : ChatViewCell
    {
        public ReceivedMessageCell() : base(false, false, TextLabel(false, nameof(Models.ChatDetail.Message), "ChatLabel"))
        {
        }
    }

    /// <summary>
    /// A received text message in a group, under the sender's name.
    /// </summary>
    public class ReceivedGroupMessageCell : ChatViewCell
    {
        public ReceivedGroupMessageCell() : base(false, true, TextLabel(false, nameof(Models.ChatDetail.Message), "ChatLabel"))
        {
        }
    }
}
