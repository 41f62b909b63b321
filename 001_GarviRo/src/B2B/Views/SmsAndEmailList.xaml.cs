/*
 * Shows the current event's SMS and email messages in a paged list, with a popup that shows the
 * details of a tapped item. Pulling to refresh clears the list and loads it again from the first
 * page. Each load start or end toggles the busy indicator and the refresh state. When loading
 * ends, an empty-state image is applied if nothing was found.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarviRo.B2B.Models;
using GarviRo.Helpers;
using PagingList;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace GarviRo.B2B.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsAndEmailList : BaseContentPage
    {
        List<SMSEmailList> SMSEmailLists;

        public SmsAndEmailList()
        {
            InitializeComponent();
            Title = "Information from Event Coordinator";

            MainList.RefreshCommand = new Command(async () =>
            {
                MainList.ResetList();
                await MainList.StartLoadingDataAsync();
            });
            MainList.LoadingChanged += (s, e) =>
            {
                Indicator.IsVisible = e;

                if (!e)
                {
                    GeneralMethods.ApplyNoRecord<PagingList.IIndexedItemsSource>(MainList.IndexedItemsSource, MainList, "NoRecord.png", "No Records Found");
                }

                // Runs on the main thread because this handler may be raised from a background
                // load.
                Device.BeginInvokeOnMainThread(() => { MainList.IsRefreshing = e; });
            };
            // Each requested page index fetches ten items for the current event id.
            MainList.ItemSourceFunc += (Pageindex, token) => ApiCalls.GetEmailSmsList(CommonUtilities.CommonData.EventId, Pageindex, 10).Result;
        }

        protected override Task LoadDataAsync()
        {
            // The load is started without being awaited, so the page returns at once while items
            // arrive.
            MainList.StartLoadingDataAsync();
            return Task.CompletedTask;
        }

        private void MainList_ItemSelected(object sender, ItemTappedEventArgs e)
        {
            var SelectedItem = e.Item as SMSEmailList;
            if(SelectedItem !=null)
            {
                ViewPopUp.IsVisible = true;
                // The popup's description area shows the tapped item's fields.
                PopDescripstion.BindingContext = SelectedItem;
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ViewPopUp.IsVisible = false;
        }
    }
}
