/*
 * Shows a paged, searchable list of delegates for the current event, with a bookmarked-only
 * filter, per-row and select-all check boxes, and bookmark toggles. One ApiParamaterModel holds
 * the query state. Search, filter and select-all handlers write into it, reset the list and
 * restart loading. The list's loader then calls GetList page by page, which sets the page index
 * and records the total count. When loading ends, the LoadingChanged handler uses that count to
 * update the total label and the select-all row. Select-all is kept both as a flag, which later
 * pages follow, and on each loaded item.
 */
using GarviRo.B2B.Delegates.Model;
using GarviRo.B2B.Views;
using GarviRo.CommonUtilities;
using GarviRo.Delegates.Models;
using GarviRo.Helpers;
using GarviRo.PagingLists;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarviRo.CustomRenderers.CustomCheckBox;

namespace GarviRo.Delegates.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelegatesPage : ContentPage
    {
        public Command<DelegatesModel> SendMeetingRequestCommand { get; }
        public DelegatesPage() : this(false)
        {
        }
        public DelegatesPage( bool _IsBookMask = false)
        {
            InitializeComponent();
            // The bookmarked-only filter, the request flag and the field used on refresh all start
            // from the same constructor argument, so the page reopens in the mode it was created
            // with. The box is set without raising its handler, so only the load below starts.
            BookmarkedCheckBox.ChangeCheckbox_wihtout_RaisingEvent(BookmarkedCheckBox_CheckedChanged, ApiParamater.IsShortList = IsBookMask = _IsBookMask);
            MainSearchBar.Text = ApiParamater.Name;
            // A meeting request is opened only for delegates whose IsSended is true; for the rest
            // the command completes without doing anything.
            SendMeetingRequestCommand = new Command<DelegatesModel>(async (id) => await SendMeetingRequest(id));
            MainListView.RefreshCommand = new Command(() =>
            {
                // Refresh clears the search text, the select-all state and the filter back to the
                // constructor's mode before reloading from the first page. The box and the search
                // bar are reset without raising their handlers, which would each start a load of
                // their own.
                MainListView.IsRefreshing = false;
                IsSelectedForAll = false;
                SearchFor = string.Empty;
                BookmarkedCheckBox.ChangeCheckbox_wihtout_RaisingEvent(BookmarkedCheckBox_CheckedChanged, ApiParamater.IsShortList = IsBookMask);
                MainSearchBar.TextChanged -= MainSearchBar_TextChanged;
                MainSearchBar.Text = string.Empty;
                MainSearchBar.TextChanged += MainSearchBar_TextChanged;
                chkSelectAll.IsChecked = false;
                MainListView.ResetList();
                MainListView.StartLoadingData();
            });

            // Runs on each loading start and end. The indicator follows the flag, and the
            // no-record placeholder is applied only when loading ends. With TotleCount 1, the
            // label reads "Total Projects (1)" but the select-all row stays hidden; with 0, both
            // are hidden.
            MainListView.LoadingChanged += (object s, bool e) =>
            {
                Indicator.IsVisible = e;
                if (!e)
                    this.MainListView.IndexedItemsSource.ApplyNoRecord(MainListView, "NoRecord.png", "No Records Found");
                StkSelect.IsVisible = TotleCount > 1;
                Totle.Text = string.Format("Total Projects ({0})", TotleCount);
                Totle.IsVisible = this.TotleCount != 0;
            };
            // The loader passes the page index to fetch; the second argument is ignored.
            this.MainListView.ItemSourceFunc += (x, token) => GetList(x);
            this.MainListView.StartLoadingData();

        }

        private Task SendMeetingRequest(DelegatesModel baseDelegateModel)
        {

            if (baseDelegateModel.IsSended)
                return Navigation.PushAsync(new SendMeetingRequestPage(baseDelegateModel, false, 0));
            return Task.CompletedTask;
        }

        protected override bool OnBackButtonPressed()
        {
            // As on Helpers.BaseContentPage: as the root page, back returns to the landing page
            // instead of leaving the app.
            if (Navigation.NavigationStack.Count < 2)
            {
                GarviRo.Views.DrawerPage.SetMainPageAsLandingPage();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Created lazily with the current event id on first read, so every query carries that id
        /// unless the whole model is replaced through the setter.
        /// </summary>
        private GarviRo.B2B.Delegates.Model.ApiParamaterModel _apiParamater;
        public GarviRo.B2B.Delegates.Model.ApiParamaterModel ApiParamater
        {
            get => _apiParamater ?? (_apiParamater = new ApiParamaterModel
            {
                EventId = CommonData.EventId,
            });
            set
            {
                _apiParamater = value;
            }
        }
        private string searchFor;
        readonly bool IsBookMask;

        /// <summary>
        /// One search term is copied into the name, country and sector fields, so a single search
        /// text is sent for all three.
        /// </summary>
        public string SearchFor
        {
            get => searchFor;
            set
            {
                ApiParamater.Name = ApiParamater.Country = ApiParamater.Sector = searchFor = value;
            }
        }
        /// <summary>
        /// Holds the ListCount from the most recent page fetch and is overwritten on each one. The
        /// loading handler reads it after each load.
        /// </summary>
        int TotleCount;
        async void MainListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {

                var item = e.SelectedItem;
                if (item == null)
                    return;
                var currentItem = item as DelegatesModel;
                if (currentItem == null)
                    return;
                Indicator.IsVisible = true;
                // The selection is cleared at once so the same row can be tapped again after
                // coming back from the profile.
                MainListView.SelectedItem = null;
                await Navigation.PushAsync(new DelegateProfilePage(currentItem.RegId));
                Indicator.IsVisible = false;
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private void DowloadClickEvent(object sender, EventArgs e)
        {
            DownloadPDF(string.Empty);
        }

        /// <summary>
        /// Only an emptied or whitespace-only search bar triggers a reload, with a null term.
        /// Typing text waits for the search button.
        /// </summary>
        private void MainSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(MainSearchBar.Text))
            {
                chkSelectAll.IsChecked = false;
                SearchFor = null;
                MainListView.ResetList();
                MainListView.StartLoadingData();
            }

        }

        private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            try
            {
                // The term is lower-cased before it is stored; a null Text would throw and be
                // tracked by the catch.
                SearchFor = MainSearchBar.Text.ToLower();
                MainListView.ResetList();
                MainListView.StartLoadingData();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }



        private void ListPdf_Clicked(object sender, EventArgs e)
        {
            DownloadPDF("Profile");
        }

        public async void DownloadPDF(string CallFor)
        {
        }

        /// <summary>
        /// Runs for each page the list requests. While select-all is on, items of later pages are
        /// marked selected as they arrive, so they match rows already checked.
        /// </summary>
        private List<DelegatesModel> GetList(int pageIndex)
        {
            ApiParamater.PageIndex = pageIndex;
            var result = ApiCalls.GetDelegateData(ApiParamater);
           
            if (IsSelectedForAll)
                result.B2BdelegateModelApp.ForEach(x => x.IsSelected = IsSelectedForAll);
            TotleCount = result.ListCount;
            return result.B2BdelegateModelApp;
        }
        /// <summary>
        /// The item list is copied on a worker thread. IsSelected is then set after the await, back
        /// on the calling context.
        /// </summary>
        private async Task ApplyCheck(bool IsChecked)
        {
            (await Task.Run(() =>
                   MainListView.IndexedItemsSource.Cast<DelegatesModel>()
                   .ToList()
                   ))
                   .ForEach(x => x.IsSelected = IsChecked);

        }
        private readonly string AllIdText = "All";
        private bool IsSelectedForAll;
        /// <summary>
        /// Builds the id list for the current selection. With select-all on, it is "All" followed
        /// by the ids of unchecked rows. With it off, it holds only the checked rows. Example: all
        /// selected with B unchecked gives ["All", "B"]; none selected with A checked gives ["A"].
        /// </summary>
        private Task<List<string>> GetSelectedIds()
        {
            return Task.Run(() =>
            {
                var IdList = new List<string>();
                var MainList = MainListView.IndexedItemsSource.Cast<DelegatesModel>();
                if (IsSelectedForAll)
                    IdList.Add(AllIdText);
                foreach (var Item in MainList.Where(x => !x.IsSelected.Equals(IsSelectedForAll)))
                {
                    IdList.Add(Item.RegId.ToString());
                }

                return IdList;
            });
        }
        /// <summary>
        /// Unchecking any row clears the select-all box without raising its handler, so other rows
        /// keep their state. IsSelectedForAll stays true, so GetSelectedIds reports that row as
        /// excluded. Checking a row does not touch select-all.
        /// </summary>
        private void Checkbox_IsCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                var IsChecked = e.Value;
                if (!IsChecked)
                    GeneralMethods.ChangeCheckbox_wihtout_RaisingEvent(chkSelectAll, SelectAllCheckChanged, IsChecked);
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private async void SelectAllCheckChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                var IsChecked = e.Value;
                Indicator.IsVisible = true;
                // The flag is set before the rows are changed, so pages fetched from now on follow
                // the new state too.
                IsSelectedForAll = IsChecked;
                await ApplyCheck(IsChecked);
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }

        }
        /// <summary>
        /// Raised only by the user, since code paths change the box without raising it. This
        /// changes the filter, but not IsBookMask, so a refresh still goes back to the mode the
        /// page was built with.
        /// </summary>
        private void BookmarkedCheckBox_CheckedChanged(object sender, CustomRenderers.CustomRadioButtonSample.Helper.EventArgs<bool> e)
        {
            ApiParamater.IsShortList = e.Value;
            MainListView.ResetList();
            MainListView.StartLoadingData();
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The sender is expected to be the row's bookmark image, with the row's DelegatesModel
            // as its binding context.
            var tempImage = sender as CustomRenderers.StorageImage;
            var data = tempImage.BindingContext as DelegatesModel;
            if (data != null)
            {
                // The bookmark is flipped locally before the server call; the icon changes only
                // after the call returns, and a failed call flips the bookmark back.
                data.IsBookmarked = !data.IsBookmarked;
                // The new state is sent as 1 for bookmarked and 0 otherwise, with the event id as
                // text.
                if (!await ApiCalls.BookMarkDelegate(data.RegId, data.IsBookmarked ? 1 : 0, Convert.ToString(CommonData.EventId)))
                {
                    data.IsBookmarked = !data.IsBookmarked;
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Something went wrong", "OK");
                }
                tempImage.Source = data.IsBookmarked ? "bookmark3.png" : "bookmark2.png";
            }
            else
            {
                // Reached when the tapped image is not bound to a DelegatesModel; nothing is
                // changed.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Something went wrong", "OK");
            }
        }
    }
}
