/*
 * Holds a search keyword plus resource-type and sector selections, built either from MasterData or
 * by copying another instance. Each list item is rebuilt as a new object carrying its id, name and
 * IsSelected flag, so setting IsSelected on the result leaves the source items untouched.
 */
using System.Collections.Generic;
using System.Linq;
using GarviRo.Models;
namespace GarviRo.Views
{
    public class KnowledgeBankParamaters
    {
        public string Keyword { get; set; }
        public List<ResourceType> ResourceTypeList { get; set; }
        public List<Sector> SectorList { get; set; }
        /// <summary>
        /// Leaves Keyword and both lists null, so callers must check for null before iterating.
        /// </summary>
        public KnowledgeBankParamaters() { }
        public KnowledgeBankParamaters(MasterData masterData)
        {
            Keyword = masterData.KeyWord;
            // A null source list stays null here rather than becoming empty.
            ResourceTypeList = masterData.ResourceTypes?.Select(x => new ResourceType
            {
                KMResourceTypeId = x.KMResourceTypeId,
                KMResourceType = x.KMResourceType,
                IsSelected = x.IsSelected,


            }).ToList();
            SectorList = masterData.Sectors?.Select(x => new Sector
            {
                SectorId = x.SectorId,
                SectorName = x.SectorName,
                IsSelected = x.IsSelected,
            }).ToList();
        }
        public KnowledgeBankParamaters(KnowledgeBankParamaters knowledge)
        {
            Keyword = knowledge.Keyword;
            // Same field-by-field rebuild as the MasterData constructor, so the copy's lists hold
            // their own item objects.
            ResourceTypeList = knowledge.ResourceTypeList?.Select(x => new ResourceType
            {
                KMResourceTypeId = x.KMResourceTypeId,
                KMResourceType = x.KMResourceType,
                IsSelected = x.IsSelected,

                        
                    }).ToList();
            SectorList = knowledge.SectorList?.Select(x => new Sector
            {
                SectorId = x.SectorId,
                SectorName = x.SectorName,
                IsSelected = x.IsSelected,
            }).ToList();
        }
    }
}
