/*
 * Shows a paged, searchable list of speakers grouped under session headings, with pull-to-refresh
 * and a tap that opens a speaker profile popup. The constructor wires the list's refresh command,
 * loading indicator and page-fetch function, then starts the first load. The fetch function and
 * the search handlers share SearchFor, and each search change resets the list before loading
 * again. Headings work by keeping SessionName only on the first speaker of each run and setting it
 * to null on the rest.
 */
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.Models;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using PagingList;
using Refractored.XamForms.PullToRefresh;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeakersTabbedPage : BaseContentPage
    {
        /// <summary>
        /// Search text passed to the API on every page fetch: lowercased on search, null once the
        /// box is cleared.
        /// </summary>
        private string SearchFor = string.Empty;

        public SpeakersTabbedPage()
        {
            InitializeComponent();

            // Resetting first drops the loaded pages, so the refresh reloads from the start
            // instead of appending.
            IndianList.RefreshCommand = new Command(async () =>
            {
                IndianList.ResetList();
                await IndianList.StartLoadingDataAsync();
                IndianList.IsRefreshing = false;
            });

            IndianList.LoadingChanged += (s, e) =>
            {
                Indicator.IsVisible = e;
                if (!e)
                {
                    IndianList.IndexedItemsSource.ApplyNoRecord(IndianList, "NoRecord.png", "No Records Found");
                }
            };

            IndianList.ItemSourceFunc += (Pageindex, token) =>
            {
                try
                {
                    // Blocks this fetch call until the API returns a page of 10 speakers.
                    var speekers = ApiCalls.GetSpekers(Pageindex, 10, true, SearchFor).GetAwaiter().GetResult();
                    string heading = null;
                    // Carries the heading over from earlier pages, so a session that spans a page
                    // boundary is not given its heading twice.
                    if (IndianList.IndexedItemsSource?.Any() == true)
                        heading = IndianList.IndexedItemsSource?.Cast<Speaker>().LastOrDefault(x => x.SessionName != null).SessionName;
                    int skipCount = 0;
                    // On the first page the first speaker's session becomes the heading and is
                    // skipped, so it keeps its name; sessions A, A, B become A, null, B.
                    if (heading == null)
                    {
                        heading = speekers.FirstOrDefault()?.SessionName;
                        skipCount++;
                        // A first page whose first speaker has no session returns nothing.
                        if (heading == null)
                            return null;
                    }
                    foreach (var item in speekers.Skip(skipCount))
                    {
                        if (item.SessionName.Equals(heading))
                        {
                            item.SessionName = null;
                        }
                        else
                        {
                            heading = item.SessionName;
                        }
                    }
                    return speekers;
                }
                catch (Exception ex)
                {
                    // Errors are reported and the page yields null.
                    AppCenterMethods.TrackError(ex);
                    return null;
                }
            };
            IndianList.StartLoadingDataAsync();
        }
        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }

        private void IndianList_ItemTapped(object sender, EventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;
                var speaker = (sender as Frame).BindingContext as Speaker;
                if (speaker != null)
                {
                    // The push is not awaited, so the finally block hides the indicator as soon as
                    // the push starts.
                    Application.Current.MainPage.Navigation.PushPopupAsync(new SpeakerProfilePopUp(speaker));
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        private void MainSearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            try
            {
                SearchFor = MainSearchBar.Text.ToLower();
                IndianList.ResetList();
                IndianList.StartLoadingDataAsync();
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private void MainSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only an emptied box reloads here; other typing waits for the search button.
            if (string.IsNullOrWhiteSpace(MainSearchBar.Text))
            {
                SearchFor = null;
                IndianList.ResetList();
                IndianList.StartLoadingDataAsync();
            }
        }
    }
}
