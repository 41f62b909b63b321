/*
 * Data shapes for booking a meeting: the dates offered, the time slots with an availability flag,
 * and the venues with an availability flag.
 */
using System;
using System.Collections.Generic;

namespace GarviRo.B2B.Models
{
    public class MeetingRequestDateModel
    {
        public DateTime Date { get; set; }
        /// <summary>
        /// Formats as a two-digit day, the full month name in the current culture and a four-digit
        /// year.
        /// </summary>
        public string ConvertedDate => Date.ToString("dd MMMM yyyy");
    }

    public class MeetingRequestModel
    {
        public List<MeetingRequestDateModel> MeetingRequestDates { get; set; }
    }

    public class MeetingSlotModels
    {
        public bool IsAvailable { get; set; }
        public List<MeetingSlotModel> MeetingSlotModel { get; set; }
    }
    public class MeetingSlotModel
    {
        public long SlotId { get; set; }
        public DateTime SlotDate { get; set; }
        public string TimeFrom { get; set; }
        public string TimeTo { get; set; }
        /// <summary>
        /// Built on each read and left out of JSON; TimeFrom "10:00" and TimeTo "10:30" give "10:00
        /// to 10:30".
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string DisplayText => TimeFrom + " to " + TimeTo;
    }

    public class VenueModel
    {
        public bool IsAvailable { get; set; }
        public List<MeetingVenue> MeetingVenueModel { get; set; }
    }

    public class MeetingVenue
    {
        public long VenueId { get; set; }
        public string Venue { get; set; }
    }
}
