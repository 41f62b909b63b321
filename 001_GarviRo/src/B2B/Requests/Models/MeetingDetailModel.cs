/*
 * Holds a meeting's name, date, time and place, all kept as plain strings.
 */
namespace GarviRo.B2B.Requests.Models
{
    public class MeetingDetailModel
    {
        public string Name { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Place { get; set; }
    }
}
