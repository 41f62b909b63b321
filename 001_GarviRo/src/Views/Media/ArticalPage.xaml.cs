/*
 * Shows a paged media list and opens a popup with the details of a tapped item. The constructor
 * wires pull-to-refresh, a loading indicator, an empty-list placeholder and the page fetcher to
 * the list, then starts the first load. Because the list loads its own data, the page's
 * data-loading hook does nothing.
 */
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.Models;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views.Media
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticalPage : BaseContentPage
    {
        public ArticalPage()
        {
            InitializeComponent();

            // Refresh clears the items before reloading, and only turns off the pull-to-refresh
            // spinner after loading finishes.
            List.RefreshCommand = new Command(async () =>
            {
                List.ResetList();
                await List.StartLoadingDataAsync();
                List.IsRefreshing = false;
            });

            List.LoadingChanged += (s, e) =>
            {
                Indicator.IsVisible = e;

                // Once loading ends, ApplyNoRecord is given the list and the placeholder image and
                // text.
                if (e == false)
                {
                    List.IndexedItemsSource.ApplyNoRecord(List, "NoRecord.png", "No Records Found");
                }
            };

            // Each page request asks GetMedia for ten items at the given page index; the token is
            // not used.
            List.ItemSourceFunc +=
                (Pageindex, token) => ApiCalls.GetMedia(Pageindex, 10).Result;

            // The first load is not awaited, so the constructor returns while data is still
            // loading.
            List.StartLoadingDataAsync();

        }





        protected override async Task LoadDataAsync()
        {
            await Task.CompletedTask;
        }

        private void List_ItemTapped(object sender, System.EventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;
                // The popup gets the Media item that is bound to the tapped frame.
                if ((sender as Frame).BindingContext is GarviRo.Models.Media data)
                    Application.Current.MainPage.Navigation.PushPopupAsync(new ArticalPopup(data));
            }
            catch (Exception ex)
            {
                // Errors are reported under the handler's name and are not rethrown.
                AppCenterMethods.TrackError(ex, "List_ItemTapped");
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
    }
}
