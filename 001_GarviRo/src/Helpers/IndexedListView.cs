/*
 * Adds page-by-page loading to a ListView. A bound function returns the items for a page number.
 * LoadData runs it on a worker thread, appends the results on the main thread and advances
 * PageIndex. After the first page, loading starts from ItemAppearing when the item whose Index
 * equals TotalItems - 1 comes into view, and IsBusy stops a second load from starting while one
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using GarviRo.LiveWall.Model;
using GarviRo.Helpers;

namespace GarviRo.Helpers
{
	public class IndexedListView : ListView
	{
		/// <summary>
		/// Setting this function attaches the ItemAppearing handler that drives paging, and
		/// clearing it detaches the handler.
		/// </summary>
		public static readonly BindableProperty ItemSourceFuncProperty =
			BindableProperty.Create("ItemSourceFunc", typeof(Func<int, IEnumerable<PostListModel>>),
				typeof(IndexedListView), null, BindingMode.OneWay, null, ItemSourceFuncChanged);

		public static readonly BindableProperty IndexedItemsSourceProperty =
			BindableProperty.Create("IndexedItemsSource", typeof(IEnumerable<PostListModel>),
				typeof(IndexedListView), null, BindingMode.TwoWay, null, IndexedItemsSourceChanged);

		public Func<int, IEnumerable<PostListModel>> ItemSourceFunc
		{
			get
			{
				return (Func<int, IEnumerable<PostListModel>>)GetValue(ItemSourceFuncProperty);
			}
			set
			{
				SetValue(ItemSourceFuncProperty, value);
			}
		}

		public ObservableCollection<PostListModel> IndexedItemsSource
		{
			get
			{
				return (ObservableCollection<PostListModel>)GetValue(IndexedItemsSourceProperty);
			}
			set
			{
				SetValue(IndexedItemsSourceProperty, value);
				base.ItemsSource = value;
			}
		}

		private Task GetItemsSourcesTask = Task.CompletedTask;
		/// <summary>
		/// Holds the number of items appended so far, which is also the next Index to hand out; it
		/// is compared with the appearing item's Index to find the end of the list.
		/// </summary>
		private int TotalItems;
		public bool IsBusy => !GetItemsSourcesTask.IsCompleted;
		public delegate void LaoadingChangedDelegate(bool IsBusy);
		public event LaoadingChangedDelegate LoadingChanged;
		public event EventHandler<IList<PostListModel>> CollectionAdded;

		public void StartLoadingData()
		{
			LoadData();
		}

		/// <summary>
		/// The page number passed to ItemSourceFunc on the next load; it only moves forward when a
		/// page returns at least one item.
		/// </summary>
		public int PageIndex = 1;

		public void ResetList()
		{
			PageIndex = 1;
			TotalItems = 0;
			IndexedItemsSource?.Clear();
		}

		/// <summary>
		/// With items, the list treats them as already loaded: TotalItems becomes their count, so
		/// paging carries on from the given PageIndex. Without items, ResetList puts PageIndex back
		/// to 1 and the list loads from the first page.
		/// </summary>
		public void RelaodList(ObservableCollection<PostListModel> Items, int PageIndex)
		{
			this.PageIndex = PageIndex;
			if (Items != null)
			{
				LoadingChanged?.Invoke(true);
				IndexedItemsSource = Items;
				TotalItems = IndexedItemsSource.Count;
				LoadingChanged?.Invoke(false);
			}
			else
			{
				ResetList();
				StartLoadingData();
			}
		}

		private static void IndexedItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var CurrentObj = bindable as IndexedListView;
			if (CurrentObj?.IndexedItemsSource == null) return;
			// A collection set through a binding skips the setter, so it is shown from here.
			CurrentObj.ItemsSource = CurrentObj.IndexedItemsSource;
			CurrentObj.IndexedItemsSource.CollectionChanged += (s, e) =>
			{
				// Renumbers from 0 after any change so Index keeps matching position, e.g. after
				// removing the third of five items the remaining four get 0 to 3.
				int index = 0;
				foreach (var i in CurrentObj.IndexedItemsSource)
				{
					i.Index = index++;
				}
			};
		}

		private static void ItemSourceFuncChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var CurrentObj = bindable as IndexedListView;
			if (CurrentObj?.ItemSourceFunc == null)
			{
				CurrentObj.RemoveHandlers();
				return;
			}
			// Paging is driven only by items appearing, so the first page must come from
			// StartLoadingData or RelaodList. Removing before adding keeps the handler subscribed
			// once, however often the function is assigned.
			CurrentObj.ItemAppearing -= CurrentObj.CurrentObj_ItemAppearing;
			CurrentObj.ItemAppearing += CurrentObj.CurrentObj_ItemAppearing;
		}

		private void RemoveHandlers()
		{
			ItemAppearing -= CurrentObj_ItemAppearing;
		}

		private void CurrentObj_ItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			var TotalItems = (sender as IndexedListView).IndexedItemsSource.Count();
			// Example: with 20 items (Index 0 to 19, TotalItems 20), the item with Index 19
			// appearing starts loading the next page.
			if (this.TotalItems - 1 == (e.Item as PostListModel).Index)
			{
				if (IsBusy) return;
				LoadData();
			}
		}

		private void LoadData()
		{
			GetItemsSourcesTask = Task.Run(() =>
			{
				// A null or empty page leaves PageIndex unchanged, so the same page is requested
				// next time.
				var Items = ItemSourceFunc?.Invoke(PageIndex);
				if (Items != null && Items.Any())
				{
					PageIndex++;
					AddCollection(Items.ToList());
				}
			});
			// Raised on the calling thread once the task has started; the false notice is sent to
			// the main thread after the task ends, whether it faulted or not.
			this.LoadingChanged?.Invoke(true);
			GetItemsSourcesTask.ContinueWith((t) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					this.LoadingChanged?.Invoke(false);
				});
			});
		}

		private void AddCollection(List<PostListModel> Items)
		{
			// Items are numbered from TotalItems and added on the main thread; failures go to
			// AppCenterMethods.TrackError.
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					Items.ForEach(x => { x.Index = TotalItems++; IndexedItemsSource.Add(x); });
				}
				catch (Exception ex)
				{
					AppCenterMethods.TrackError(ex);
				}
			});
			// Raised from the worker thread as soon as the additions are queued, so handlers can
			// run before the items are in the collection.
			CollectionAdded?.Invoke(this, Items);
		}
	}
}
