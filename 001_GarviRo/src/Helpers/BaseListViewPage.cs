/*
 * Base page for a paged list. SetupPagingListView connects the subclass's list view to
 * pull-to-refresh, to a loading indicator and to the subclass's page-fetching function.
 */
using PagingList;
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;

namespace GarviRo.Helpers
{
    public abstract class BaseListViewPage : BaseContentPage
    {

        protected void SetupPagingListView()
        {
            BaseMainListView.RefreshCommand = new Command(RefreshData);

            BaseMainListView.LoadingChanged += (object s, bool e) =>
            {
                // When loading ends, the list gets the no-record handling. The refresh spinner and
                // IsBusy then mirror the loading flag on the main thread.
                if (!e)
                {
                    GeneralMethods.ApplyNoRecordFromAnotherThread(BaseMainListView.IndexedItemsSource, BaseMainListView);
                }
                Device.BeginInvokeOnMainThread(() => BaseMainListView.IsRefreshing = IsBusy = e);
            };

            BaseMainListView.ItemSourceFunc = ItemSourceFunc;

        }

        protected virtual void RefreshData()
        {
            try
            {
                BaseMainListView.ResetList();
                BaseMainListView.StartLoadingDataAsync();

            }
            catch (Exception ee)
            {
                ee.TrackError();
            }
        }
        protected abstract Func<int, CancellationTokenSource, IEnumerable<PagingList.IIndexedItemsSource>> ItemSourceFunc { get; }
        protected abstract PagingList.IndexedListView BaseMainListView { get; }
    }
}
