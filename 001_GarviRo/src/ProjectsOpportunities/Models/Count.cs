/*
 * Holds two integer counts, one for summaries and one for details.
 */
namespace GarviRo.ProjectsOpportunities.Models
{
    public class Count
    {
        public int SummaryCount { get; set; }

        public int DetailCount { get; set; }

    }
}
