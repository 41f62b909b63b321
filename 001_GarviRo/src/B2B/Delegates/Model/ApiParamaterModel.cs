/*
 * Filter and paging body posted for a delegate page, with defaults of ParticipantTypeId -1 and
 * PageIndex 1; PageSize has no setter, so it stays 10.
 */
namespace GarviRo.B2B.Delegates.Model
{
    public class ApiParamaterModel
    {
        public long EventId { get; set; }
        public bool IsShortList { get; set; }
        public long ParticipantTypeId { get; set; } = -1;
        public string Name { get; set; }
        public string Sector { get; set; }
        public string Country { get; set; }
        public long PageIndex { get; set; } = 1;
        public long PageSize {  get; }=10;
    }
}
