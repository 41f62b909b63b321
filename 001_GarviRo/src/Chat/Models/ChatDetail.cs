using GarviRo.Chat.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Xamarin.Forms;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// One row of a conversation: a text, image or document message, or a notice row
    /// (TimeNotation). MessageType is relative to the viewer (Send for own messages, Receive for
    /// others) and travels as the member name. Rows built on the phone while sending carry only
    /// Send, so GetMsgType derives the media and document kinds from the links they hold.
    /// Properties that change after the row is shown raise PropertyChanged.
    /// </summary>
    public class ChatDetail : BaseModel
    {
        public enum MsgType
        {
            Receive,
            Send,
            TimeNotation,
            ReceiveMedia,
            SendMedia,
            SendAttachment,
            ReceivceAttachment
        }

        private string _Message, _Time, _MediaSourceLink, _AttachmentLink, _AttachmentName, _DocumentImage, _LoadingImage;
        private bool? _HideMedia;
        private bool _IsBusy;

        [JsonIgnore]
        public int Index { get; set; }

        [JsonProperty("MessageID")]
        public int MessageID { get; set; }

        [JsonProperty("MessageType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public MsgType MessageType { get; set; }

        [JsonProperty("Message")]
        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                OnPropertyChanged(nameof(Message));
                OnPropertyChanged(nameof(IsMsgAvailable));
            }
        }

        [JsonProperty("Time")]
        public string Time
        {
            get { return _Time; }
            set
            {
                _Time = value;
                OnPropertyChanged(nameof(Time));
            }
        }

        [JsonProperty("MediaSourceLink")]
        public string MediaSourceLink
        {
            get { return _MediaSourceLink; }
            set
            {
                _MediaSourceLink = value;
                OnPropertyChanged(nameof(MediaSourceLink));
                OnPropertyChanged(nameof(DisplayMediaSoource));
            }
        }

        [JsonProperty("MediaName")]
        public string MediaName { get; set; }

        [JsonProperty("AttachmentLink")]
        public string AttachmentLink
        {
            get { return _AttachmentLink; }
            set
            {
                _AttachmentLink = value;
                OnPropertyChanged(nameof(AttachmentLink));
            }
        }

        [JsonProperty("AttachmentName")]
        public string AttachmentName
        {
            get { return _AttachmentName; }
            set
            {
                _AttachmentName = value;
                OnPropertyChanged(nameof(AttachmentName));
            }
        }

        /// <summary>
        /// The sender's name, shown on received rows of a group conversation.
        /// </summary>
        [JsonProperty("SenderName")]
        public string SenderName { get; set; }

        /// <summary>
        /// The kind of row to draw: MessageType, with a plain Send or Receive turned into its
        /// media kind when the row holds a media link, or its document kind when it holds an
        /// attachment name.
        /// </summary>
        [JsonIgnore]
        public MsgType GetMsgType
        {
            get
            {
                switch (MessageType)
                {
                    case MsgType.Send:
                        if (MediaSourceLink != null || MediaSourceActual != null)
                            return MsgType.SendMedia;
                        if (AttachmentName != null)
                            return MsgType.SendAttachment;
                        return MsgType.Send;
                    case MsgType.Receive:
                        if (MediaSourceLink != null)
                            return MsgType.ReceiveMedia;
                        if (AttachmentName != null)
                            return MsgType.ReceivceAttachment;
                        return MsgType.Receive;
                    default:
                        return MessageType;
                }
            }
        }

        /// <summary>
        /// The document icon: a loading image while sending, an error image when sending failed,
        /// otherwise doc.png.
        /// </summary>
        [JsonIgnore]
        public string DocumentImage
        {
            get { return _DocumentImage ?? "doc.png"; }
            set
            {
                _DocumentImage = value;
                OnPropertyChanged(nameof(DocumentImage));
            }
        }

        /// <summary>
        /// Drawn over an image while it is being sent (loading image) or when sending failed
        /// (error image); null hides it.
        /// </summary>
        [JsonIgnore]
        public string LoadingImage
        {
            get { return _LoadingImage; }
            set
            {
                _LoadingImage = value;
                OnPropertyChanged(nameof(LoadingImage));
                OnPropertyChanged(nameof(IsLoadingImageVisible));
            }
        }

        [JsonIgnore]
        public bool IsLoadingImageVisible => !string.IsNullOrEmpty(LoadingImage);

        /// <summary>
        /// True while a received image is not downloaded yet: media auto-download is off in the
        /// chat settings. A tap on the row clears it and the image loads.
        /// </summary>
        [JsonIgnore]
        public bool HideMedia
        {
            get { return _HideMedia ?? (GetMsgType == MsgType.ReceiveMedia && ChatSettings.HideMedia == true); }
            set
            {
                _HideMedia = value;
                OnPropertyChanged(nameof(HideMedia));
            }
        }

        [JsonIgnore]
        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                _IsBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// The picked image itself, shown while it is previewed and sent.
        /// </summary>
        [JsonIgnore]
        public ImageSource MediaSourceActual { get; set; }

        [JsonIgnore]
        public bool IsMsgAvailable => !string.IsNullOrWhiteSpace(Message);

        /// <summary>
        /// The picked image while there is one, otherwise the image at MediaSourceLink.
        /// </summary>
        [JsonIgnore]
        public ImageSource DisplayMediaSoource => MediaSourceActual ?? (string.IsNullOrEmpty(MediaSourceLink) ? null : (ImageSource)MediaSourceLink);
    }
}
