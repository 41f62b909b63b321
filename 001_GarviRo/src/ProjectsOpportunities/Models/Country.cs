/*
 * Exposes CountryId and CountryName as FilterPopUpItem's Id and Name, so code working with
 * FilterPopUpItem reads them directly.
 */
using GarviRo.CustomRenderers;

namespace GarviRo.ProjectsOpportunities.Models
{
    public class Country : FilterPopUpItem
    {
        public int CountryId { get; set; }
        public string CountryName { get; set; }
        public override int Id => CountryId;

        public override string Name => CountryName;
    }
}
