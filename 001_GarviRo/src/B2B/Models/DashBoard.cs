/*
 * Dashboard summary holding delegate type, availability, email count, coordinators and
 * meeting-status counts.
 */
using System.Collections.Generic;

namespace GarviRo.B2B.Models
{
    public class DashBoard
    {
        public string DelegateType { get; set; }
        public bool Visibility { get; set; }
        public string TextVisibility
        {
            get { return Visibility ? "Available" : "Not Available" ; }
            // Assignments are discarded; the text always follows Visibility, "Available" when true
            // and "Not Available" when false.
            set {;}
        }

        public long EmailCount { get; set; }
        public List<Cordinator> Cordinators { get; set; }
        public List<MeetingStatus> MeetingStatus { get; set; }
    }
}
