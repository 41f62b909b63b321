namespace GarviRo.Chat.Models
{
    /// <summary>
    /// The conversation page's title: the name in Line1 and the picture in ImageUrl.
    /// </summary>
    public class Banner : NotifyPropertyChangedBase
    {
        private string _Line1, _ImageUrl;

        public string Line1
        {
            get { return _Line1; }
            set
            {
                _Line1 = value;
                OnPropertyChanged(nameof(Line1));
            }
        }

        public string ImageUrl
        {
            get { return _ImageUrl; }
            set
            {
                _ImageUrl = value;
                OnPropertyChanged(nameof(ImageUrl));
            }
        }
    }
}
