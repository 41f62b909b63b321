/*
 * Holds a name, a count and a list, each paired with its own title string; List is a single
 * string, not a collection.
 */
using System.Collections.Generic;

namespace GarviRo.ProjectsOpportunities.Models
{
    public class ProjectDetailsModel
    {
        public string Name { get; set; }
        public long Count { get; set; }
        public string List { get; set; }

        public string CountTitle { get; set; }
        public string ListTitle { get; set; }

        public string NameTitle { get; set; }
    }
}
