/*
 * Groups tab, summary, detail, country, sector and button lists plus a Count into one object;
 * TabbedLoadingPennal hands a filled instance to its callback.
 */
using System.Collections.Generic;

namespace GarviRo.ProjectsOpportunities.Models
{
    public class ProjectOpportunitie
    {
        public List<TabDetail> TabDetails { get; set; }
        public List<ProjectSummaryDetail> ProjectSummaryDetails { get; set; }
        public List<ProjectDetail> ProjectDetail { get; set; }
        public List<Country> countries { get; set; }
        public List<Sector> Sectors { get; set; }

        public List<ButtonStyle> btnList { get; set; }

        public Count count { get; set; }
    }
}
