using GarviRo.Chat.Models;
using GarviRo.Chat.Views;
using GarviRo.CustomRenderers;
using GarviRo.Helpers;
using GarviRo.LiveWall;
using GarviRo.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactListPage : ContentPage
    {
        #region Properties
        public ObservableCollection<ContactDetailModel> Items { get; set; }
        private ObservableCollection<ContactDetailModel> SearchResultItems { get; set; }
        bool IsFirstTime = true;
        string SelectedName, SelectedOrg, SelectedSector, CurrentCityName;
        ContactSearch contactSearch;
        string SearchText;
        bool IsCreateGroup = false;
        private ContactTabbedPage TabbedPage;
        bool _Busy = false;
        int PageIndex = 0, SearchedPageIndex = 0;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the contact list with the given title and filters.
        /// When a tabbed page is passed, the list is used to pick contacts for a new group.
        /// </summary>
        public ContactListPage(string _Title, string _SelectedName = "", string _SelectedOrg = "", string _SelectedSector = "", ContactTabbedPage tabbedPage = null)
        {
            InitializeComponent();
            Title = _Title;
            SelectedName = _SelectedName;
            SelectedOrg = _SelectedOrg;
            SelectedSector = _SelectedSector;
            Items = new ObservableCollection<ContactDetailModel>();

            ToolbarItems.Add(new ToolbarItem("Search", "search.png", async () =>
            {
                // The search page gets its own copy of the current items but shares contactSearch,
                // so it continues paging from the same page index and filters. Passing TabbedPage
                // keeps group selection working on the search page.
                await Navigation.PushAsync(new ContactListPage(new ObservableCollection<ContactDetailModel>(Items), TabbedPage, contactSearch, Title));
            }));

            // The assignment inside the comparison stores TabbedPage before StartUp runs, because
            // StartUp reads TabbedPage for the selected-contacts view and its collection events.
            IsCreateGroup = (TabbedPage = tabbedPage) != null;
            StartUp(IsCreateGroup);
        }
        /// <summary>
        /// This constructor is used to navigate to the search interface over the given contacts.
        /// </summary>
        public ContactListPage(ObservableCollection<ContactDetailModel> Items, ContactTabbedPage tabbedPage, ContactSearch contactSearch, string title)
        {
            {
                InitializeComponent();
                Title = title;
                this.contactSearch = contactSearch;
                this.Items = Items;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    MainGrid.Margin = new Thickness(0, 20, 0, 0);
                }
                // The page draws its own search bar in place of the navigation bar.
                NavigationPage.SetHasNavigationBar(this, false);
                IsCreateGroup = (TabbedPage = tabbedPage) != null;
                StartUp(IsCreateGroup);
                // SearchText keeps the shown search, so scrolling its results loads their next page.
                var bar = new CustomRenderers.SearchBar(Items, SearchResultItems, MainList, (text, resetPage) => LoadData(DirectionEnum.Bottom, SearchText = text, resetPage),
                        () => Navigation.PopAsync());
                bar.SwitchToOriginalList += () => SearchText = null;
                this.Appearing += (s, e) =>
                {
                    bar.SearchEntryView.Focus();
                };

                // The search bar is placed in row 0, above the list.
                MainGrid.Children.Add(
                    bar.Content, 0, 0);

            }
            // Paging continues from the page already reached by the list that opened this search
            // page, or from the start when that list has not loaded yet.
            PageIndex = contactSearch?.PageIndex ?? 0;
            // The first load happens only when no items were handed over. Otherwise the copied
            // list is shown as it is.
            IsFirstTime = !Items.Any();


        }

        /// <summary>
        /// This is used to set up the list for both the normal view and the group selection view.
        /// </summary>
        private void StartUp(bool IsGroupView)
        {
            IsCreateGroup = IsGroupView;
            SearchResultItems = new ObservableCollection<ContactDetailModel>();

            MainList.ItemsSource = Items;
            MainList.ItemAppearing += MainList_ItemAppearing;


            if (Device.RuntimePlatform == Device.iOS)
            {
                var indicator = new CustomActivityIndicator();
                indicator.SetBinding(IsVisibleProperty, nameof(Busy));
                MainGrid.Children.Add(indicator);
                // Spanning all three rows centres the indicator over the whole page.
                Grid.SetRowSpan(indicator, 3);
            }
            else
            {
                // On platforms other than iOS, the list's own pull-to-refresh spinner shows Busy.
                MainList.SetBinding(ListView.IsRefreshingProperty, nameof(Busy));
            }

            if (IsGroupView)
            {
                var view = TabbedPage?.GetSelectedContactsView();
                // The selected-contacts view goes in row 1, between row 0 (used by the search bar)
                // and the list in row 2.
                MainGrid.Children.Add(view, 0, 1);


                MainList.ItemSelected += MainList_ItemSelectedForGroup;
                // The next arrow is shown only while at least one contact is selected.
                TabbedPage.SelectedContacts.CollectionChanged += (s, e) =>
                {
                    string state = TabbedPage.SelectedContacts.Any() ? "NewGroup" : "NormalList";
                    VisualStateManager.GoToState(RightArrowImage, state);
                };
            }
            else
            {
                MainList.ItemSelected += MainList_ItemSelected;

            }
            BindingContext = this;
        }

        /// <summary>
        /// This is an override that will fire when the view appears on screen.
        /// The data is loaded only the first time the view is displayed to the user.
        /// </summary>
        protected override void OnAppearing()
        {

            base.OnAppearing();
            if (IsFirstTime)
            {
                Busy = true;
                if (Title == "Near By")
                {
                    GeneralMethods.GetLocation().ContinueWith(t =>
                    {
                        // The location continuation may run off the UI thread. The city and the
                        // list are touched only after moving back to the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            CurrentCityName = t.Result;
                            LoadData(DirectionEnum.Top, null, false);
                        });

                    });
                }
                else
                {
                    LoadData(DirectionEnum.Top, null, false);
                }


                IsFirstTime = false;
            }
            // This runs on every appearance, not only the first. Selections made on another page
            // show up here when the user comes back.
            ItemSelectionChecker();
        }



        async void MainList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is ContactDetailModel item))
            {
                return;
            }
            await Navigation.PushAsync(new ConversationPage(item.ContactName, item.ImageUrl, item.ContactId));
            (sender as ListView).SelectedItem = null;
        }
        #endregion

        #region Events

        public bool Busy
        {
            get => _Busy;
            set
            {
                _Busy = value;

                // The change notification is raised on the main thread because Busy can be set
                // from code running after an await or inside a task continuation.
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnPropertyChanged(nameof(Busy));
                });
            }
        }
        private void RefreshData()
        {
            LoadData(DirectionEnum.Top, null, true);
            if (Device.RuntimePlatform == Device.iOS)
            {
                MainList.IsRefreshing = false;
            }
        }
        /// <summary>
        /// This method will load the next page of contacts from the API into the list or the search results.
        /// </summary>
        private async Task LoadData(DirectionEnum Direction = DirectionEnum.Bottom, string SearchText = null, bool ResetPage = false)
        {
            try
            {
                if (contactSearch == null)
                {

                    contactSearch = new ContactSearch
                    {
                        Sectors = SelectedSector,
                        ContactName = SearchText,
                        OrgName = SelectedOrg,
                        City = CurrentCityName
                    };
                }
                bool SearchTextEmpty = string.IsNullOrEmpty(SearchText);
                ObservableCollection<ContactDetailModel> TempPosts;
                if (SearchTextEmpty)
                {
                    TempPosts = Items;
                    if (ResetPage)
                    {
                        PageIndex = 0;
                        // Clearing before the first page is added makes a refresh replace the list
                        // instead of adding to it.
                        TempPosts?.Clear();
                    }
                    // The counter is incremented before use, so the first request asks for page 1.
                    // For example, PageIndex 0 becomes 1, and the next scroll asks for 2.
                    contactSearch.PageIndex = ++PageIndex;
                }
                else
                {
                    TempPosts = SearchResultItems;
                    if (ResetPage)
                    {
                        SearchedPageIndex = 0;
                        TempPosts?.Clear();
                    }
                    // Search results page separately from the main list, so clearing a search does
                    // not disturb the main list's position.
                    contactSearch.PageIndex = ++SearchedPageIndex;
                }

                // ContactName is written on every call because contactSearch is shared. It is null
                // for the plain list, so an earlier search term is not reused.
                contactSearch.ContactName = SearchText;
                Task<List<ContactDetailModel>> task;
                if (Title == "Favourites")
                {
                    // Favourites are fetched by page index only; the name, organisation, sector
                    // and city filters do not apply.
                    task = ApiCalls.GetContactShortListData(contactSearch.PageIndex);
                }
                else
                {
                    task = ApiCalls.GetContactData(contactSearch);
                }
                // Busy stays true for the whole request. MainList_ItemAppearing checks it so
                // reaching the last row does not start a second load of the same page.
                Busy = true;
                List<ContactDetailModel> result = await task;
                Busy = false;

                if (result == null || result.Count < 1)
                {
                    if (SearchTextEmpty)
                    {
                        // When a page comes back empty, the counter is rolled back. The next
                        // scroll to the end then asks for the same page again instead of skipping
                        // one.
                        PageIndex--;
                    }
                    else
                    {
                        SearchedPageIndex--;
                    }
                    GeneralMethods.ApplyNoRecord(TempPosts, MainList);

                    return;
                }

                if (Direction == DirectionEnum.Top)
                {
                    AddOrInsertInCollection(TempPosts, result, true);
                }
                else
                {
                    AddOrInsertInCollection(TempPosts, result, false);
                }

            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
        }
        public enum DirectionEnum
        {
            Top,
            Bottom
        }
        #endregion
        #region methods
        /// <summary>
        /// This method will be called from LoadData to append contacts to the list view soon after the response from the API
        /// </summary>
        /// <param name="TempPosts">Collection to fill</param>
        /// <param name="result">Contacts to add</param>
        /// <param name="IsInsert">insert the contacts at the top instead of appending them</param>
        /// <param name="FromPostAdd">scroll to the first item after inserting</param>
        public void AddOrInsertInCollection(ObservableCollection<ContactDetailModel> TempPosts, List<ContactDetailModel> result, bool IsInsert, bool FromPostAdd = false)
        {
            try
            {


                if (IsInsert)
                {
                    // An empty collection is filled in order, which gives the same result as
                    // inserting at the top.
                    if (TempPosts.Any())
                    {
                        int i = 0;
                        foreach (ContactDetailModel model in result)
                        {
                            // Inserting at positions 0, 1, 2 and so on keeps the server's order at
                            // the top, instead of reversing it.
                            TempPosts.Insert(i++, model);
                        }

                        if (FromPostAdd && TempPosts.Any())
                        {
                            MainList.ScrollTo(TempPosts.FirstOrDefault(), ScrollToPosition.Start, false);
                        }
                    }
                    else
                    {
                        foreach (ContactDetailModel model in result)
                        {
                            TempPosts.Add(model);
                        }

                    }
                }
                else
                {
                    foreach (ContactDetailModel model in result)
                    {
                        TempPosts.Add(model);
                    }

                }

                // Every item is renumbered after each change, because MainList_ItemAppearing
                // compares Index with the last position to decide when to fetch the next page.
                // With 20 items, the item with Index 19 triggers the next load.
                for (int i = 0; i < TempPosts.Count; i++)
                {
                    TempPosts[i].Index = i;
                }
                GeneralMethods.ApplyNoRecord(TempPosts, MainList);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method is used to open the page for adding a new post
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new EditPostPage(null));
        }

        #endregion

        private void NextClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new NewGroupPage(TabbedPage.SelectedContacts?.ToList(),
                () => Navigation.RemovePage(TabbedPage)));
        }

        private void MainList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // The last position is taken from whichever collection matches the current search
            // text, either Items or SearchResultItems.
            int lastIndex = (string.IsNullOrEmpty(SearchText) ? Items.Count : SearchResultItems.Count) - 1;
            var item = e.Item as ContactDetailModel;
            // Rows can appear again after scrolling, so the checkmark is refreshed from the shared
            // selection every time a row comes into view.
            CheckForSelctedItemForGroup(item);
            if (item.Index == lastIndex && !Busy)
            {
                LoadData(DirectionEnum.Bottom, SearchText);
            }
        }
        private void MainList_ItemSelectedForGroup(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is ContactDetailModel item))
            {
                return;
            }
            // The shared selection and the row's own flag are toggled together. Tapping a selected
            // contact removes it from the shared selection (found by its id, since another tab
            // holds its own copy of the contact) and hides its tick.
            TabbedPage?.SelectedContacts.AddOrRemoveItem(TabbedPage.SelectedContacts.FirstOrDefault(x => x.ContactId == item.ContactId) ?? item);
            item.IsSelected = !item.IsSelected;
            // Clearing the selection lets the same row be tapped again, which is needed to
            // deselect it.
            MainList.SelectedItem = null;
        }
        private void CheckForSelctedItemForGroup(ContactDetailModel item)
        {
            if (IsCreateGroup)
                item.IsSelected = TabbedPage.SelectedContacts.IsItemPresentInCollection(item);
        }

        /// <summary>
        /// This method is specifically created to solve out one problem.
        /// Problem is that suppose user first select multiple users then suddenly he return 
        /// back and then search for someother users and then again select multiple users 
        /// that time this case arises that there are two same users shown as select one is from 
        /// by default selection and other from selecting thruoghout the view. so this method solve this 
        /// duplication problem.
        /// </summary>
        private void ItemSelectionChecker()
        {
            if (IsCreateGroup)
            {
                // The scan over Items runs in the background. The IsSelected flags are set only on
                // the main thread, because they are bound to the UI.
                Task.Run(() =>
                {
                    List<int> indexed = new List<int>();
                    for (int i = 0, count = Items.Count; i < count; i++)
                    {
                        if (TabbedPage.SelectedContacts.IsItemPresentInCollection(Items[i]))
                        {
                            indexed.Add(i);
                        }
                    }
                    if (indexed.Any())
                    {

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indexed.ForEach(x => { Items[x].IsSelected = true; });
                        });
                    }
                });
            }
        }
    }
}
