/*
 * A menu section with type, display name, availability, login flag, notification count and last
 * update. The JSON keys "BindIn" and "LastUpdatedOn" map to Availablility and LastUpdate.
 */
using Newtonsoft.Json;
using System;
namespace GarviRo.Models
{
    public class SectionDetail
    {
        public MenuItemType MenuItemType { get; set; }
        public string DisplayName { get; set; }

        [JsonProperty("BindIn")]
        public BindIn Availablility { get; set; }
        public bool IsLoginRequired { get; set; }
        public int NotificationCount { get; set; }
        public string MenuItemImage
        {
            // Builds the icon file name from the enum's numeric value. For example, a MenuItemType
            // with value 3 gives "3.png".
            get { return Convert.ToInt32(MenuItemType).ToString() + ".png"; }
        }

        [JsonProperty("LastUpdatedOn")]
        public DateTime LastUpdate { get; set; }

    }

}
