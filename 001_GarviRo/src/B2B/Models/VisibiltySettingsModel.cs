/*
 * Two flags: shown in participant lists, and open to meetings.
 */
namespace GarviRo.B2B.Models
{
    public class VisibiltySettingsModel
    {
        public bool IsInListOfParticipants { get; set; }
        public bool B2BMeetingAvailability { get; set; }
    }
}
