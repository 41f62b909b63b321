/*
 * Holds one project's description, sectors, value, country and contact details, with read-only
 * flags and image names derived from them for display. The three Is... text flags are worked out
 * on each read from whether the matching string is null or empty, and their empty setters drop
 * whatever is assigned. Through Newtonsoft.Json, IsSended maps to the JSON name IsSendedRequest,
 * and SendImage and BookmarkedImage follow IsSended and IsBookmarked.
 */
using Newtonsoft.Json;
using PagingList;
using System;

namespace GarviRo.ProjectsOpportunities.Models
{
    /// <summary>
    /// Model class for the project detials
    /// </summary>
    public class ProjectDetail : BaseModel, IIndexedItemsSource
    {
        public string ProjectDescription { get; set; }
        public string projectSectors { get; set; }
        public double ProjectValue { get; set; }

        public string CountryName { get; set; }

        /// <summary>
        /// True unless ProjectDescription is null or empty; a string of a single space still yields
        /// true.
        /// </summary>
        public bool IsProjectDescription
        {
            get
            {
                if (string.IsNullOrEmpty(ProjectDescription))
                {
                    return false;
                }
                return true;
            }
            set
            {
            }
        }
        public bool IsprojectSectors
        {
            get
            {
                if (string.IsNullOrEmpty(projectSectors))
                {
                    return false;
                }
                return true;
            }
            set
            {
            }
        }

        public bool IsCountry
        {
            get
            {
                if (string.IsNullOrEmpty(CountryName))
                {
                    return false;
                }
                return true;
            }
            set
            {
            }
        }
        public string ProjectId { get; set; }

        public int RowNumber { get; set; }

        public string ContactPerson { get; set; }
        public string Designation { get; set; }

        public string CompanyName { get; set; }

        public string CompanyAddress { get; set; }

        public string Country { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public string Website { get; set; }

        public int Index { get; set; }
        private string requestText;
        /// <summary>
        /// One-based position: Index 0 gives RealIndex 1.
        /// </summary>
        public int RealIndex => Index + 1;

        public string CountryColors { get; set; }

        [JsonProperty("IsSendedRequest")]
        public bool IsSended { get; set; }

        public bool IsBookmarked { get; set; }

        /// <summary>
        /// Gives bookmark3.png when IsBookmarked is true and bookmark2.png otherwise; SendImage
        /// likewise gives Mail1.png when IsSended is true and Mail2.png when it is false.
        /// </summary>
        public string BookmarkedImage => IsBookmarked ? "bookmark3.png" : "bookmark2.png";
        public string SendImage => IsSended ? "Mail1.png" : "Mail2.png";

        public bool IsNotAvailableForMeeting { get; set; }

        /// <summary>
        /// Reads and writes requestText with no extra logic in either accessor.
        /// </summary>
        public string RequestText
        {
            get
            {
                return requestText;
            }
            set
            {
                requestText = value;
            }
        }

        public int RegId { get; set; }

        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
    }
}
