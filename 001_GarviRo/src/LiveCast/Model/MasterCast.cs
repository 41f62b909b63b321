/*
 * Cast details returned as an array by Cast/EditCastData, with the date as text and the start and
 * end times split into separate hour and minute strings.
 */
namespace GarviRo.LiveCast.Model
{
    public  class Mastercast
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public string Status { get; set; }
        public bool NotificationBroadcast { get; set; }
        public string CastDate { get; set; }
        public string Hours { get; set; }
        public string Minuts { get; set; }
        public string EndHours { get; set; }
        public string EndMinuts { get; set; }

    }
}
