/*
 * Request body sent to Cast/InsertUpdateCastData; the start is split into the LiveFrom date and
 * the LiveFromTime string, while the end is a single DateTime.
 */
using System;

namespace GarviRo.LiveCast.Model
{
    public class InsertLiveCast
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public DateTime LiveFrom { get; set; }
        public string LiveFromTime { get; set; }
        public DateTime CastEndTime { get; set; }
        public bool NotificationBroadcast { get; set; }
        public int Status { get; set; }
        public string CreatedBy { get; set; }
        public int CastId { get; set; }
       
    }

}
