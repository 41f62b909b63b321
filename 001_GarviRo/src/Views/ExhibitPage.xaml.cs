/*
 * Fetches exhibitor links from the "Common/GetExhibitorLinks" endpoint, shows them in a list view
 * and opens an ExhibitorCornerPage for the tapped entry. The fetch runs through the base page's
 * LoadDataAsync override, and failures are tracked rather than rethrown.
 */
using GarviRo.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GarviRo.Views
{
    public partial class ExhibitPage : BaseContentPage
    {
        List<ExhibitModel> ExhibitModels { get; set; }

        public ExhibitPage()
        {
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                listView.IsRefreshing = true;
                ExhibitModels = await NewClient.GetDataAsync<List<ExhibitModel>>("Common/GetExhibitorLinks");
                listView.ItemsSource = ExhibitModels;
                OnPropertyChanged(nameof(ExhibitModels));
            }
            catch (Exception ex)
            {
                ex.TrackError(nameof(LoadDataAsync));
            }
            finally
            {
                // Runs in finally so the refresh spinner stops even when the request fails.
                listView.IsRefreshing = false;
            }
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null)
                    return;

                // Looks the item up by index, which only matches because ItemsSource is this same
                // list.
                var selectedS = ExhibitModels[e.SelectedItemIndex];
                await Navigation.PushAsync(new ExhibitorCornerPage(selectedS.Title, selectedS.Link));
                // Clearing selection lets the same row be tapped again. It re-raises this handler
                // with a null item, which the early return ignores.
                listView.SelectedItem = null;
            }
            catch (Exception ex)
            {
                ex.TrackError(nameof(ListView_ItemSelected));
            }
        }
    }

    public class ExhibitModel
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public string Link { get; set; }
    }
}
