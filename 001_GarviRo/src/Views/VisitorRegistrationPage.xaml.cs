/*
 * Shows a page whose web view hides a loading indicator when navigation finishes, or after five
 * seconds if that comes first.
 */
using GarviRo.Helpers;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisitorRegistrationPage : BaseContentPage
    {
        public VisitorRegistrationPage()
        {
            InitializeComponent();

            webview.Navigated += (s, e) =>
            {
                Indicator.IsVisible = false;
            };

            // This is a fallback in case Navigated never fires. The continuation can run off the
            // UI thread, so the indicator change is posted to the main thread.
            Task.Delay(5000).ContinueWith((_) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = false;
                });
            });
        }

        /// <summary>
        /// There is no data to load, so this returns an already-completed task.
        /// </summary>
        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }
    }
}
