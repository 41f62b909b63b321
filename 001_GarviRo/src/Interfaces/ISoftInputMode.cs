/*
 * Contract with one call starting the soft input mode.
 */
namespace GarviRo.Interfaces
{
    public interface ISoftInputMode
    {
        void StartSoftInputMode();
    }
}
