/*
 * Shows a page with one remote image, keeping a loading indicator visible until the image load
 * succeeds or fails.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using GarviRo.Helpers;
using System.Threading.Tasks;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommingSoonPage : BaseContentPage
    {
        public CommingSoonPage()
        {
            InitializeComponent();
            Indicator.IsVisible = true;
            image.Source = "http://api.example/Documents/CommingSoon.jpg";

            image.Success += (s, e) => {
                Indicator.IsVisible = false;
            };

            // Also hidden on failure, so a broken load does not leave the indicator showing.
            image.Error += (s, e) => {
                Indicator.IsVisible = false;
            };
        }
        protected override Task LoadDataAsync()
        {
            // No data to load, so this override finishes at once.
            return Task.CompletedTask;
        }
    }
}
