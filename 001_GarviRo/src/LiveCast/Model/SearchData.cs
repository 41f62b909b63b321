/*
 * Filter posted to Cast/GetCastData to narrow the list by status and title.
 */
namespace GarviRo.LiveCast.Model
{
    public  class SearchData
    {
        public string Status { get; set; }
        public string Title { get; set; }
    }
}
