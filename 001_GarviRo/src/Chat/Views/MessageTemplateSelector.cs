/*
 * Chooses the cell template that renders each chat entry in a list from that entry's message type.
 * The constructor builds every template once. For a group conversation it swaps in group variants
 * for the three received kinds. OnSelectTemplate then maps each entry's type to one of the stored
 * templates.
 */
using Xamarin.Forms;
using GarviRo.Chat.Models;
using GarviRo.Chat.Views.CustomCells;


namespace GarviRo.Chat.Views
{
    class MessageTemplateSelector:DataTemplateSelector
    {

        /// <summary>
        /// Built once in the constructor and returned as the same instances for every item, so
        /// selecting a template creates no new objects.
        /// </summary>
        private readonly DataTemplate SendMessageCell;
        private readonly DataTemplate ReceivedMessageCell;
        private readonly DataTemplate TimeNotationCell;
        private readonly DataTemplate ReceivedMediaCell;
        private readonly DataTemplate SendMediaCell;
        private readonly DataTemplate SendDocumentCell;
        private readonly DataTemplate ReceivedDocumentCell;

        /// <summary>
        /// IsGroup changes only the received text, media and document cells; the sent cells and the
        /// time notation cell are the same in both cases.
        /// </summary>
        public MessageTemplateSelector(bool IsGroup)
        {
            if(IsGroup)
            {
                ReceivedMessageCell = new DataTemplate(typeof(ReceivedGroupMessageCell));
                ReceivedMediaCell = new DataTemplate(typeof(ReceivedGroupMediaViewCell));
                ReceivedDocumentCell = new DataTemplate(typeof(ReceivedGroupDocumentViewCell));
            }
            else
            {
                ReceivedMessageCell = new DataTemplate(typeof(ReceivedMessageCell));
                ReceivedMediaCell = new DataTemplate(typeof(ReceivedMediaViewCell));
                ReceivedDocumentCell = new DataTemplate(typeof(ReceivedDocumentViewCell));
            }
            SendMessageCell = new DataTemplate(typeof(SendMessageCell));
            SendMediaCell = new DataTemplate(typeof(SendMediaViewCell));
            SendDocumentCell = new DataTemplate(typeof(SendDocumentViewCell));
            TimeNotationCell = new DataTemplate(typeof(TimeNotationCell));
        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            ChatDetail detail = item as ChatDetail;

            // Items that are not a ChatDetail, including null, get no template.
            if (detail == null)
                return null;

            DataTemplate datatemplate = null;
            // Each type maps to exactly one stored template. A type not listed here falls to the
            // default branch and leaves the result null, as for a non-ChatDetail item.
            switch (detail.GetMsgType)
            {
                case ChatDetail.MsgType.Receive:
                    datatemplate = ReceivedMessageCell;
                    break;
                case ChatDetail.MsgType.Send:
                    datatemplate = SendMessageCell;
                    break;
                case ChatDetail.MsgType.TimeNotation:
                    datatemplate = TimeNotationCell;
                    break;
                case ChatDetail.MsgType.ReceiveMedia:
                    datatemplate = ReceivedMediaCell;
                    break;
                case ChatDetail.MsgType.SendMedia:
                    datatemplate = SendMediaCell;
                    break;
                case ChatDetail.MsgType.SendAttachment:
                    datatemplate = SendDocumentCell;
                    break;
                case ChatDetail.MsgType.ReceivceAttachment:
                    datatemplate = ReceivedDocumentCell;
                    break;
                default:
                    break;
            }
            return datatemplate;
        }

    }
}
