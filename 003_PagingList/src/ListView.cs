/*
 * Extends a Xamarin.Forms ListView so that it fetches pages of items on demand. Once a paging
 * function is assigned, the appearance of the last numbered item starts a background call for the
 * next page. Each fetched item gets a running Index from TotalItems, and the items are then added
 * to the bound collection on the main thread, where every collection change renumbers all items by
 * position. PageIndex and TotalItems carry the paging state across loads, ResetList and
 * RelaodList. GetItemsSourcesTask lets the scrolling path skip a load while another is pending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PagingList
{
    public class IndexedListView : ListView
    {
        /// <summary>
        /// The latest load; the constructor seeds it with a completed task so that IsBusy starts
        /// out false.
        /// </summary>
        private Task GetItemsSourcesTask;

        /// <summary>
        /// Binds two-way by default, and every new value passes through IndexedItemsSourceChanged.
        /// </summary>
        public static readonly BindableProperty IndexedItemsSourceProperty = BindableProperty.Create(
                                                                   propertyName: "IndexedItemsSource",
                                                                   returnType: typeof(IEnumerable<IIndexedItemsSource>),
                                                                   declaringType: typeof(IndexedListView),
                                                                   defaultValue: default(IEnumerable<IIndexedItemsSource>),
                                                                   defaultBindingMode: BindingMode.TwoWay,
                                                                   validateValue: default(BindableProperty.ValidateValueDelegate),
                                                                   propertyChanged: IndexedItemsSourceChanged);

        public EventHandler<Exception> ExceptionOccured;
        /// <summary>
        /// The Index the next fetched item receives, which is also the count of items numbered so
        /// far.
        /// </summary>
        private int TotalItems;
        private Func<int, CancellationTokenSource, IEnumerable<IIndexedItemsSource>> itemSourceFunc;
        private CancellationTokenSource tokenSource;

        public Func<int, CancellationTokenSource, IEnumerable<IIndexedItemsSource>> ItemSourceFunc
        {
            get => itemSourceFunc;
            set
            {
                itemSourceFunc = value;
                ItemSourceFuncChanged();
            }
        }

        public ObservableCollection<IIndexedItemsSource> IndexedItemsSource
        {
            get => (ObservableCollection<IIndexedItemsSource>)GetValue(IndexedItemsSourceProperty);
            set
            {
                SetValue(IndexedItemsSourceProperty, value);
                ItemsSource = value;
            }
        }

        /// <summary>
        /// True from the start of a background page load until it ends, also while it still waits
        /// to start, so two loads cannot overlap.
        /// </summary>
        public bool IsBusy => !GetItemsSourcesTask.IsCompleted;

        public event EventHandler<bool> LoadingChanged;
        public event EventHandler<IList<IIndexedItemsSource>> CollectionAdded;

        public Task StartLoadingDataAsync() => LoadData();

        /// <summary>
        /// Starts loading the next page without waiting for it.
        /// </summary>
        public void StartLoadingData()
        {
            LoadData();
        }

        /// <summary>
        /// The page number passed to the next ItemSourceFunc call; it starts at 1 and rises only
        /// after a non-null page.
        /// </summary>
        public int PageIndex = 1;

        public IndexedListView()
        {
            IndexedItemsSource = new ObservableCollection<IIndexedItemsSource>();
            GetItemsSourcesTask = Task.CompletedTask;
        }

        public void ResetList()
        {
            PageIndex = 1;
            TotalItems = 0;
            IndexedItemsSource?.Clear();
        }

        /// <summary>
        /// A non-null Items becomes the list and counts as already loaded up to PageIndex; null
        /// clears the list and fetches again from page 1.
        /// </summary>
        public void RelaodList(ObservableCollection<IIndexedItemsSource> Items, int PageIndex)
        {
            this.PageIndex = PageIndex;
            if (Items != null)
            {
                LoadingChanged?.Invoke(null, true);
                IndexedItemsSource = Items;
                TotalItems = IndexedItemsSource.Count;
                LoadingChanged?.Invoke(null, false);
            }
            else
            {
                ResetList();
                StartLoadingData();
            }
        }

        private static void IndexedItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is IndexedListView CurrentObj) || CurrentObj?.IndexedItemsSource == null)
                return;
            // A collection set through a binding skips the setter, so it is shown from here.
            CurrentObj.ItemsSource = CurrentObj.IndexedItemsSource;

            // Each change numbers the items by position, so after any insert or removal the Index
            // values run 0 to Count-1 in collection order.
            CurrentObj.IndexedItemsSource.CollectionChanged += (s, e) =>
            {
                int i = 0;
                foreach (IIndexedItemsSource item in CurrentObj.IndexedItemsSource)
                    item.Index = i++;
            };
        }

        private void ItemSourceFuncChanged()
        {
            if (this?.ItemSourceFunc == null)
            {
                RemoveHandlers();
                return;
            }
            // Removing before adding keeps repeated assignments from subscribing the handler
            // twice; a null function unsubscribes it, which stops paging.
            ItemAppearing -= CurrentObj_ItemAppearing;
            ItemAppearing += CurrentObj_ItemAppearing;
        }

        private void RemoveHandlers()
        {
            ItemAppearing -= CurrentObj_ItemAppearing;
        }

        private async void CurrentObj_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // With TotalItems 30, the item with Index 29 starts the next load. An item that is
                // not an IIndexedItemsSource makes this line throw, and the error is reported
                // through ExceptionOccured.
                if (TotalItems - 1 == (e.Item as IIndexedItemsSource).Index && !IsBusy)
                    await LoadData();
            }
            catch (Exception ex) { ExceptionOccured?.Invoke(this, ex); }
        }

        /// <summary>
        /// Created on first use, so a load always has a source; the same source is handed to
        /// ItemSourceFunc and supplies the task's token.
        /// </summary>
        public CancellationTokenSource TokenSource { get => tokenSource ?? (tokenSource = new CancellationTokenSource()); set => tokenSource = value; }

        private Task LoadData()
        {
            // If the token is already cancelled, Task.Run never runs the body, so PageIndex and
            // TotalItems stay unchanged.
            GetItemsSourcesTask = Task.Run(() =>
            {
                var Items = ItemSourceFunc?.Invoke(PageIndex, TokenSource);
                // A null page leaves PageIndex as it is, so the next load asks for the same page
                // again.
                if (Items == null)
                    return;
                PageIndex++;

                // ToList runs the lazy Select at once, so every index is assigned here on the
                // worker thread. For example, with TotalItems 20, ten items get indexes 20 to 29
                // and TotalItems becomes 30.
                var ItemList = Items.Select(x => { x.Index = TotalItems++; return x; }).ToList();
                AddCollection(ItemList);
            }, TokenSource.Token);

            // Raised on the caller's thread, after the task has been started.
            LoadingChanged?.Invoke(null, true);

            // The false notification follows also when the load faults or is cancelled.
            GetItemsSourcesTask.ContinueWith(t => Device.BeginInvokeOnMainThread(() => LoadingChanged?.Invoke(null, false)));

            return GetItemsSourcesTask;
        }

        private void AddCollection(List<IIndexedItemsSource> Items)
        {
            // Adding to the collection has to happen on the main thread, so the adds are queued
            // there; failures inside the queued work go to ExceptionOccured.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Items.ForEach(x => IndexedItemsSource.Add(x));
                }
                catch (Exception e) { ExceptionOccured?.Invoke(this, e); }
            });

            // Raised on the calling thread right after queuing, possibly before the queued adds
            // have run.
            CollectionAdded?.Invoke(this, Items);
        }
    }

    /// <summary>
    /// Implemented by list items; the list writes Index itself, both when it fetches an item and on
    /// every collection change.
    /// </summary>
    public interface IIndexedItemsSource
    {
        int Index { get; set; }
    }
}

namespace PagingList.Core
{
    /// <summary>
    /// An observable collection for paged results whose items are compared by Equals, which
    /// subclasses override to say when two copies stand for the same item.
    /// </summary>
    public class ObservablePagingCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Without an override, T's own Equals or its IEquatable&lt;T&gt; implementation decides.
        /// </summary>
        protected virtual bool Equals(T x, T y) => EqualityComparer<T>.Default.Equals(x, y);
    }
}
