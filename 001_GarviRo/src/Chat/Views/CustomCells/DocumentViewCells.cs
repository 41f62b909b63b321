namespace GarviRo.Chat.Views.CustomCells
{
    /// <summary>
    /// An own document message.
    /// </summary>
    public class SendDocumentViewCell : ChatViewCell
    {
        public SendDocumentViewCell() : base(true, false, DocumentContent(true))
        {
        }
    }

    /// <summary>
    /// A received document message in a one-to-one conversation.
    /// </summary>
    public class ReceivedDocumentViewCell : ChatViewCell
    {
        public ReceivedDocumentViewCell() : base(false, false, DocumentContent(false))
        {
        }
    }

    /// <summary>
    /// A received document message in a group, under the sender's name.
    /// </summary>
    public class ReceivedGroupDocumentViewCell : ChatViewCell
    {
        public ReceivedGroupDocumentViewCell() : base(false, true, DocumentContent(false))
        {
        }
    }
}
