/*
 * A ListView that loads data a page at a time. ItemSourceFunc is called with a 1-based page number
 * on a background task, and the results are appended to IndexedItemsSource on the main thread. The
 * next page is requested when the last loaded item appears, which is detected through the position
 * each item carries in Index. LoadingChanged reports the start and end of each fetch. Errors from
 * the callbacks and the fetch go to ExceptionOcured instead of being thrown.
 */
using PagingList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace GarviRo.PagingLists
{
    public class IndexedListView : ListView
    {
        public EventHandler<Exception> ExceptionOcured;
        /// <summary>
        /// Starts as a completed task, so IsBusy is false before the first load.
        /// </summary>
        Task GetItemsSourcesTask;
        /// <summary>
        /// Count of items appended since the last reset; it is also the Index given to the next
        /// appended item.
        /// </summary>
        int TotalItems;

        public static readonly BindableProperty ItemSourceFuncProperty =
            BindableProperty.Create(nameof(ItemSourceFunc), typeof(Func<int, IEnumerable<IIndexedItemsSource>>), typeof(IndexedListView), default(Func<int, IEnumerable<IIndexedItemsSource>>), BindingMode.OneWay, null, ItemSourceFuncChanged);

        public static readonly BindableProperty IndexedItemsSourceProperty =
BindableProperty.Create(nameof(IndexedItemsSource), typeof(IEnumerable<IIndexedItemsSource>), typeof(IndexedListView), default(IEnumerable<IIndexedItemsSource>), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IndexedItemsSourceChanged);

        public Func<int, IEnumerable<IIndexedItemsSource>> ItemSourceFunc
        {
            get { return (Func<int, IEnumerable<IIndexedItemsSource>>)GetValue(ItemSourceFuncProperty); }
            set { SetValue(ItemSourceFuncProperty, value); }
        }

        public ObservableCollection<IIndexedItemsSource> IndexedItemsSource
        {
            get { return (ObservableCollection<IIndexedItemsSource>)GetValue(IndexedItemsSourceProperty); }
            set
            {
                SetValue(IndexedItemsSourceProperty, value);
                ItemsSource = value;
            }
        }

        public bool IsBusy
        {
            get
            {
                // True from the start of a page fetch until it ends, queued or running, which keeps
                // the appearing handler from starting a second overlapping load.
                return !GetItemsSourcesTask.IsCompleted;
            }
        }

        public event EventHandler<bool> LoadingChanged;
        public event EventHandler<IList<IIndexedItemsSource>> CollectionAdded;

        /// <summary>
        /// Loads the page at PageIndex without checking IsBusy, unlike the item-appearing path.
        /// </summary>
        public void StartLoadingData()
        {
            LoadData();
        }

        /// <summary>
        /// Page number passed to the next ItemSourceFunc call. It starts at 1 and advances only
        /// after a non-null page is returned.
        /// </summary>
        public int PageIndex = 1;
        public IndexedListView()
        {
            IndexedItemsSource = new ObservableCollection<IIndexedItemsSource>();
            GetItemsSourcesTask = Task.CompletedTask;
        }

        /// <summary>
        /// Clearing the collection here resets paging, so the next load asks for page 1 again.
        /// </summary>
        public void ResetList()
        {
            PageIndex = 1;
            TotalItems = 0;
            IndexedItemsSource?.Clear();
        }

        static void IndexedItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var CurrentObj = bindable as IndexedListView;
            try
            {
                if (CurrentObj?.IndexedItemsSource == null)
                {
                    return;
                }
                // A collection set through a binding skips the setter, so it is shown from here.
                CurrentObj.ItemsSource = CurrentObj.IndexedItemsSource;

                // Every change renumbers all items from 0, so Index stays equal to each item's
                // position after inserts or removals, not only after appends.
                CurrentObj.IndexedItemsSource.CollectionChanged += (object s, NotifyCollectionChangedEventArgs e) =>
                {
                    int x = 0;
                    foreach (var item in CurrentObj.IndexedItemsSource)
                    {
                        item.Index = x++;
                    }
                };
            }
            catch( Exception ex)
            {
                CurrentObj?.ExceptionOcured?.Invoke(bindable, ex);
            }
            
        }

        static void ItemSourceFuncChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var CurrentObj = bindable as IndexedListView;

            try
            {
                if (CurrentObj?.ItemSourceFunc == null)
                {
                    CurrentObj.RemoveHandlers();
                }
                else
                {
                    // Removing before adding keeps the handler subscribed once, however often the
                    // function is assigned.
                    CurrentObj.ItemAppearing -= CurrentObj.CurrentObj_ItemAppearing;
                    CurrentObj.ItemAppearing += CurrentObj.CurrentObj_ItemAppearing;
                }
            }
            catch (Exception ex)
            {
                CurrentObj?.ExceptionOcured?.Invoke(bindable, ex);
            }
        }

        void RemoveHandlers()
        {
            ItemAppearing -= CurrentObj_ItemAppearing;
        }
        void CurrentObj_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                IndexedListView currentObj = sender as IndexedListView;
                var count = currentObj.IndexedItemsSource.Count();
                int currentIndex = (e.Item as IIndexedItemsSource).Index;
                // Example: after one page of 20 items TotalItems is 20, so the item with Index 19
                // appearing requests page 2, unless a fetch is still running.
                if ( (TotalItems - 1) == currentIndex && !this.IsBusy)
                {
                    LoadData();
                }

            }
            catch (Exception ex)
            {
                ExceptionOcured?.Invoke(this, ex);
            }
        }

        void LoadData()
        {
            GetItemsSourcesTask = Task.Run(()=>
            {
                // A null result stops here without advancing PageIndex, so the same page is
                // requested again next time.
                var Items = ItemSourceFunc?.Invoke(PageIndex);
                if (Items == null)
                    return;

                PageIndex ++;
                AddCollection(Items.ToList());

            });
            // Loading is announced as started before the fetch finishes, and ended on the main
            // thread once the task completes, whether or not it failed; a failure is reported
            // through ExceptionOcured first.
            LoadingChanged?.Invoke(null, true);
            GetItemsSourcesTask.ContinueWith((t) => 
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (t.IsFaulted)
                        ExceptionOcured?.Invoke(this, t.Exception.GetBaseException());
                    LoadingChanged?.Invoke(null, false);
                });
            });
        }

        void AddCollection(List<IIndexedItemsSource> Items)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Items are numbered and added on the main thread because the collection is
                    // bound to the list; TotalItems grows only here.
                    Items.ForEach(x => { x.Index = TotalItems++; IndexedItemsSource.Add(x); });
                }
                catch(Exception ex)
                {
                    ExceptionOcured?.Invoke(this, ex);
                }
            });
            // Raised from the fetch task once the add is queued, so handlers may see these items
            // before they are in IndexedItemsSource.
            CollectionAdded?.Invoke(this, Items);
        }

        
    }
}
