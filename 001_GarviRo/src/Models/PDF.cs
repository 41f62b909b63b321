/*
 * Names a PDF and its link as two plain strings.
 */
namespace GarviRo.Models
{
   public class PDF
    {
        public string Name { get; set; }
        public string Link { get; set; }
    }
}
