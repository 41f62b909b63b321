/*
 * A sector image with a numeric id, URL and caption text.
 */
namespace GarviRo.Models
{
    public class SectorDetails
    {
        public long ImageId { get; set; }
        public string ImageUrl { get; set; }
        public string ImageText { get; set; }
    }
}
