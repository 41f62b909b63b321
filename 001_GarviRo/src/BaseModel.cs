/*
 * Adds a selection flag to models, kept out of JSON output, whose setter notifies listeners.
 */
using Newtonsoft.Json;

namespace GarviRo
{
    public class BaseModel : NotifyPropertyChangedBase
    {
        [JsonIgnore]
        public string BackgroundColor
        {
            get { return IsSelected ? "#eeeeee" : "#ffffff"; }
        }

        [JsonIgnore]
        protected bool _IsSelected;

        [JsonIgnore]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                // BackgroundColor is computed from IsSelected, so it must be announced here too or
                // bound views keep the old colour.
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }
    }
}
