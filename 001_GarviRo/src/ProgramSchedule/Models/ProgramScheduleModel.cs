/*
 * The top-level schedule: day lists in PSLists plus one attachment URL string.
 */
using System.Collections.Generic;

namespace GarviRo.ProgramSchedule.Models
{
    class ProgramScheduleModel
    {
        public List<ProgramScehduleLists> PSLists { get; set; }
        public string AttachmentUrl { get; set; }
    }
}
