/*
 * Represents one meeting request in a paged list, extending the shared delegate model with status,
 * scheduling and contact fields. Assigning StatusType runs a switch that sets display colours, a
 * status caption and which of the Accept, Reject and Reschedule actions are offered. That includes
 * the assignment made during JSON deserialization from the StatusTypeId field. The Is* properties
 * are derived flags that are true only when the matching text field is non-empty.
 */
using GarviRo.B2B.Models;
using Newtonsoft.Json;
using PagingList;

namespace GarviRo.B2B.Requests.Models
{
    internal class ReceivedRequest : BaseDelegateModel, IIndexedItemsSource
    {
        private MeetingStatusType _statusType;

        [JsonProperty("StatusTypeId")]
        public MeetingStatusType StatusType
        {
            get => _statusType;
            set
            {
                _statusType = value;
                // Runs the status mapping on every assignment, so deserialization alone fills the
                // display fields.
                OnStatusTypeChange(_statusType);
            }
        }

        /// <summary>
        /// A status outside the four cases leaves colours, caption and action flags untouched. For
        /// example, Pending switches on all three actions, while Accepted and SentRequest offer
        /// only Reject.
        /// </summary>
        private void OnStatusTypeChange(MeetingStatusType _statusType)
        {
            switch (_statusType)
            {
                case MeetingStatusType.Accepted:
                    {
                        StatusBackgroundHexColor = "#004d00";
                        StatusTextHexColor = "#ffffff";
                        StatusTypeText = "Scheduled meetings";
                        Reject = true;
                        break;
                    }
                case MeetingStatusType.Rejected:
                    {
                        StatusBackgroundHexColor = "#cc0000";
                        StatusTextHexColor = "#ffffff";
                        Reschedule = true;
                        StatusTypeText = "Cancel meetings";
                        break;
                    }
                case MeetingStatusType.Pending:
                    {
                        StatusBackgroundHexColor = "#cccccc";
                        StatusTextHexColor = "#000000";
                        Accept = Reject = Reschedule = true;
                        StatusTypeText = "Pending your approval";
                        break;
                    }
                case MeetingStatusType.SentRequest:
                    {
                        StatusBackgroundHexColor = "#0080ff";
                        StatusTextHexColor = "#ffffff";
                        Reject = true;
                        StatusTypeText = "Awaiting your approval";
                        break;
                    }
            }
        }

        /// <summary>
        /// True only when Accept is offered and the venue is not marked occupied. For example, a
        /// Pending request with IsVenueOccupied false gives true, while an Accepted one gives false
        /// because Accept stays off.
        /// </summary>
        public bool IsVenueOccupiedReal => !IsVenueOccupied && Accept;
        public bool IsVenueOccupied { get; set; }
        public string VenueOccupiedText { get; set; }
        public string StatusBackgroundHexColor { get; set; }
        public string StatusTextHexColor { get; set; }
        public string SentOn { get; set; }
        public string Time { get; set; }
        public string Venue { get; set; }
        public string MeetingObjective { get; set; }
        public bool IsVenue => !string.IsNullOrEmpty(Venue);
        public bool IsMeetingObjective => !string.IsNullOrEmpty(MeetingObjective);
        public bool IsSentOn => !string.IsNullOrEmpty(SentOn);
        public int Index { get; set; }
        /// <summary>
        /// IsComapny and IsCountry test fields inherited from the base model.
        /// </summary>
        public bool IsComapny => !string.IsNullOrEmpty(Company);
        public bool IsCountry => !string.IsNullOrEmpty(Country);
        public bool Accept { get; set; }
        public bool Reject { get; set; }
        public bool Reschedule { get; set; }
        public bool IsDesignation => !string.IsNullOrEmpty(Designation);
        public string PraposedDate { get; set; }
        public string PraposedTime { get; set; }
        public int Meeting_req_id { get; set; }
        public string Requestby { get; set; }
        public string Reason { get; set; }
        public string StatusTypeText { get; set; }
        public bool IsReason => !string.IsNullOrEmpty(Reason);
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public bool IsAvailableForMeeting { get; set; }
    }
}
