/*
 * Builds MySchedule endpoint paths with the event id in the query string and passes them to
 * NewClient, fetching the schedule model asynchronously and a download link string with a blocking
 * call.
 */
using GarviRo.B2B.MySchedule.Models;
using GarviRo.Helpers;
using System.Threading.Tasks;

namespace GarviRo.B2B.MySchedule
{
    internal static class ApiCalls
    {
        internal static Task<ScheduleModel> GetModelData(long EventId)
        {
            return NewClient.GetDataAsync<ScheduleModel>($"MySchedule/GetProgramSchedule?EventId={EventId}", null);
        }
        internal static string GetMyScheduleDonwloadLink(long EventId)
        {
            return NewClient.GetData<string>($"MySchedule/DownloadMySchedule?EventId={EventId}", null);
        }
    }
}
