/*
 * Android side of IOrientationService, registered with DependencyService; it locks the activity
 * that CrossCurrentActivity reports as current to landscape or portrait by setting its
 * RequestedOrientation.
 */
using Android.Content.PM;
using GarviRo.Droid.DependencyImplementations;
using GarviRo.Interfaces;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(OrientationServiceImplementation))]
namespace GarviRo.Droid.DependencyImplementations
{
    public class OrientationServiceImplementation : IOrientationService
    {
        public void Landscape()
        {
            // Applies only to the current activity, which must exist, because Activity is used
            // without a null check.
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Landscape;
        }

        public void Portrait()
        {
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Portrait;
        }
    }
}
