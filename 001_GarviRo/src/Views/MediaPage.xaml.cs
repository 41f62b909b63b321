/*
 * Hides the page's loading indicator when the view control reports a finished navigation, or after
 * eight seconds, whichever comes first.
 */
using GarviRo.Helpers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaPage : BaseContentPage
    {
        public MediaPage()
        {
            InitializeComponent();
            view.Navigated += (s, e) =>
            {
                Indicator.IsVisible = false;
            };

            // Fallback in case Navigated never fires; the continuation runs off the UI thread, so
            // the change is marshalled back.
            Task.Delay(8 * 1000).ContinueWith(_ =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = false;
                });
            });
        }

        protected override Task LoadDataAsync()
        {
            // Nothing to load here.
            return Task.CompletedTask;
        }
    }
}
