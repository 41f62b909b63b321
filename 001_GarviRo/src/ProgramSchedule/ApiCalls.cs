/*
 * Requests program schedule data for one event from the ProgramSchedule endpoints through the
 * NewClient helper, putting EventId in the query string.
 */
using System.Threading.Tasks;
using GarviRo.Helpers;
using GarviRo.ProgramSchedule.Models;

namespace GarviRo.ProgramSchedule
{
    internal static class ApiCalls
    {
        internal static Task<ProgramScheduleModel> GetModelData(long EventId)
        {
            return NewClient.GetDataAsync<ProgramScheduleModel>($"ProgramSchedule/GetProgramSchedule?EventId={EventId}", null);
        }
        internal static string GetFinalScheuduleLink(long EventId)
        {
            // This call is synchronous, unlike GetModelData, so the caller waits for the string
            // result.
            return NewClient.GetData<string>($"ProgramSchedule/GetProgramSchedulepdf?EventId={EventId}", null);
        }
    }
}
