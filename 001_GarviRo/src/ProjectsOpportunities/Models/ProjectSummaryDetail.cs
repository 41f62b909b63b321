/*
 * Holds a sector name, its count, a country name and a sector id, plus an Index, and implements
 * IIndexedItemsSource.
 */
using PagingList;
using System;

namespace GarviRo.ProjectsOpportunities.Models
{
    public class ProjectSummaryDetail : IIndexedItemsSource
    {
        public string ProjectSector { get; set; }
        public int Count { get; set; }
        public string CountryName { get; set; }
        public int Index { get; set; }
        public int SectorId { get; set; }
    }
}
