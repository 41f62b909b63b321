/*
 * One delegate as returned by the list call: JSON keys map onto the base model's property names,
 * and computed properties pick icon file names and visibility flags from that data.
 */
using PagingList;
using System;
using Newtonsoft.Json;

namespace GarviRo.B2B.Delegates.Model
{
    public class DelegateModel : Models.BaseDelegateModel, IIndexedItemsSource
    {
        /// <summary>
        /// These members hide the base ones with "new" rather than override them, so code holding a
        /// BaseDelegateModel reference reads the base's separate, unmapped properties, while
        /// Country is inherited and used as is.
        /// </summary>
        [JsonProperty("Name")]
        public new string FullName { get; set; }
        public new string Designation { get; set; }
        [JsonProperty("CompanyName")]
        public new string Company { get; set; }

        [JsonProperty("FullPathPhoto")]
        public new string Image { get; set; }
        public string ProjectsCount { get; set; }
        [JsonProperty("RegId")]
        public new string Id { get; set; }
        public int Index { get; set; }

        [JsonProperty("IsSendedRequest")]
        public bool IsSended { get; set; }
        public bool IsBookmarked { get; set; }
        /// <summary>
        /// Read-only and derived each time: a bookmarked delegate shows bookmark3.png, otherwise
        /// bookmark2.png; SendImage below works the same way from IsSended.
        /// </summary>
        public string BookmarkedImage
        {
            get
            {
                return IsBookmarked ? "bookmark3.png" : "bookmark2.png";
            }
        }
        public string SendImage
        {
            get
            {
                return IsSended ? "Mail2.png" : "Mail1.png";
            }
        }
        /// <summary>
        /// True when at least one of Country or Company is non-empty, so it is false only when both
        /// are null or empty.
        /// </summary>
        public bool IsComapnyOrIsCountry => (!string.IsNullOrEmpty(Country) || !string.IsNullOrEmpty(Company));
        public bool IsProjectsCount => !string.IsNullOrEmpty(ProjectsCount);
    }
}
