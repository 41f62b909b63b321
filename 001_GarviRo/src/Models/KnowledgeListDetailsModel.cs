/*
 * Holds the full details of one knowledge resource: text for title, description, video, keywords
 * and publication data; lists of web links, attachments and sectors; and a paid-publication flag.
 * Image, Price and Contact are typed object, so they accept values of any type, and readers must
 * check what they actually hold before using them.
 */
using System.Collections.Generic;

namespace GarviRo.Models
{
   public class KnowledgeListDetailsModel
    {
        public string Title { get; set; }
        public string BriefDescription { get; set; }
        public string  VideoEmbeddedCode { get; set; }

        public string VideoURL { get; set; }
        public string Keywords { get; set; }
        public string Event { get; set; }
        public List<string> WebLinks { get; set; }
        public string Author { get; set; }
        public string Publisher { get; set; }
        public string  YeaOfPublication { get; set; }
        public string TypeOfPublication { get; set; }
        public string Department { get; set; }
        public List<Attachments> Attachments { get; set; }
        public List<ResourceSector> ResourceSector { get; set; }
        public object Image { get; set; }
        public object  Price { get; set; }
        public bool IsPaidPublication { get; set; }
        public object Contact { get; set; }
    }
    /// <summary>
    /// Pairs an attachment string with the name shown for it.
    /// </summary>
    public class Attachments
    {
        public string Attachment { get; set; }
        public string DisplayAttachmentName { get; set; }

    }
    /// <summary>
    /// Sector ids are strings here, as they are in Sector in MasterData.
    /// </summary>
    public class ResourceSector
    {
            public string SectorId { get; set; }
            public string SectorName { get; set; }
    }
}
