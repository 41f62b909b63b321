/*
 * Exposes SectorId and SectorName as FilterPopUpItem's Id and Name, plus IsSelected, which each
 * sector row's checkbox binds to.
 */
using GarviRo.CustomRenderers;

namespace GarviRo.ProjectsOpportunities.Models
{
   public class Sector : FilterPopUpItem
    {
        public int SectorId { get; set; }
        public string SectorName { get; set; }

        public override int Id => SectorId;

        public override string Name => SectorName;

        public bool IsSelected { get; set; }
    }
}
