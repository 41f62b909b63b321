/*
 * Pairs a contact with its favourite flag; Json.NET maps both to same-named fields.
 */
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    public class FavouriteMember
    {
        [JsonProperty("FavouriteContact")]
        public string FavouriteContact { get; set; }

        [JsonProperty("IsFavourite")]
        public bool IsFavourite { get; set; }
    }
}
