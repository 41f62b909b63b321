/*
 * Shows a paged photo gallery for the current event. The constructor wires the list's refresh
 * command, loading indicator and empty-state handling, and sets a fetch function that requests
 * pages of 10 photos. It then starts the first load itself.
 */
using GarviRo.BusinessLogic;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.Models;
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using FFImageLoading.Forms;

namespace GarviRo.Views
{
    public partial class PhotoGallery : BaseContentPage
    {
        public  PhotoGallery()
        {
            InitializeComponent();

            // Pull-to-refresh clears the list and reloads it from the start, then clears
            // IsRefreshing so the refresh spinner stops.
            MainList.RefreshCommand =
                   new Command(async () =>
                   {
                       MainList.ResetList();

                       await MainList.StartLoadingDataAsync();

                       MainList.IsRefreshing = false;
                   });

            MainList.LoadingChanged += (s, e) =>
            {
                Indicator.IsVisible = e;

                // Once loading stops, the loaded items are passed to ApplyNoRecord with the
                // empty-state image and text.
                if (!e)
                {
                    GeneralMethods.ApplyNoRecord(MainList.IndexedItemsSource, MainList, "NoRecord.png", "No Records Found");
                }
            };


            MainList.ItemSourceFunc += (Pageindex, token) =>
            {
                // Each call blocks on Result until the API returns the requested page for
                // CommonData.EventId.
                return ApiCalls.GetPhotoGallery(new PhotoGaleryInput()
                {
                    EventId = CommonData.EventId,
                    PageIndex = Pageindex,
                    PageSize = 10,
                }).Result;
            };

            // This call is not awaited, so the constructor returns while the first page is still
            // loading.
            MainList.StartLoadingDataAsync();

        }

        protected override System.Threading.Tasks.Task LoadDataAsync()
        {
           // Data loading is driven by MainList instead, so this override has no work to do.
           return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
