/*
 * Holds a page of knowledge-bank resources. KnowledgeBankModel wraps a list of ResourceKnw plus
 * TotalCount. TotalCount is stored separately, so it need not match the list length. Each resource
 * carries ids, a type image, title, description and an Index.
 */
using System;
using System.Collections.Generic;
using GarviRo.Models;

namespace GarviRo.Models
{
    public class KnowledgeBankModel
    {
        public List<ResourceKnw> Resources { get; set; }
        public int TotalCount { get; set; }
    }
    public class ResourceKnw
    {
        public string KmResourceTypeImage { get; set; }
        public string Title { get; set; }
        public string BriefDescription { get; set; }
        public int KmResoureId { get; set; }
        public int KmResourceTypeId { get; set; }
        public  int Index { get; set; }
    }
}
