using GarviRo.B2B.Models;
using GarviRo.B2B.Requests.Models;
using GarviRo.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace GarviRo.B2B
{
    internal static class ApiCalls
    {
        /// <summary>
        /// The current user's B2B dashboard: delegate type, availability, coordinator message
        /// count, meeting counts per status and the coordinators.
        /// </summary>
        internal static Task<DashBoard> GetDashBoardData(string eventId)
        {
            return NewClient.GetDataAsync<DashBoard>($"B2B/GetDashBoardData?EventId={Uri.EscapeDataString(eventId)}");
        }

        /// <summary>
        /// One page of the coordinator messages; pages start at 1.
        /// </summary>
        internal static Task<List<SMSEmailList>> GetEmailSmsList(long eventId, int pageIndex, int pageSize)
        {
            return NewClient.GetDataAsync<List<SMSEmailList>>($"B2B/GetEmailSmsList?EventId={eventId}&PageIndex={pageIndex}&PageSize={pageSize}");
        }

        /// <summary>
        /// Saves whether the current user is available for B2B meetings (true = available).
        /// </summary>
        internal static Task<bool> ChangeVisibilitySettings(string eventId, bool visibility)
        {
            return NewClient.PostDataAsync<object, bool>(new { EventId = long.Parse(eventId, CultureInfo.InvariantCulture), Visibility = visibility }, "B2B/ChangeVisibilitySettings");
        }

        /// <summary>
        /// The days on which meetings can be requested.
        /// </summary>
        internal static Task<MeetingRequestModel> GetMeetingRequestModel(long eventId)
        {
            return NewClient.GetDataAsync<MeetingRequestModel>($"B2B/GetMeetingRequestModel?EventId={eventId}");
        }

        /// <summary>
        /// The slots of one day that are free for both the current user and the invitee regId.
        /// </summary>
        internal static Task<MeetingSlotModels> GetSlots(long eventId, DateTime date, int regId)
        {
            var Date = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return NewClient.GetDataAsync<MeetingSlotModels>($"B2B/GetSlots?EventId={eventId}&Date={Date}&RegId={regId}");
        }

        /// <summary>
        /// The venues still free in one slot.
        /// </summary>
        internal static Task<VenueModel> GetVenue(long eventId, DateTime slotDate, long slotId)
        {
            var Date = slotDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return NewClient.GetDataAsync<VenueModel>($"B2B/GetVenue?EventId={eventId}&Date={Date}&SlotId={slotId}");
        }

        /// <summary>
        /// Sends a meeting request (meetingId 0), or reschedules meeting meetingId with a new
        /// request to its other party. The reply holds ReturnStatus and the Message to show.
        /// </summary>
        internal static Task<JObject> SaveB2BMeeting(bool reschedule, long eventId, string userName, int regId, DateTime meetingDate, string agenda, long slotId, long venueId, DateTime requestDate, int meetingId)
        {
            return NewClient.PostDataAsync<object, JObject>(new
            {
                IsReschedule = reschedule,
                EventId = eventId,
                UserName = userName,
                RegId = regId,
                MeetingDate = meetingDate,
                MeetingAgenda = agenda,
                SlotId = slotId,
                VenueId = venueId,
                RequestDate = requestDate,
                MeetingId = meetingId
            }, "B2B/SaveB2BMeeting");
        }

        /// <summary>
        /// The current user's meetings in one status, statusType being the MeetingStatusType name.
        /// Synchronous: the caller blocks until the list returns.
        /// </summary>
        internal static MainMeetingList GetMeetingList(string eventId, string statusType)
        {
            return NewClient.GetData<MainMeetingList>($"B2B/GetMeetingList?EventId={Uri.EscapeDataString(eventId)}&StatusType={Uri.EscapeDataString(statusType)}");
        }

        /// <summary>
        /// Confirms ("Confirm") or cancels ("Cancel", with a reason) a meeting request.
        /// </summary>
        internal static Task<bool> SaveMeetingStatus(string eventId, int meetingReqId, string status, string reason)
        {
            return NewClient.PostDataAsync<object, bool>(new
            {
                EventId = long.Parse(eventId, CultureInfo.InvariantCulture),
                MeetingReqId = meetingReqId,
                Status = status,
                Reason = reason
            }, "B2B/SaveMeetingStatus");
        }
    }
}
