/*
 * Holds a tab's name and id and whether it shows contact details.
 */
namespace GarviRo.ProjectsOpportunities.Models
{
    public class TabDetail
    {
        public string TabName { get; set; }

        public bool ShowContactDetail { get; set; }

        public int TabId { get; set; }
    }
}
