/*
 * Shows live cast posts from ApiCalls.GetLiveCastData as a list grouped by Section, with title
 * search, item viewing, adding and editing. Two collections back MainList: LiveCastPosts holds the
 * unfiltered list and SearchDataPosts holds search results, and the list's ItemsSource is switched
 * between them as the search text is submitted or emptied. LoadData fills whichever collection
 * applies and updates Busy and IsEditAllow. The page is its own BindingContext, so the XAML binds
 * to these properties and to the commands.
 */
using GarviRo.Helpers;
using GarviRo.LiveCast.BusinessLogic;
using GarviRo.LiveCast.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.LiveCast.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveCastPage : BaseContentPage
    {
        bool _IsEditAllow;
        public bool IsEditAllow
        {
            get
            {
                return _IsEditAllow;
            }
            set
            {
                _IsEditAllow = value;
                // Raising the change through BeginInvokeOnMainThread lets bindings update on the
                // UI thread whichever thread sets the value.
                Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(IsEditAllow)));
            }
        }
        public LiveCastPage()
        {
            InitializeComponent();
            LiveCastPosts = new ObservableCollection<ConcentratedList<string, LiveCastModel>>();
            SearchDataPosts = new ObservableCollection<ConcentratedList<string, LiveCastModel>>();
            MainList.ItemsSource = LiveCastPosts;
            RefreshCommand = new Command(async () =>
            {
                await LoadData();
            });
            EditCommand = new Command(async (object CastId) =>
            {
                await Edit(CastId);
            });
            // A search runs only on Completed with non-empty text, and the list shows
            // SearchDataPosts only after the fetch has finished.
            SearchEntry.Completed += async (s, e) =>
            {
                if (string.IsNullOrEmpty(SearchEntry.Text))
                    return;
                await LoadData(SearchEntry.Text);
                MainList.ItemsSource = SearchDataPosts;
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                MainGrid.Margin = new Thickness(0, 20, 0, 0);
                SearchEntry.TextColor = Color.Black;
            }
            // Busy, IsEditAllow, RefreshCommand and EditCommand are resolved against the page
            // itself.
            BindingContext = this;
        }
        protected override void OnAppearing()
        {
            IsFirstTime = true;
            base.OnAppearing();
        }
        public Command EditCommand { get; }

        /// <summary>
        /// Any value Convert.ToInt32 rejects (e.g. "abc") is caught, leaving CastID at -1 so
        /// nothing opens; a null parameter converts to 0, which opens CreateLiveCast(0) just as Add
        /// does.
        /// </summary>
        private async Task Edit(object CastIDobject)
        {
            int CastID = -1;
            try
            {
                CastID = Convert.ToInt32(CastIDobject);
            }
            catch
            {

            }
            if (CastID == -1) return;
            await Navigation.PushAsync(new CreateLiveCast(CastID));

        }
        private async void Add(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CreateLiveCast(0));
        }
        public ObservableCollection<ConcentratedList<string, LiveCastModel>> LiveCastPosts { get; set; }
        public ObservableCollection<ConcentratedList<string, LiveCastModel>> SearchDataPosts { get; set; }
        bool _Busy;
        public bool Busy
        {
            get
            {
                return _Busy;
            }
            set
            {
                _Busy = value;
                Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(Busy)));
            }
        }

        public Command RefreshCommand { get; set; }
        protected override Task LoadDataAsync()
        {
            return LoadData();
        }
        private async Task LoadData(string title = null)
        {
            try
            {
                // With no title the full list is refreshed, otherwise the search collection is.
                ObservableCollection<ConcentratedList<string, LiveCastModel>> TempCastPosts = string.IsNullOrEmpty(title) ? LiveCastPosts : SearchDataPosts;

                // The request starts before Busy is set, and Status is always "1" for both the
                // full load and searches.
                var task = ApiCalls.GetLiveCastData(new SearchData { Title = title, Status = "1" });
                Busy = true;
                (List<LiveCastModel> result, bool IsEditAllow) Response = await task;
                IsEditAllow = Response.IsEditAllow;
                var result = Response.result;
                // The target collection's contents are replaced, not appended to.
                AddInCollection(TempCastPosts, result);
                TempCastPosts.ApplyNoRecord(MainList, "NoRecord.png");
            }
            catch (Exception ex)
            {
                // On failure the error is tracked and the collection keeps its previous contents;
                // finally still clears Busy.
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Merges into existing groups by Section instead of replacing them: with an existing group
        /// "A" and new items in "A" and "B", the "A" items are appended to that group and a new "B"
        /// group is added.
        /// </summary>
        private void PagedAddCollection(ObservableCollection<ConcentratedList<string, LiveCastModel>> TempItems, List<LiveCastModel> result)
        {
            if (result == null)
            {
                return;
            }
            result.GroupBy(x => x.Section).ToList().ForEach(x =>
            {
                var group = TempItems.FirstOrDefault(y => y.Key == x.Key);
                if (group == null)
                    TempItems.Add(new ConcentratedList<string, LiveCastModel>(x.Key, x.AsEnumerable()));
                else
                {
                    foreach (var item in x)
                    {
                        group.Add(item);
                    }
                }
            });
        }
        private void AddInCollection(ObservableCollection<ConcentratedList<string, LiveCastModel>> TempItems, List<LiveCastModel> result)
        {
            if (result == null)
            {
                return;
            }
            // GroupBy keeps the order of first appearance: sections [X, Y, X] give group X with
            // two items, then group Y with one.
            IEnumerable<ConcentratedList<string, LiveCastModel>> GroupData = from item in result
                                                                             group item by item.Section into
                                                                                 Group
                                                                             select new ConcentratedList<string, LiveCastModel>(Group.Key, Group);
            // Clearing the collection and re-adding each group means MainList sees a reset
            // followed by one add per group.
            TempItems.Clear();
            foreach (var item in GroupData)
            {
                TempItems.Add(item);
            }
        }

        /// <summary>
        /// Selection is cleared after navigating so the same item can be tapped again; that
        /// clearing raises this event with null, which the guard ignores.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;
            var result = e.SelectedItem as LiveCastModel;
            Navigation.PushAsync(new FullWebViewPage(result));
            (sender as ListView).SelectedItem = null;
        }

        /// <summary>
        /// Opens the side menu, assuming the app's MainPage is a MasterDetailPage.
        /// </summary>
        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            (Application.Current.MainPage as MasterDetailPage).IsPresented = true;
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Only the icons are reset here; Entry_TextChanged is the handler that swaps the list
            // back to LiveCastPosts once the text is empty.
            SearchEntry.Text = string.Empty;
            SearchIcon.IsVisible = true;
            CrossIcon.IsVisible = false;
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Emptying the text returns to the unfiltered list without refetching, and reapplies
            // the no-record view for that list.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                MainList.ItemsSource = LiveCastPosts;
                LiveCastPosts.ApplyNoRecord(MainList, "NoRecord.png");
            }
        }

        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {

        }

        private void SearchEntry_Focused(object sender, FocusEventArgs e)
        {
            SearchIcon.IsVisible = false;
            CrossIcon.IsVisible = true;
        }

        private void SearchEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // The cross icon stays visible after focus is lost while a query is still typed, so
            // the user can still clear it.
            if (string.IsNullOrEmpty(SearchEntry.Text))
            {
                SearchIcon.IsVisible = true;
                CrossIcon.IsVisible = false;
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            GarviRo.Views.DrawerPage.SetMainPageAsLandingPage(false);
        }
    }
}
