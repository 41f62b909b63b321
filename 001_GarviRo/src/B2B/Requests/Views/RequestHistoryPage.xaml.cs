/*
 * Shows a page of request-history entries in a paging list view built on BaseListViewPage. The
 * constructor sets ItemSourceFunc to a function that returns five RequestHistoryModel entries, and
 * only then calls SetupPagingListView. The base class reaches the XAML list through
 * BaseMainListView. Each time the page appears, IsFirstTime is set to true before the base
 * OnAppearing runs, and LoadDataAsync hands reloading to RefreshData.
 */
using GarviRo.B2B.Requests.Models;
using GarviRo.Helpers;
using PagingList;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.B2B.Requests.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestHistoryPage : BaseListViewPage
    {
        #region Constructors

        public RequestHistoryPage()
        {
            InitializeComponent();

            #region Set Item Source Function
            // ItemSourceFunc is a get-only auto-property that starts out null, so this += in the
            // constructor leaves it holding exactly this one delegate.
            ItemSourceFunc += (pageIndex, token) =>
            {
                try
                {
                    // The same five entries come back for every pageIndex, and the cancellation
                    // token is never checked. Two entries have IsUpward false, and only those two
                    // set StatusTextHexColor; the third also has its own background colour.
                    return new List<RequestHistoryModel>
                        {
                            new RequestHistoryModel
                            {
                                IsUpward = true,
                                Status = "Confirmed",
                                Name = "noavulpma verb prwal",
                                StatusBackgroundHexColor = "#36c987",
                                TimeAgo = "2 day ago",
                            },
                            new RequestHistoryModel
                            {
                                IsUpward = true,
                                Status = "Confirmed",
                                Name = "noavulpma verb prwal",
                                StatusBackgroundHexColor = "#36c987",
                                TimeAgo = "2 day ago",
                            },
                            new RequestHistoryModel
                            {
                                IsUpward = false,
                                Status = "Confirmed",
                                Name = "noavulpma verb prwal",
                                StatusBackgroundHexColor = "#80bfff",
                                TimeAgo = "2 day ago",
                                StatusTextHexColor="#000000"
                            },
                            new RequestHistoryModel
                            {
                                IsUpward = true,
                                Status = "Confirmed",
                                Name = "noavulpma verb prwal",
                                StatusBackgroundHexColor = "#36c987",
                                TimeAgo = "2 day ago",
                            },
                            new RequestHistoryModel
                            {
                                IsUpward = false,
                                Status = "Confirmed",
                                Name = "noavulpma verb prwal",
                                StatusBackgroundHexColor = "#36c987",
                                TimeAgo = "2 day ago",
                                StatusTextHexColor="#000000"
                            },
                        };
                }
                catch (Exception ee)
                {
                    // Any exception is reported through TrackError, and null is returned in place
                    // of a list.
                    ee.TrackError();
                    return null;
                }
            };
            #endregion
            // This runs after ItemSourceFunc is assigned, so any setup step that reads it finds
            // the delegate already in place.
            SetupPagingListView();
        }


        #endregion

        #region Overrides

        /// <summary>
        /// This gives the base class the list control named MainListView in the XAML.
        /// </summary>
        protected override PagingList.IndexedListView BaseMainListView => MainListView;

        protected override Func<int, CancellationTokenSource, IEnumerable<PagingList.IIndexedItemsSource>> ItemSourceFunc { get; }

        protected override void OnAppearing()
        {
            // The flag is set before base.OnAppearing runs, so anything the base checks during
            // that call sees true on every appearance, not just the first.
            IsFirstTime = true;
            base.OnAppearing();
        }

        #endregion

        #region Event Handlers

        private void IndexedListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        #endregion

        #region Methods

        protected override Task LoadDataAsync()
        {
            // RefreshData is called synchronously here.
            RefreshData();
            return null;
        }

        #endregion

    }
}
