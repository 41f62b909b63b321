/*
 * Thin wrappers over NewClient for the delegates screen: one fetches the event's tab list by GET
 * with EventId in the query, the other posts a filter model and returns a delegate page.
 */
using GarviRo.B2B.Delegates.Model;
using GarviRo.Helpers;
using System;

namespace GarviRo.B2B.Delegates
{
    static class ApiCalls
    {
        public static TabModel GetTabbedDetails(long EventId)
        {
            var Url = string.Format("Delegate/GetDelegateTabDetail?EventId={0}", EventId);
            return NewClient.GetData<TabModel>(Url, null);
        }

        public static DelegatesListModel GetDelegatesListModel(ApiParamaterModel apiParamater)
        {
            // The whole parameter object is the request body; paging and filters travel together
            // in one post.
            return NewClient.PostData<ApiParamaterModel, DelegatesListModel>(apiParamater, "B2BDelegate/GetB2BDelegateList", null);
        }
    }
}
