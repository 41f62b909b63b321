/*
 * FocusSector describes a tile with URL, title styling, border, colours, description and redirect
 * link. RetrospectiveModel names a file with its thumbnail and path. FeedBackStatus pairs feedback
 * text with an integer status.
 */
namespace GarviRo.Models
{
    public class FocusSector
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public string TitleFontSize{ get; set; }
        public bool IsTitleBold { get; set; }
        /// <summary>
        /// Turns IsTitleBold into a font attribute name: "Bold" when true and "None" otherwise.
        /// Assignments are ignored.
        /// </summary>
        public string IsBold { get { if (!IsTitleBold)return "None"; return "Bold"; } set { } }
        public string TitleFontColor { get; set; }

        public int BorderWidth { get; set; } 
        public int BorderRadious { get; set; } 
        public string Description { get; set; }
        public string RedirectUrl { get; set; }
        public string BGColor { get; set; } 
        public string BorderColor { get; set; } 
        public bool IsClick { get; set; }
    }

    
    public class RetrospectiveModel
    {
        public string FileName { get; set; }
        public string ThumbNail { get; set; }
        public string FilePath { get; set; }
    }
    public class FeedBackStatus
    {
        public string FeedBack { get; set; }
        public int Status { get; set; }
    }
}
