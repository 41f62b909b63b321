/*
 * Wraps a list of ButtonStyle items in one btnList property.
 */
using System.Collections.Generic;

namespace GarviRo.ProjectsOpportunities.Models
{
    public class buttonList
    {
        public List<ButtonStyle> btnList { get; set; }
    }
}
