/*
 * A sponsor tile: image source, category, navigation link, and text and background colours.
 */
namespace GarviRo.Models
{
    public class  RealModelSponser
    {
        public string ImageSource { get; set; }
        public string TextColor { get; set; } = "#000000";
        private string _backGroundColor = "#e6e600";
        public string Category { get; set; }
        public string NavigationLink { get; set; }
        /// <summary>
        /// Blank or whitespace-only assignments are ignored, so the colour keeps "#e6e600" or the
        /// last non-blank value.
        /// </summary>
        public string BackGroundColor { get { return _backGroundColor; } set { if (!string.IsNullOrWhiteSpace(value)) { _backGroundColor = value; } } }
    }
}
