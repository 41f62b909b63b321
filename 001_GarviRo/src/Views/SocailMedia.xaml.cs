/*
 * Shows social media entries in a paged list fetched from the API ten at a time, with a loading
 * indicator, pull-to-refresh and a no-records placeholder, and opens an entry's link when it is
 * tapped. The list's handlers are attached before the constructor starts the first load.
 */
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.Models;
using PagingList;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SocailMedia : BaseContentPage
    {
        public SocailMedia()
        {
            InitializeComponent();

            ListView.RefreshCommand = new Command(async () =>
            {
                // Clears the loaded items so that reloading starts again from the first page.
                ListView.ResetList();
                // Awaits the reload without blocking the UI thread, so the spinner is cleared
                // only once the list is filled again.
                await ListView.StartLoadingDataAsync();
                ListView.IsRefreshing = false;
            });

            ListView.LoadingChanged += (s, e) =>
            {
                // Shows the indicator only while a page is loading.
                Indicator.IsVisible = e;
                if (!e)
                {
                    //When Number of record is 0
                    GeneralMethods.ApplyNoRecord(ListView.IndexedItemsSource, ListView, "NoRecord.png", "No Records Found");
                }
            };

            ListView.ItemSourceFunc += (Pageindex, token) =>
                                        {
                                            // Each page index asks the API for ten entries.
                                            return ApiCalls.GetSocailMedia(Pageindex, 10).Result;
                                        };
            ListView.StartLoadingDataAsync();
        }

        protected override Task LoadDataAsync()
        {
            // Does nothing extra, since the list loads its own data.
            return Task.CompletedTask;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped entry is the Frame's binding context; it is null if the sender is not a
            // Frame.
            SocailMediaModel item = (sender as Frame)?.BindingContext as SocailMediaModel;
            if (item != null)
            {
                GeneralMethods.OpenLink(item.Url);
            }
        }
    }
}
