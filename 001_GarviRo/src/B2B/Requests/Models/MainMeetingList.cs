/*
 * Holds a list of received requests under a property named BaseDelegateModel.
 */
using System.Collections.Generic;

namespace GarviRo.B2B.Requests.Models
{
    internal class MainMeetingList
    {
        public List<ReceivedRequest> BaseDelegateModel { get; set; }
    }
}
