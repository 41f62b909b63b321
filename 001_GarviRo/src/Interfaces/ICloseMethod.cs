/*
 * Contract for closing the app from shared code.
 */
namespace GarviRo.Interfaces
{
    public interface ICloseMethod
    {
        void CloseApp();
    }
}
