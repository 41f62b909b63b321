/*
 * Holds sectors read from JSON and gives each row a background colour. BaseClass picks white or
 * light grey from each item's IsAlternate field.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarviRo.Chat.Models
{
    public class SectorList
    {
        [JsonProperty("Sectors")]
        public List<Sector> Sectors { get; set; }
        public SectorList()
        {
            BaseClass.Alternate = false;
        }
    }

    public class Sector : BaseClass
    {
        [JsonProperty("SectorId")]
        public string Id { get; set; }

        [JsonProperty("SectorName")]
        public string Name { get; set; }
    }

    public class BaseClass
    {
        public bool IsAlternate;
        /// <summary>
        /// Static, so one value is shared by all instances; the SectorList and OrganisationsList
        /// constructors set it to false.
        /// </summary>
        public static bool Alternate;
        public string BackGroundColor
        {
            get
            {
                // Example: IsAlternate false gives #ffffff and true gives #eeeeee.
                return !IsAlternate ? "#ffffff" : "#eeeeee";
            }
        }


    }
}
