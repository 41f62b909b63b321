/*
 * One session row with time, hall, title, description and a selection flag. The display properties
 * turn IsSelected into font size, colours and font attributes so a selected row stands out. Colour
 * lookups read Application.Current.Resources on each get, so they need a running Application that
 * holds these keys; a missing key throws. ThirdLineColor always looks up "darkGray", while
 * FirstLineColor and BackGroundColor look up a key only when the row is selected.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace GarviRo.ProgramSchedule.Models
{
	class ProgramScheduleListModel
	{
		public string Time { get; set; }
		public string HallName { get; set; }
		public string Title { get; set; }

		public string Description { get; set; }

        public bool IsSelected { get; set; }

        [JsonIgnore]
        public int FontSize
        {
            get
            {
                // Returns 14 for an unselected row and 16 for a selected one.
                if (!IsSelected)
                    return 14;
                else
                    return 16;
            }
        }

        [JsonIgnore]
        public Color FirstLineColor
        {
            get
            {
                if (!IsSelected)
                    return Color.Black;
                else
                    return (Color)Application.Current.Resources["WebRed"];
            }
        }

        [JsonIgnore]
        public Color ThirdLineColor
        {
            get
            {
                return (Color)Application.Current.Resources["darkGray"];
            }
        }
        [JsonIgnore]
        public FontAttributes ThirdLineFontAttributes
        {
            get
            {
                // Inverts the selection: an unselected row shows its third line bold, and a
                // selected row shows it plain.
                if (!IsSelected)
                    return FontAttributes.Bold;
                else
                    return FontAttributes.None;
            }
        }

        [JsonIgnore]
        public FontAttributes FirstLineFontAttributes
        {
            get
            {
                return FontAttributes.Bold;
            }
        }

        /// <summary>
        /// Typed object because the two branches return different types: the string "#ffffff" when
        /// unselected, or the raw resource value when selected. A binding must accept either. It
        /// has no JsonIgnore, so serialising a row reads it.
        /// </summary>
        public object BackGroundColor
        {
            get
            {
                if (!IsSelected)
                    return "#ffffff";
                else
                    return Application.Current.Resources["VeryLightGray"];
            }

        }

        /// <summary>
        /// These flags treat null, empty or whitespace-only text as absent.
        /// </summary>
        public bool IsHallName { get { return !string.IsNullOrWhiteSpace(HallName); } }
        public bool IsTime { get { return !string.IsNullOrWhiteSpace(Time); } }
        public bool IsTitle { get { return !string.IsNullOrWhiteSpace(Title); } }
    }
}
