/*
 * Request body for Cast/EditCastData, naming the cast to load by its id.
 */
namespace GarviRo.LiveCast.Model
{
    public class Edit
    {
        public int CastId { get; set; }
    }
}
