/*
 * Shows a paged, searchable list of notifications for the current event and pops up the full text
 * of a tapped item. The constructor wires MainList's refresh, loading and page-fetch callbacks,
 * then starts the first load. Each page fetch reads the shared SearchNotification filter, and the
 * search bar handlers change that filter before resetting and reloading the list.
 */
using GarviRo.BusinessLogic;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : BaseContentPage
    {
        public NotificationPage()
        {
            InitializeComponent();
            // Pull-to-refresh clears the search filter before resetting, so the reload fetches the
            // unfiltered list.
            MainList.RefreshCommand = new Command(() =>
            {               
                SearchNotification = string.Empty;
                MainList.ResetList();
                MainList.StartLoadingDataAsync();
                MainList.IsRefreshing = false;
            });
            // e is true while loading; when loading ends, the indicator hides and the no-records
            // placeholder is applied.
            MainList.LoadingChanged += (s, e) =>
            {
                Indicator.IsVisible = e;

                if (!e)
                {
                    this.MainList.IndexedItemsSource.ApplyNoRecord(MainList, "NoRecord.png", "No Records Found");
                }
            };
            // Called per page with its index; each request asks for 10 items of the current event,
            // filtered by title, and waits for the API result.
            MainList.ItemSourceFunc += (Pageindex, token) =>
            {
                return ApiCalls.GetNotification(new Models.NotificationInput
                {
                    EventId = CommonData.EventId,
                    PageSize = 10,
                    PageIndex = Pageindex,
                    Title = SearchNotification
                }).Result;
            };
            MainList.StartLoadingDataAsync();
        }

        /// <summary>
        /// MainList drives its own loading, so this base-page hook does nothing.
        /// </summary>
        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }

        private void MainList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items of any other type are ignored.
            var item = e.Item as Models.Notifications;
            if (item != null)
            {
                popup.IsVisible = true;
                MessageLabel.Text = item.Notification;
            }
        }

        /// <summary>
        /// Initialized before the constructor body runs, so the first load is unfiltered.
        /// </summary>
        string SearchNotification = string.Empty;
        private async void MainSearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            try
            {
                // Blank or whitespace input clears the filter and reloads every notification.
                if (string.IsNullOrWhiteSpace(MainSearchBar.Text))
                {
                    SearchNotification = string.Empty;
                    MainList.ResetList();
                    MainList.StartLoadingDataAsync();
                    return;
                }
                SearchNotification = MainSearchBar.Text;
                MainList.ResetList();
                MainList.StartLoadingDataAsync();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
        private void MainSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Non-blank edits do nothing until search is pressed; only clearing the box reloads
            // here.
            if (string.IsNullOrWhiteSpace(MainSearchBar.Text))
            {
                SearchNotification = string.Empty;
                MainList.ResetList();
                MainList.StartLoadingDataAsync();
            }
        }

        private void Ok_Tapped(object sender, EventArgs e)
        {
            // Closes the popup opened by MainList_ItemTapped.
            popup.IsVisible = false;
        }
    }
}
