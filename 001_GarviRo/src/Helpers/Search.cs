using System.Threading.Tasks;
using GarviRo.BusinessLogic;
using GarviRo.Models;

namespace GarviRo.Helpers
{
    /// <summary>
    /// Gives a search page its starting point: the parameters saved under a key (Settings.SaveData),
    /// or, when asked to refresh or nothing is saved, fresh master data (sectors and resource types)
    /// from the server.
    /// </summary>
    public class Search
    {
        /// <summary>
        /// Item1 true: Item2 holds the server's master data. Item1 false: Item3 holds the saved T.
        /// </summary>
        public async Task<(bool, MasterData, T)> GetData<T>(string key, bool refreshFromServer)
        {
            if (!refreshFromServer)
            {
                var saved = Settings.GetData<T>(key);
                if (saved != null)
                {
                    return (false, null, saved);
                }
            }

            var sectorTask = ApiCalls.GetSector();
            var resourceTypeTask = ApiCalls.GetResourceType();
            await Task.WhenAll(sectorTask, resourceTypeTask);
            var masterData = new MasterData
            {
                Sectors = sectorTask.Result?.Sectors,
                ResourceTypes = resourceTypeTask.Result?.ResourceTypes
            };
            return (true, masterData, default(T));
        }
    }
}
