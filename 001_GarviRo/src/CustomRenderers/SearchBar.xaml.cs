/*
 * A search header view that swaps a list's items between an original collection and a
 * search-result collection. The caller supplies both collections, the list, a loader and a back
 * action at construction. Pressing Return runs the loader with the entry text and then shows the
 * results, while emptying the entry shows the original items and raises SwitchToOriginalList. The
 * search and clear icons toggle with focus and text.
 */
using GarviRo.Helpers;
using System;
using System.Collections;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.CustomRenderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchBar : ContentView
    {
        #region Delegates

        public delegate void SwitchToOriginaklListDelegate();

        #endregion Delegates

        #region Fields

        private readonly Action NavigationPopAsync;

        #endregion Fields

        #region Events

        public event SwitchToOriginaklListDelegate SwitchToOriginalList;

        #endregion Events

        #region Constructors

        public SearchBar(IEnumerable OriginalResult, IEnumerable SearchResult, ListView MainList, Func<string, bool, Task> LoadData, Action NavigationPopAsync)
        {
            // InitializeComponent must run first so that SearchEntry, SearchIcon and CrossIcon
            // from the XAML exist before any handler touches them.
            InitializeComponent();
            this.OriginalResult = OriginalResult;
            this.SearchResult = SearchResult;
            this.MainList = MainList;
            this.LoadData = LoadData;
            this.NavigationPopAsync = NavigationPopAsync;
        }

        #endregion Constructors

        #region Properties

        private IEnumerable OriginalResult
        {
            get;
            set;
        }

        protected ListView MainList
        {
            get;
            set;
        }

        protected IEnumerable SearchResult
        {
            get;
            set;
        }

        /// <summary>
        /// Method to load data when there's search event
        /// </summary>
        protected Func<string, bool, Task> LoadData
        {
            get;
            set;
        }

        public bool IsSearchTextNullOrEmpty => string.IsNullOrEmpty(SearchEntry.Text);

        public Entry SearchEntryView => SearchEntry;

        #endregion Properties

        #region Methods

        private void BackButtonTapped(object sender, EventArgs e)
        {
            NavigationPopAsync?.Invoke();
            // Clearing the text after the back action resets the icons. If text was present, it
            // also triggers Entry_TextChanged, which restores the original list.
            TapGestureRecognizer_Tapped_1(null, null);
        }

        /// <summary>
        /// An async void handler cannot pass exceptions to a caller, so failures are reported
        /// through TrackError here.
        /// </summary>
        protected virtual async void SearchEntry_Completed(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(SearchEntry.Text))
                {
                    return;
                }

                // The list is pointed at the SearchResult reference captured at construction, so
                // the loader must fill that same collection rather than replace it. A null loader
                // yields a null task, whose await throws and lands in the catch.
                await LoadData?.Invoke(SearchEntry.Text, true);
                MainList.ItemsSource = SearchResult;
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private void SearchEntry_Focused(object sender, FocusEventArgs e)
        {
            SearchIcon.IsVisible = false;
            CrossIcon.IsVisible = true;
        }

        private void SearchEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // The clear icon stays visible after focus leaves as long as text remains, so the user
            // can still tap it.
            if (string.IsNullOrEmpty(SearchEntry.Text))
            {
                SearchIcon.IsVisible = true;
                CrossIcon.IsVisible = false;
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            SearchEntry.Text = string.Empty;
            SearchIcon.IsVisible = true;
            CrossIcon.IsVisible = false;
        }

        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
        }

        protected virtual void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only emptying the text acts here; typed text starts no search until Completed fires.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                MainList.ItemsSource = OriginalResult;
                SwitchToOriginalList?.Invoke();
            }
        }

        #endregion Methods
    }
}
