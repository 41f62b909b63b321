/*
 * Contract for getting the device's identifier as a string.
 */
namespace GarviRo.Interfaces
{
    public interface IDeviceId
    {
        string GetDeviceId();
    }
}
