using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so one value is shared app-wide; 390 applies until reassigned.
        /// </summary>
        public static double Width { get; set; } = 390;
    }
}
