/*
 * Describes the dashboard content. DashBordData holds venue and date text, an event logo string
 * and a list of BandDetail entries. Its DashBoardBandDetails object holds the colours and integer
 * corner values for the band and venue areas.
 */
using System.Collections.Generic;

namespace GarviRo.Models
{
    public class BandDetail
    {
        public int BandId { get; set; }
        public string BandPath { get; set; }

        /// <summary>
        /// Here EventLogo is an int, while DashBordData.EventLogo is a string; the two are separate
        /// values.
        /// </summary>
        public int EventLogo { get; set; }
        public string LogoDescription { get; set; }
        /// <summary>
        /// Sequence is only stored; nothing in these types sorts by it.
        /// </summary>
        public int Sequence { get; set; }
    }

    public class DashBordData
    {
        public List<BandDetail> BandDetail { get; set; }
        public string VenueDetails { get; set; }
        public string FromToDate { get; set; }
        public string VenueAddress { get; set; }
        public string EventLogo { get; set; }

        public DashBoardBandDetails dashBoardBandDetails { get; set; }
    }

    public class DashBoardBandDetails
    {
        public string BandbgColor { get; set; }
        public int BandCorner { get; set; }
        public string VenuebgColor { get; set; }
        public string FromToDateColor { get; set; }
        public string VenueTextColor { get; set; }
        public int VenueCorner { get; set; }

    }
}
