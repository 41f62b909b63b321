/*
 * Holds one request-history row for a paged list: name, status text with its colours, an IsUpward
 * flag, a TimeAgo string and an id.
 */
using Newtonsoft.Json;
using PagingList;
namespace GarviRo.B2B.Requests.Models
{
    internal class RequestHistoryModel : IIndexedItemsSource
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public string StatusBackgroundHexColor { get; set; }
        public string StatusTextHexColor { get; set; }
        public bool IsUpward { get; set; }
        public string TimeAgo { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// A fixed menu icon name, excluded from JSON so it is neither written nor read.
        /// </summary>
        [JsonIgnore]
        public string ArrowImageSource => "dotsForMenu.png";
        public int Index { get; set; }
    }
}
