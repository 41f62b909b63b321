/*
 * Carries the values for a project-opportunity data request: event, optional country, sector and
 * project id arrays, caller, page index and size, data type and list id.
 */
namespace GarviRo.ProjectsOpportunities.Models
{
    public class ProjectOpportunityDetailsINPut 
    {
        public long EventId { get; set; }
        public int? Country { get; set; }
        public string[] Sector { get; set; }

        public string[] ProjectId { get; set; }

        public string CallFor { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }

        public string CallForDataType { get; set; }

        public int DataListId { get; set; }
    }
}
