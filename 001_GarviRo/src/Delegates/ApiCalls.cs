using GarviRo.B2B.Delegates.Model;
using GarviRo.Delegates.Models;
using GarviRo.Helpers;
using System.Globalization;
using System.Threading.Tasks;

namespace GarviRo.Delegates
{
    internal static class ApiCalls
    {
        /// <summary>
        /// One page of delegates for the filter in apiParamater. Synchronous: the paged list
        /// calls it from its own worker thread.
        /// </summary>
        internal static DelegatesListResult GetDelegateData(ApiParamaterModel apiParamater)
        {
            return NewClient.PostData<ApiParamaterModel, DelegatesListResult>(apiParamater, "Delegate/GetDelegateData");
        }

        /// <summary>
        /// The full profile of one delegate.
        /// </summary>
        internal static Task<DelegatesModel> GetDelegateProfile(long EventId, int RegId)
        {
            // Both ids are plain integers in the query string, so they need no escaping.
            return NewClient.GetDataAsync<DelegatesModel>($"Delegate/GetDelegateProfile?EventId={EventId}&RegId={RegId}");
        }

        /// <summary>
        /// Sets (not toggles) the current user's bookmark on a delegate: IsBookMark 1 sets it, 0
        /// clears it.
        /// </summary>
        internal static Task<bool> BookMarkDelegate(int RegId, int IsBookMark, string EventId)
        {
            return NewClient.PostDataAsync<object, bool>(new { RegId, IsBookMark, EventId = long.Parse(EventId, CultureInfo.InvariantCulture) }, "Delegate/BookMarkDelegate");
        }
    }
}
