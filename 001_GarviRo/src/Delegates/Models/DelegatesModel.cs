using Newtonsoft.Json;
using PagingList;

namespace GarviRo.Delegates.Models
{
    /// <summary>
    /// One delegate, as a row of the delegate list and as the profile page. The four profile
    /// texts come only with the profile call. IsSelected comes from BaseModel.
    /// </summary>
    public class DelegatesModel : BaseModel, IIndexedItemsSource
    {
        public int RegId { get; set; }
        public string FullName { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string Country { get; set; }
        public string ImageLink { get; set; }
        /// <summary>
        /// Empty when the delegate does not show the number (IsMobileVisible false).
        /// </summary>
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public bool IsBookmarked { get; set; }

        /// <summary>
        /// True when the current user may send this delegate a meeting request; every way into
        /// the request page checks it.
        /// </summary>
        [JsonProperty("IsSendedRequest")]
        public bool IsSended { get; set; }
        public bool IsNotAvailableForMeeting { get; set; }
        /// <summary>
        /// State of the meeting requests between the current user and this delegate.
        /// </summary>
        public string RequestText { get; set; }
        public string IndustryMainSector { get; set; }
        public string PersonalProfile { get; set; }
        public string CompanyProfile { get; set; }
        public string MeetingObjective { get; set; }

        /// <summary>
        /// Position in the paged list, set by the list.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// One-based row number shown in the list, so Index 0 shows as 1.
        /// </summary>
        public int SrNo => Index + 1;
        public string BookmarkedImage => IsBookmarked ? "bookmark3.png" : "bookmark2.png";
        public string SendImage => IsSended ? "Mail2.png" : "Mail1.png";
        public bool IsFullName => !string.IsNullOrEmpty(FullName);
        public bool IsDesignation => !string.IsNullOrEmpty(Designation);
        public bool IsCompanyName => !string.IsNullOrEmpty(CompanyName);
        public bool IsCountry => !string.IsNullOrEmpty(Country);
    }
}
