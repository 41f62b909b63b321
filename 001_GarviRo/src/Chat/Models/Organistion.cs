/*
 * Wraps a list of organisations and a search term for JSON exchange. Each new OrganisationsList
 * sets the static BaseClass.Alternate flag back to false.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarviRo.Chat.Models
{
    public class Organistion
    {
        [JsonProperty("OrganisationsList")]
        public List<OrganisationsList> OrganisationsList { get; set; }

        [JsonProperty("SearchFor")]
        public string SearchFor { get; set; }
    }

    public class OrganisationsList : BaseClass
    {
        [JsonProperty("CompanyName")]
        public string Name { get; set; }

        /// <summary>
        /// Reads from the JSON key OrganisationTypeId.
        /// </summary>
        [JsonProperty("OrganisationTypeId")]
        public string Id { get; set; }

        public OrganisationsList()
        {
            BaseClass.Alternate = false;
        }
    }
}
