/*
 * Contract with calls that switch screen orientation, landscape or portrait.
 */
namespace GarviRo.Interfaces
{
    public interface IOrientationService
    {
        void Landscape();
        void Portrait();
    }
}
