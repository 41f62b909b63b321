/*
 * Plain data models for project proposals: a list entry with Title, CreatedOn and Id, and a
 * details model whose attachments carry a name, link and raw bytes.
 */
using System.Collections.Generic;

namespace GarviRo.ProjectProposals.Models
{
   public class  ProjectProposalModel
    {
        public string Title { get; set; }

        public string CreatedOn { get; set; }
        public long Id { get; set; }
    }
    public class ProjectProposalDetailsModel
    {
        public string Title { get; set; }

        public string BreifDescription { get; set; }
        public string SectorOfInterest { get; set; }
        /// <summary>
        /// No initializer sets this list, so it stays null until assigned.
        /// </summary>
        public List<Attachment> _Attchment { get; set; }
    }
    public class Attachment
    {
        public string AttachmentName { get; set; }
        public string AttachmentLink { get; set; }
        public byte[] AttachmentContent { get; set; }
    }
}
