/*
 * Meeting status kinds, numbered 0 to 3 by order, and a row pairing a kind with its label, count
 * and color.
 */
namespace GarviRo.B2B.Models
{
    public enum MeetingStatusType
    {
        SentRequest,
        Accepted,
        Rejected,
        Pending,
    }

    public class MeetingStatus
    {
        public MeetingStatusType StatusType { get; set; }
        public string Text { get; set; }
        public string Count { get; set; }
        public string CountColor { get; set; }
    }
}
