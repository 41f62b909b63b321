/*
 * One day of the programme schedule: the date, its session list, and two display strings derived
 * from the date that are left out of JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarviRo.ProgramSchedule.Models
{
    class ProgramScehduleLists
    {
        public DateTime ProgramDate { get; set; }

        [JsonIgnore]
        public String PrgromDateShortDateString { get { return ProgramDate.ToString("dddd"); } }

        [JsonIgnore]
        public String PrgromDateLongtString { get { return ProgramDate.ToString("dd MMMM yyyy"); } }

        public List<ProgramScheduleListModel> ProgramScheduleListModels { get; set; }
    }
}
