/*
 * Paging input for the photo gallery: event id, page index and page size.
 */
namespace GarviRo.Models
{
   public class PhotoGaleryInput
    {
        public long EventId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}
