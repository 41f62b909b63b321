/*
 * Android side of IDeviceId, registered with the Xamarin.Forms DependencyService; it reads
 * Settings.Secure's ANDROID_ID through the application context's ContentResolver.
 */
using GarviRo.Droid.DependencyImplementations;
using GarviRo.Interfaces;
using Android.Provider;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceIdImplementation))]
namespace GarviRo.Droid.DependencyImplementations
{
    public class DeviceIdImplementation : IDeviceId
    {
        /// <summary>
        /// The device's Android id.
        /// </summary>
        public string GetDeviceId()
        {
            return Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
