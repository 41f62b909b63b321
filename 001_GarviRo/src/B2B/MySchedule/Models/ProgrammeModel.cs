/*
 * A schedule grouped by proposed date, each day holding entries whose JSON fields are mapped onto
 * five generic display lines plus a mobile number and its visibility flag.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GarviRo.B2B.MySchedule.Models
{
    public class ScheduleModel
    {       
        [JsonProperty("ScheduleListModels")]
        public List<ScehduleLists> PSLists { get; set; }
    }
    public class ScehduleLists
    {
        [JsonProperty("ProposedDate")]
        public DateTime ProgramDate { get; set; }
        [JsonProperty("ScheduleDatas")]
        public List<ProgramScheduleListModel> ProgramScheduleListModels { get; set; }

        /// <summary>
        /// "dddd" gives the full weekday name in the current culture; the long form below gives
        /// day, full month name and year.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string PrgromDateShortDateString => ProgramDate.ToString("dddd");
        [Newtonsoft.Json.JsonIgnore]
        public string PrgromDateLongtString => ProgramDate.ToString("dd MMMM yyyy");
    }

    public class ProgramScheduleListModel
    {
        [JsonProperty("ScheduleTime")]
        public string FirstLine { get; set; }
        [JsonProperty("Name")]
        public string SecondLine { get; set; }
        [JsonProperty("Designation")]
        public string ThirdLine { get; set; }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        [JsonProperty("CompanyName")]
        public string FourthLine { get; set; }
        [JsonProperty("Venue")]
        public string FifthLine { get; set; }
        /// <summary>
        /// Not read from JSON, so every deserialized entry starts selected.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected { get; set; } = true;
    }
}
