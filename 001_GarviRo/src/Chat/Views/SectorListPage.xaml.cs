/*
 * Shows a list of sectors or organisations, chosen by whether the page title is "Sectors", and
 * opens a contact list for the tapped row. The first constructor builds the main page, which loads
 * rows from the API on its first appearance and offers a Search button that pushes a second
 * instance. The second constructor builds that search page from a copy of the loaded rows, adding
 * a search bar that filters the static OrganistationItem or SectorItem cached by the last load.
 * Loading and searching run on worker threads and pass every collection change to the main thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GarviRo.Chat.Models;
using GarviRo.CustomRenderers;
using GarviRo.Helpers;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectorListPage : ContentPage
    {
        string SearchText;
        /// <summary>
        /// Ensures the API load runs once per instance, even though OnAppearing fires again each
        /// time the user returns from a pushed contact page.
        /// </summary>
        bool IsFirstTime = true;

        ObservableCollection<object> BindedItems, SearchItems;
        /// <summary>
        /// Static, so every instance shares it: the search page never loads anything itself and
        /// filters what the main page fetched.
        /// </summary>
        static Organistion OrganistationItem;
        static SectorList SectorItem;

        ContactTabbedPage TabbedPage;

        public SectorListPage ( string _Title, ContactTabbedPage tabbedPage = null)
        {
            InitializeComponent ();
            Title = _Title;

            MainList.ItemSelected += MainList_ItemSelected;
            // The refresh indicator stays on until the load continuation in OnAppearing clears it.
            MainList.IsRefreshing = true;
            BindedItems = new ObservableCollection<object>();
            SearchItems = new ObservableCollection<object>();
            MainList.ItemsSource = BindedItems;
            ToolbarItems.Add(new ToolbarItem("Search", "search.png", SearchClicked));
            TabbedPage = tabbedPage;
        }

        public SectorListPage(string Title, ObservableCollection<object> Items,ContactTabbedPage tabbedPage)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The copied rows are shown as they are; OnAppearing must not load them again.
            IsFirstTime = false;
            base.Title = Title;
            BindedItems = Items;
            MainList.ItemsSource = BindedItems;
            SearchItems = new ObservableCollection<object>();
            MainList.ItemSelected += MainList_ItemSelected;

            // The filter runs on a worker thread, and the sector or organisation search is picked
            // by the Title parameter passed in here. The last callback pops the search page.
            var SearchV = new GarviRo.CustomRenderers.SearchBar(Items, SearchItems, MainList, (text, ResetPageIndex) => Task.Run(() => {
                if (Title == "Sectors")
                    ItemSearchSector.Invoke(text, ResetPageIndex);
                else
                    ItemSearchOrg.Invoke(text, ResetPageIndex);
            }), () => { Navigation.PopAsync(); });

            // Moves focus to the search entry each time the page appears.
            Appearing += (s, e) => (SearchV.SearchEntryView).Focus();

            MainGrid.Children.Add(SearchV.Content,0,0);

            if (Device.RuntimePlatform == Device.iOS)
                MainGrid.Margin = new Thickness(0, 20, 0, 0);

            TabbedPage = tabbedPage;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (IsFirstTime)
            {
                // ContinueWith runs whether the load finishes, returns early on a null result, or
                // faults, so the indicator is always cleared.
                Task.Run(Title == "Sectors" ? LoadSectorList : LoadOrganizatiosList).ContinueWith(t =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainList.IsRefreshing = false;
                    });
                });
                IsFirstTime = false;
            }
        }
        #region LOAD

        Action LoadOrganizatiosList => () =>
        {
            // Blocking on Result is done on the worker thread started by OnAppearing. On a null
            // result, no rows and no empty-list image are shown.
            var result = ApiCalls.GetOrganisationsList().Result;
            if (result == null)
                return;

            OrganistationItem = result;

            // The list is bound to BindedItems, so the rows are added on the main thread, ahead of
            // the rebinding below.
            result.OrganisationsList.ForEach(x =>
            {
                // Flips a shared flag for each row, so striping continues from the flag's last
                // value. If it starts false, three rows get true, false, true.
                x.IsAlternate = BaseClass.Alternate = !BaseClass.Alternate;
                Device.BeginInvokeOnMainThread(() => BindedItems.Add(x));
            });
            Device.BeginInvokeOnMainThread(() =>
            {
                // Setting the source to null and back makes the list re-read the whole collection
                // once every queued Add has run.
                MainList.ItemsSource = null;
                MainList.ItemsSource = BindedItems;
                GeneralMethods.ApplyNoRecord<object>(BindedItems, MainList, "NoRecord.png", "No Records Found");
            });
        };

        Action LoadSectorList => () =>
        {
            var result = ApiCalls.GetSectorList().Result;
            if (result == null)
                return;

            SectorItem = result;

            result.Sectors.ForEach(x =>
            {
                x.IsAlternate = BaseClass.Alternate = !BaseClass.Alternate;
                Device.BeginInvokeOnMainThread(() => BindedItems.Add(x));
            });
            Device.BeginInvokeOnMainThread(() =>
            {
                MainList.ItemsSource = null;
                MainList.ItemsSource = BindedItems;
                GeneralMethods.ApplyNoRecord<object>(BindedItems, MainList, "NoRecord.png", "No Records Found");
            });
        };
        #endregion LOAD

        #region Search
        Action<string, bool> ItemSearchOrg => (text, ResetIndex) =>
        {
            if (text == null) return;
            // Names are lowercased but the text is not, so the match ignores case only in the
            // names. With no cached result, items is null and the list is at most cleared.
            var items = OrganistationItem?.OrganisationsList?.Where(x => x.Name.ToLower().Contains(text)).ToList();
            Device.BeginInvokeOnMainThread(() =>
            {
                // True replaces the current results; false appends another batch to them.
                if (ResetIndex)
                    SearchItems.Clear();

                items?.ForEach(x => SearchItems.Add(x));

                 GeneralMethods.ApplyNoRecord<object>(SearchItems, MainList, "NoRecord.png", "No Records Found");
            });
        };
        Action<string, bool> ItemSearchSector => (text, ResetIndex) =>
        {
            if (text == null) return;
            var items = SectorItem?.Sectors?.Where(x => x.Name.ToLower().Contains(text)).ToList();
            Device.BeginInvokeOnMainThread(() =>
            {
                try {
                    if (ResetIndex)
                        SearchItems.Clear();

                    items?.ForEach(x => SearchItems.Add(x));
                    GeneralMethods.ApplyNoRecord<object>(SearchItems, MainList, "NoRecord.png", "No Records Found");
                }
                catch (Exception) { }
            });
        };

        #endregion Search

        void MainList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem below raises this event again with null, which is ignored
            // here.
            if (e.SelectedItem == null)
                return;
            NavigateToContactListPage(e.SelectedItem);
            // Clearing the selection lets the same row be tapped again later.
            MainList.SelectedItem = null;
        }

        void NavigateToContactListPage(object item)
        {
            ContactListPage page = null;
            // An organisation's Id is passed as the third argument and a sector's Id as the
            // fourth, with empty strings in the unused slots.
            if (item is OrganisationsList org)
                page = new ContactListPage(org.Name, string.Empty, org.Id, string.Empty, TabbedPage);
            else if (item is Sector sector)
                page = new ContactListPage(sector.Name, string.Empty, string.Empty, sector.Id, TabbedPage);

            if (page != null)
                Navigation.PushAsync(page);
        }

        void SearchClicked()
        {
            // A copy is passed so that filtering on the search page leaves this page's rows
            // unchanged.
            Navigation.PushAsync(new SectorListPage(this.Title, new ObservableCollection<object>(BindedItems),TabbedPage));
        }
        
    }
}
