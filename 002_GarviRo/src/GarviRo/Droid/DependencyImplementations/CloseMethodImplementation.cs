using GarviRo.Droid.DependencyImplementations;
using GarviRo.Interfaces;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(CloseMethodImplementation))]
namespace GarviRo.Droid.DependencyImplementations
{
    public class CloseMethodImplementation : ICloseMethod
    {
        /// <summary>
        /// Finishes every activity of the app, which leaves it for the home screen.
        /// </summary>
        public void CloseApp()
        {
            CrossCurrentActivity.Current.Activity?.FinishAffinity();
        }
    }
}
