/*
 * Defines JSON-mapped data shapes for a wall of posts: a post with its comments and likes, a
 * bindable post model, a paging search request, lighter post payloads and a listing row.
 * Newtonsoft attributes map server keys onto differently named properties, and JsonIgnore keeps
 * view-only values out of serialization. PostDataModel raises change notifications through its
 * base class so that computed strings and visibility flags refresh in bound views when LikeCount,
 * CommentCount or IsLiked are set. Comments compares each author against one static login id,
 * which must be assigned before EditAllowed gives a meaningful answer.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GarviRo.LiveWall.Model
{
    /// <summary>
    /// Bundles one post with its comments and likes. The JSON keys "CommentDetails" and
    /// "LiketDetails" are bound by attribute, so the C# property names can change but the attribute
    /// strings must match the server exactly.
    /// </summary>
    public class DetailsPageModel
    {
        public PostDataModel PostDetails { get; set; }

        [JsonProperty("CommentDetails")]
        public List<Comments> UserComments { get; set; }

        [JsonProperty("LiketDetails")]
        public List<LiketDetail> LikeList { get; set; }
    }

    public class Comments
    {
        [JsonIgnore]
        public bool VisibilityOfMenu { get; set; }
        [JsonIgnore]
        public int Index;
        /// <summary>
        /// Static, so one value is shared by every comment. EditAllowed reads it on each access, so
        /// changing it affects all loaded comments at once.
        /// </summary>
        [JsonIgnore]
        public static string LoginPeronId;
        public string Name { get; set; }
        [JsonProperty("Company")]
        public string Designation { get; set; }
        [JsonProperty("Image")]
        public string ImageSource { get; set; }
        [JsonProperty("CommentedOn")]
        public string Time { get; set; }
        [JsonProperty("Comment")]
        public string CommentText { get; set; }
        [JsonProperty("CommentedBy")]
        public string CommentedBy { get; set; }
        [JsonProperty("CommentId")]
        public int CommentId { get; set; }
        [JsonIgnore]
        public bool EditAllowed 
        {
            get {
            // Case-sensitive ordinal comparison. If both this id and CommentedBy are null, the
            // result is true.
            return CommentedBy == LoginPeronId;
            }
        }
    }

    public class LiketDetail
    {
        [JsonProperty("Image")]
        public string ImageSource { get; set; }
        [JsonProperty("Name")]
        public string Name { get; set; }
        [JsonProperty("PersonId")]
        public string PersonId { get; set; }
        [JsonProperty("Designation")]
        public string Designation { get; set; }
        [JsonProperty("Company")]
        public string Company { get; set; }
    }


    public class PostDataModel : BaseModel
    {
        public PostDataModel()
        {
        }

        /// <summary>
        /// Copies only the listed fields. Counts, IsLiked, poster name and image, PostedDateTime
        /// and the login contact id keep their defaults. A null source yields an empty model
        /// instead of throwing.
        /// </summary>
        public PostDataModel(PostDataModel dataModel)
        {
            if (dataModel == null)
                return;

            PostTitle = dataModel.PostTitle;
            Attachment = dataModel.Attachment;
            AttachmentName = dataModel.AttachmentName;
            ImageName = dataModel.ImageName;
            ImageSource = dataModel.ImageSource;
            IsActive = dataModel.IsActive;
            PostText = dataModel.PostText;
            PostId = dataModel.PostId;
            RawPostedOn = dataModel.RawPostedOn;
            AllowForEdit = dataModel.AllowForEdit;
            PostedBy = dataModel.PostedBy;
            PostedOn = dataModel.PostedOn;
            Reason = dataModel.Reason;
            Status = dataModel.Status;
        }

        /// <summary>
        /// The attribute applies to Visibility even with the blank line between them.
        /// </summary>
        [JsonIgnore]

        public bool Visibility{ get; set; }
        [JsonProperty("LoginPerson")]

        public string LoginPersonContatId { get; set; }
        [JsonIgnore]
        public int Index;
        [JsonProperty("IsActive")]
        public int IsActive { get; set; }
       
        [JsonProperty("WallId")]
        public int PostId { get; set; }

        [JsonProperty("PostedBy")]
        public string PostedBy { get; set; }

        [JsonProperty("PostedByName")]
        public string PostedByName { get; set; }

        [JsonProperty("PostedDateTime")]
        public DateTime PostedDateTime { get; set; }


        [JsonProperty("PostedByProfile")]
        public string PostedByImage { get; set; }

        [JsonProperty("Image")]
        public string ImageSource { get; set; }

        [JsonProperty("ImageName")]
        public string ImageName { get; set; }

        [JsonProperty("Post")]
        public string PostText { get; set; }

        [JsonProperty("Title")]
        public string PostTitle { get; set; }

        [JsonProperty("Attachment")]
        public string Attachment { get; set; }

        [JsonProperty("AttachmentName")]
        public string AttachmentName { get; set; }

        [JsonProperty("RawPostedOn")]
        public string RawPostedOn { get; set; }

        [JsonProperty("PostedOn")]
        public string PostedOn { get; set; }
        [JsonProperty("AllowForEdit")]
        public string AllowForEdit { get; set; }
        /// <summary>
        /// True only for the exact string "1". Null, "true" or " 1" all give false.
        /// </summary>
        [JsonIgnore]
        public bool IsEditAllow
        {get { return AllowForEdit == "1"; }}

        [JsonIgnore]
        public string Reason { get; set; }
        /// <summary>
        /// Has no JsonProperty, so it is serialized under its own name, unlike Reason just above.
        /// </summary>
        public string Status{ get; set; }

        private int _LikeCount;
        public int LikeCount
        {
            get => _LikeCount;
            // The string and visibility properties derived from the count have no setters, so
            // bound views only refresh because this setter raises their names.
            set
            {
                _LikeCount = value;
                OnPropertyChanged("LikeCountString");
                OnPropertyChanged("LikeCountVisible");
                OnPropertyChanged("DotVisible");

            }
        }
        public string LikeCountStringCapital
        {
            get
            {
                
                    // For example LikeCount 1 gives "Like", while 0 or 5 give "Likes".
                    return LikeCount == 1 ? "Like" : "Likes";
                
            }
        }
        public string CommentCountStringcapital
        {
            get
            {

                return CommentCount == 1 ? "Comment" : "Comments";

            }
        }
        public string LikeCountString
        {
            get 
            {
                // For example LikeCount 1 gives "1 like", and 0 gives "0 likes".
                return LikeCount == 1 ? $"{LikeCount} like" : $"{LikeCount} likes" ;
                    
            }
        }

        public string CommetCoutString
        {
            get
            {
                // Same pattern as the like string: 1 gives "1 comment", 4 gives "4 comments".
                return CommentCount == 1 ? $"{CommentCount} comment" : $"{CommentCount} comments";
            }
        }


        public bool CommentCoutVisible { get => CommentCount > 0; }
        public bool LikeCountVisible { get => LikeCount > 0; }
        /// <summary>
        /// True only when both counts are above zero. For example 2 likes and 0 comments gives
        /// false.
        /// </summary>
        public bool DotVisible { get => CommentCoutVisible && LikeCountVisible; }

        private int _CommentCount;
        /// <summary>
        /// Also raises both capitalized label names, so a view bound to LikeCountStringCapital is
        /// refreshed here as well.
        /// </summary>
        public int CommentCount
        {
            get => _CommentCount;
            set
            {
                _CommentCount = value;
                OnPropertyChanged("CommetCoutString");
                OnPropertyChanged("CommentCoutVisible");
                OnPropertyChanged("DotVisible");
                OnPropertyChanged(nameof(CommentCountStringcapital));
                OnPropertyChanged(nameof(LikeCountStringCapital));

            }
        }

        [JsonIgnore]
        public bool PostVisible
        {
            get => !string.IsNullOrEmpty(PostTitle);
        }

        [JsonIgnore]
        public bool PostTextVisible
        {
            get => !string.IsNullOrEmpty(PostText);
        }
        [JsonIgnore]
        public bool AttachmenetVisible
        {
            get => !string.IsNullOrEmpty(Attachment);
        }


        [JsonIgnore]
        public bool ImageVisible
        {
            get => !string.IsNullOrEmpty(ImageSource);
        }

        [JsonIgnore]
        public PostType Post_Type
        {
            // Checked in order: image and text give ImageAndText, image alone gives ImagePost, and
            // anything else gives TextPost, including a post with neither.
            get
            {
                if (!string.IsNullOrEmpty(ImageSource) && !string.IsNullOrEmpty(PostText))
                    return PostType.ImageAndText;
                if (!string.IsNullOrEmpty(ImageSource))
                    return PostType.ImagePost;

                return PostType.TextPost;
            }
        }

        /// <summary>
        /// Static and created lazily on first access, so all posts share one command instance. It
        /// forwards the command parameter to Wall.WallPage.AttachmentAction, and invoking a null
        /// delegate throws, so that action must be assigned before the command runs.
        /// </summary>
        [JsonIgnore]
        private static Command _AttachmentCommand;
        [JsonIgnore]
        public Command AttachmentCommand
        {
            get
            {
                return _AttachmentCommand  ?? 
                    (_AttachmentCommand = new Command((item) =>
                    {
                        Wall.WallPage.AttachmentAction.Invoke(item);
                    }));

            }
        }


        [JsonIgnore]
        public UriImageSource ImageSourceForBinding
        {
            get
            {
                // When ImageSource is null or not an absolute URI, TryCreate leaves uri null and
                // the returned source has no Uri. A new source object is built on every read.
                Uri.TryCreate(ImageSource, UriKind.Absolute, out Uri uri);
                return new UriImageSource()
                {
                    Uri = uri,
                     CachingEnabled = true
                };

            }
        }

        private bool _IsLiked;

        /// <summary>
        /// Read from the server key "IsLike". The setter raises the names of the image and colour
        /// properties that depend on it.
        /// </summary>
        [JsonProperty("IsLike")]
        public bool IsLiked
        {
            get => _IsLiked;
            set
            {
                _IsLiked = value;
                OnPropertyChanged("LikeImageSource");
                OnPropertyChanged("LiketextColor");
                
            }
        }

        [JsonIgnore]
        public string LikeImageSource
        {
            get
            {

                // Chooses between the two bundled like icons by the current IsLiked value.
                return  IsLiked ? "redLike.png" : "redUnLike.png";

            }
        }


        [JsonIgnore]
        public Color LiketextColor
        {
            get
            {

                // Returns the same colour whether or not the post is liked.
                return Color.FromHex("#4e4e4e");

            }
        }
        public enum PostType
        {
            ImagePost,
            TextPost,
            ImageAndText
        }
    }


    /// <summary>
    /// Request body for paging and searching the wall.
    /// </summary>
    public class WallSearch
    {
        /// <summary>
        /// Backing field for Direction. It is ignored so the enum is written only once, as a
        /// string.
        /// </summary>
        [JsonIgnore]
        public DirectionEnum direction;
        /// <summary>
        /// StringEnumConverter writes the enum by name, "Top" or "Bottom", rather than as 0 or 1.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DirectionEnum Direction { get { return direction; } set { direction = value; } }
        /// <summary>
        /// The paging cursor: 0 for the first page, otherwise the id of the post the next page
        /// follows.
        /// </summary>
        public int PostId { get; set; }
        public int PageSize { get; set; }
        public int CommCount { get; set; }
        public string RawPostedOn { get; set; }
        public string LastItemId { get; set; }
        public string SearchText { get; set; }
        public enum DirectionEnum { Top, Bottom }
    }

    /// <summary>
    /// Image and Attachment are typed object, so any JSON value (string, object or null)
    /// deserializes into them without error.
    /// </summary>
    public class PostData
    {
        [JsonProperty("PostedBy")]
        public string PostedBy { get; set; }

        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("Post")]
        public string Post { get; set; }

        [JsonProperty("PostedOn")]
        public string PostedOn { get; set; }

        [JsonProperty("RawPostedOn")]
        public string RawPostedOn { get; set; }

        [JsonProperty("Image")]
        public object Image { get; set; }

        [JsonProperty("Attachment")]
        public object Attachment { get; set; }
    }

    /// <summary>
    /// Plain pair of counts with no change notification, unlike the counts on PostDataModel.
    /// </summary>
    public class LikeComment
    {
        public int LikeCount { get; set; }
        public int CommentCount { get; set; }
    }
    
    /// <summary>
    /// A row in a post listing, implementing PagingList.IIndexedItemsSource.
    /// </summary>
    public class PostListModel : PagingList.IIndexedItemsSource
    {
        [JsonProperty("WallId")]
        public int WallId { get; set; }
        [JsonProperty("Title")]
        public string Title { get; set; }
        [JsonProperty("PostedOn")]
        public DateTime PostedOn { get; set; }
        [JsonProperty("Status")]
        public string Status { get; set; }
        [JsonProperty("StatusColor")]
        public string StatusColor { get; set; }
        /// <summary>
        /// Parses StatusColor as hex on every read. The server must send a string that
        /// Color.FromHex can parse.
        /// </summary>
        [JsonIgnore]
        public Color GetStatusColor { get => Xamarin.Forms.Color.FromHex(StatusColor); }
        [JsonProperty("Month")]
        public string Month { get; set; }
        [JsonProperty("Day")]
        public string Day { get; set; }
        [JsonProperty("Year")]
        public string Year { get; set; }
        [JsonProperty("PostedBy")]
        public string PostedBy { get; set; }
        [JsonProperty("Image")]
        public string Image { get; set; }
        [JsonProperty("ImageName")]
        public string ImageName { get; set; }
        [JsonProperty("Attachment")]
        public string Attachment { get; set; }
        [JsonProperty("AttachmentName")]
        public string AttachmentName { get; set; }
        [JsonProperty("Post")]
        public string Post { get; set; }

        /// <summary>
        /// True unless Status equals "rejected" ignoring case. For example "Rejected" gives false,
        /// while null or "pending" give true.
        /// </summary>
        [JsonIgnore]
        public bool IsEditAllowed { get => !string.Equals(Status, "rejected", StringComparison.OrdinalIgnoreCase); }

        /// <summary>
        /// Carries no JsonIgnore, so unlike Index on the other models it is written and read with
        /// the JSON.
        /// </summary>
        public int Index { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// Wraps the listing so a JSON object with a "PostLst" array deserializes directly into it.
    /// </summary>
    public class GetPostLst
    {
        public List<PostListModel> PostLst { get; set; }
    }

    /// <summary>
    /// No attributes, so each property maps to a JSON key of the same name.
    /// </summary>
    public class AccsessUserDetail
    {
        public string ContactId { get; set; }
        public string AccsessFor { get; set; }
        public string Name { get; set; }
    }

}
