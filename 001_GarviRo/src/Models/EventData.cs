/*
 * Holds the event page and venue data for display, with computed flags that tell a view whether
 * each optional part has content. Setters on the flags discard what is assigned.
 */
namespace GarviRo.Models
{
    public class EventDetail
    {
      public  string PageTitle { get; set; }
        public string Banner { get; set; }
        public bool IsBanner { get { if (string.IsNullOrEmpty(Banner))return false; return true; } set { } }
        /// <summary>
        /// True when either FromToDate or Vanue has text. It is false only when both are null or
        /// empty.
        /// </summary>
        public bool IsTitle { get { if (string.IsNullOrEmpty(FromToDate) && string.IsNullOrEmpty(Vanue))return false; return true; } set { } }
        public string EventTitle { get; set; }
        public string FromToDate { get; set; }
        public string Vanue { get; set; }
        public string Description { get; set; }
        public string DescForiOS { get; set; }
        /// <summary>
        /// Both Description and DescForiOS must be non-empty. If either one is missing, the result
        /// is false.
        /// </summary>
        public bool IsDescription { get { if (string.IsNullOrEmpty(Description) || string.IsNullOrEmpty(DescForiOS))return false; return true; } set { }}
        
    }
    
    public class VenueDetails
    {
        public string VenueTitle { get; set; }
        public string VenueName { get; set; }
        public string VenueImage { get; set; }
        public string VenueMapImage { get; set; }
        public string VenueAddress { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string VenueContactNumber { get; set; }
        /// <summary>
        /// Joins the name and address with a single space. A null part becomes empty, so a missing
        /// VenueName gives a leading space before the address.
        /// </summary>
        public string Fulladdress { get { return VenueName + " " + VenueAddress; } set { } }
       
        //Setting Visibility
        public bool IsVenueImage { get { if (string.IsNullOrEmpty(VenueImage))return false; return true; } set { } }
        public bool IsVenueMapImage { get { if (string.IsNullOrEmpty(VenueMapImage))return false; return true; } set { } }
         
    }
}
