/*
 * Builds a knowledge bank search form made of a keyword, a multi-select sector list and a
 * single-select resource type, each picked in a popup that has its own filter entry. The
 * parameterless constructor gives the "All" tab, which starts from master data fetched from the
 * API into the static OriginalList. The int constructor gives the "Last Search" tab, which
 * restores a saved KnowledgeBankParamaters. In both modes OnAppearing calls Feeddata or
 * RefreshList, which rebuild the working copy KnowledgeBankParamaters_tempList; the popups change
 * IsSelected flags on that copy, and Close_popup reads them back into SelectedSectorList and
 * SelectedResourceType. Tapping search can persist the working copy, then reloads the last-search
 * tab with the chosen keyword and IDs and pops this page.
 */
using GarviRo.BusinessLogic;
using GarviRo.CustomRenderers.CustomCheckBox;
using GarviRo.Helpers;
using GarviRo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class KnowledgeBankListSearch : ContentPage
    {
        #region varibles
        /// <summary>
        /// Filled by GetResoureType; the popups are fed from KnowledgeBankParamaters_tempList, not
        /// from this list.
        /// </summary>
        List<ResourceType> typelist;
        List<Sector> sectorList;
        /// <summary>
        /// Working copy bound to both popups; its IsSelected flags hold the choices in progress
        /// until Close_popup or a select handler copies them into the Selected fields.
        /// </summary>
        KnowledgeBankParamaters KnowledgeBankParamaters_tempList;
        /// <summary>
        /// Sectors confirmed so far; their SectorId values are sent when the search is run.
        /// </summary>
        public List<Sector> SelectedSectorList;
        public ResourceType SelectedResourceType;
        /// <summary>
        /// Set once Feeddata has finished.
        /// </summary>
        public bool isCalled;
        Search search;

        /// <summary>
        /// True only for the instance built with the int constructor; it picks the restore path in
        /// Feeddata, RefreshList and OnAppearing.
        /// </summary>
        bool IsThisLastSearchPage;


        /// <summary>
        /// Static, so master data fetched once is shared by every instance of this page.
        /// </summary>
        public static KnowledgeBankParamaters OriginalList;
        public MasterData DataFrom_WebApi;

        /// <summary>
        /// Static toggle state shared by both tabs; it is written to Settings only when a search is
        /// run.
        /// </summary>
        public static bool IsLastSearchSaved_ToggledOn;
        /// <summary>
        /// Static saved search shared between tabs: the search handler writes it and the
        /// last-search tab reads it in RefreshList.
        /// </summary>
        public static KnowledgeBankParamaters knowledgeBankParamaters;

        /// <summary>
        /// Running count of ticked sectors, used to keep the Select All box in step with the rows.
        /// </summary>
        int selctedSectorCount;
        #endregion
        List<string> selectedsectorIDs = new List<string>();
        #region Constructor
        public KnowledgeBankListSearch()
        {
            // instantiate all the properties and objects  
            InitializeComponent();
            SelectedSectorList = new List<Sector>();


            // The toggle starts from the value stored in Settings and copies it into the shared
            // static.
            islastsaved_Toggled.IsToggled = IsLastSearchSaved_ToggledOn = GarviRo.Helpers.Settings.IsLastSearchSaved_Knowledge;
            search = new Search();
            titleSearch.Text = "";
            Title = "All";
            Important();
        }
        public KnowledgeBankListSearch(int x)
        {
            // instantiate all the properties and objects  
            InitializeComponent();
            
            // Marks this instance as the last-search tab and shows the text that belongs only to
            // it.
            PageSpecificeText.IsVisible =IsThisLastSearchPage = true;
            IsThisLastSearchPage = true;
            Title = "Last Search";
            titleSearch.Text = "";
            islastsaved_Toggled.IsToggled = IsLastSearchSaved_ToggledOn = GarviRo.Helpers.Settings.IsLastSearchSaved_Knowledge;

            
            // In this mode the lists start empty rather than null.
            sectorList = new List<Sector>();
            typelist = new List<ResourceType>();
            SelectedSectorList = new List<Sector>();
            search = new Search();
            Important();

        }
        #endregion

        #region TapEvent

        /// <summary>
        /// Shows the sector popup, hides the resource type popup and puts the sector label back in
        /// place of its filter entry.
        /// </summary>
        void Sector_event(object sender, EventArgs e)
        {
            SectorLabel.IsVisible = true;
            sectorText.IsVisible = false;
            dilog_popup_sector.IsVisible = true;
            dilog_popup_KMResourceType.IsVisible = false;
        }

        /// <summary>
        /// Hides both popups and, for the side named by the tap parameter, reads the ticked items
        /// back from the working copy. The parameter's text is parsed into ChangeWhich, so it must
        /// be a member name such as First or Second; CloseCommand passes the enum value itself,
        /// whose ToString gives that name.
        /// </summary>
        void Close_popup(object sender, EventArgs e)
        {
            dilog_popup_sector.IsVisible = false;
            dilog_popup_KMResourceType.IsVisible = false;

            var para = (e as TappedEventArgs).Parameter;

            ChangeWhich changeWhich = (ChangeWhich)Enum.Parse(typeof(ChangeWhich), para.ToString());

            switch (changeWhich)
            {
                case ChangeWhich.First:
                    // Only rows with IsSelected set are kept; a null sector list gives a null
                    // SelectedSectorList.
                    SelectedSectorList = KnowledgeBankParamaters_tempList.SectorList?.Where(x => x.IsSelected).ToList();
                    break;
                case ChangeWhich.Second:
                    // Resource type is a single choice, so the first flagged item is taken, or
                    // null when none is.
                    SelectedResourceType = KnowledgeBankParamaters_tempList.ResourceTypeList?.
                        FirstOrDefault(x => x.IsSelected);
                    break;
                default:
                    break;
            }


            // Emptying the filter entries raises any TextChanged handler attached by the tap
            // command, which filters with an empty string and so lists every item.
            sectorText.Text = string.Empty;
            ResourceTypeText.Text = string.Empty;
            ChangeLabelText(false, changeWhich);
        }

        void ResourceType_Tapped(object sender, EventArgs e)
        {
            ResourceTypeLabel.IsVisible = true;
            ResourceTypeText.IsVisible = false;
            dilog_popup_sector.IsVisible = false;
            dilog_popup_KMResourceType.IsVisible = true;

            // The no-record notice shows when the list has no source or when its first MoveNext
            // finds no item.
            noRecordPopup.IsVisible = (popuplistKMResourceType.ItemsSource == null || !popuplistKMResourceType.ItemsSource.GetEnumerator().MoveNext());
        }

        private void titlebt_Clicked(object sender, EventArgs e)
        {
            // Resets the keyword entry's Text to its default value.
            titleSearch.ClearValue(Entry.TextProperty);
        }

        void TapGestureRecognizer_Tapped_OnSearch(object sender, EventArgs e)
        {
            if (IsLastSearchSaved_ToggledOn)
            {
                // Saves the working copy's lists, whose IsSelected flags carry the selections,
                // together with the keyword, so the last-search page can restore them. Nothing is
                // held yet when the last-search tab has not been shown in this session.
                knowledgeBankParamaters = knowledgeBankParamaters ?? new KnowledgeBankParamaters();
                knowledgeBankParamaters.SectorList = KnowledgeBankParamaters_tempList.SectorList;
                knowledgeBankParamaters.ResourceTypeList = KnowledgeBankParamaters_tempList.ResourceTypeList;
                knowledgeBankParamaters.Keyword = titleSearch.Text;
                Settings.SaveData(knowledgeBankParamaters, "KnowledgeBankListSearch");
            }

            // Switches the tabbed parent to the last-search tab and reloads it with the keyword,
            // the sector IDs as an array and the resource type ID; the IDs are null when nothing
            // is picked.
            KnowledgeBankTabbed.knowledgeBankTabbed.ChangeCurrentPage();
            var page = KnowledgeBankTabbed.LastSearchPage;
            page.Relaod(titleSearch.Text, SelectedSectorList?.Select(x => x.SectorId).ToArray(), SelectedResourceType?.KMResourceTypeId);

            // The toggle is persisted on every search, whether or not the data was saved.
            Settings.IsLastSearchSaved_Knowledge = IsLastSearchSaved_ToggledOn;

            this.Navigation.PopAsync();
        }
        #endregion

        #region sectorsAndTypes
        /// <summary>
        /// As async void this cannot be awaited, so sectorList is filled some time after the call
        /// returns.
        /// </summary>
        public async void GetSectors()
        {
            var response = await ApiCalls.GetSector();

            sectorList = response.Sectors.ToList();

        }

        /// <summary>
        /// Follows the same pattern as GetSectors, filling typelist.
        /// </summary>
        public async void GetResoureType()
        {
            var response = await ApiCalls.GetResourceType();
            typelist = response.ResourceTypes.ToList();

        }
        #endregion


        #region Task

        /// <summary>
        /// Shows the progress ring while the data for the current mode is loaded, then hands the
        /// data to RefreshList.
        /// </summary>
        public async Task Feeddata()
        {
            StackPgrRing.IsVisible = true;

            if (IsThisLastSearchPage)
            {
                // Asks Search for the data stored under this page's key; the flag passed is true
                // when saving is turned off. When Item1 is true, Item2 holds master data from the
                // web API and is wrapped into fresh parameters; otherwise Item3 holds the saved
                // parameters.
                var data = await search.GetData<KnowledgeBankParamaters>("KnowledgeBankListSearch",!IsLastSearchSaved_ToggledOn);
                if (data.Item1)
                {
                    DataFrom_WebApi = data.Item2;
                    knowledgeBankParamaters = new KnowledgeBankParamaters (DataFrom_WebApi);
                }
                else
                {
                    knowledgeBankParamaters = data.Item3;
                }
                
                
                RefreshList();
               
                
                
            }
            else
            {
                // The "All" tab fetches master data again here and starts with nothing selected.
                OriginalList = await GetTheOriginalList();
                RefreshList(true);

            }
           
            StackPgrRing.IsVisible = false;
            isCalled = true;
        }


        /// <summary>
        /// Starts the sector and resource type requests together and waits for both. If either
        /// throws, the error goes to AppCenterMethods.TrackError and neither list is assigned, so
        /// the result has null lists, which OnAppearing treats as a reason to load again.
        /// </summary>
        async Task<KnowledgeBankParamaters> GetTheOriginalList()
        {
            KnowledgeBankParamaters _knowledgeBankParamaters = new KnowledgeBankParamaters();
            
            try
            {
                Task<MasterData> sectorTask = ApiCalls.GetSector();
                Task<MasterData> resourceTypeTask = ApiCalls.GetResourceType();

                // After WhenAll both tasks are complete, so reading Result does not block.
                await Task.Run(() => Task.WhenAll(sectorTask, resourceTypeTask));
                var sectorResult = sectorTask.Result;
                var resourceTypeResult = resourceTypeTask.Result;

                // A null response leaves the matching list null.
                _knowledgeBankParamaters.SectorList = sectorResult?.Sectors;
                _knowledgeBankParamaters.ResourceTypeList = resourceTypeResult?.ResourceTypes;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            return _knowledgeBankParamaters;
        }

        /// <summary>
        /// Rebuilds the working copy and rebinds both popups. With ForNormalList it starts from
        /// OriginalList with nothing selected and blank labels; otherwise it restores the static
        /// saved search, including its keyword, selections and the Select All state.
        /// </summary>
        public void RefreshList(bool ForNormalList = false)
        {
            if (ForNormalList)
            {
                KnowledgeBankParamaters_tempList = new KnowledgeBankParamaters(OriginalList);
                SelectedSectorList?.Clear(); SelectedResourceType = null;
                ChangeLabelText(true);
            }
            else
            {
                titleSearch.Text = knowledgeBankParamaters.Keyword;
                // The working copy is built from the saved parameters, so the Selected fields come
                // from the flags those parameters carry.
                KnowledgeBankParamaters_tempList = new KnowledgeBankParamaters(knowledgeBankParamaters);
                SelectedSectorList = KnowledgeBankParamaters_tempList.SectorList?.Where(x => x.IsSelected).ToList();
                SelectedResourceType = KnowledgeBankParamaters_tempList.ResourceTypeList?.
                    FirstOrDefault(x => x.IsSelected);
                ChangeLabelText(false);
                int originalsectorCount = 0;
                int selectedSectorCount = 0;
                if (KnowledgeBankParamaters_tempList.SectorList != null)
                {
                     originalsectorCount = KnowledgeBankParamaters_tempList.SectorList.Count;
                     selectedSectorCount = SelectedSectorList.Count;
                     
                }

                // Select All is set without raising its handler, and is ticked only when at least
                // one sector is selected and all are: 5 of 5 ticks it, while 0 of 0 or 4 of 5 does
                // not.
                GeneralMethods.ChangeCheckbox_wihtout_RaisingEvent(SelectAllCheckBox_Sector, CheckBox_CheckedChanged_1
                    , selectedSectorCount != 0 && selectedSectorCount == originalsectorCount);

                // Seeds the running count that CheckBox_CheckedChanged moves up and down.
                this.selctedSectorCount = selectedSectorCount;

            }
            popuplist.ItemsSource = KnowledgeBankParamaters_tempList.SectorList;
            popuplistKMResourceType.ItemsSource = KnowledgeBankParamaters_tempList.ResourceTypeList;

            StackPgrRing.IsVisible = false;

        }
        #endregion
        public Command<string> CloseCommand { get; set; }
        

        /// <summary>
        /// First stands for the sector side and Second for the resource type side; Both updates
        /// both labels.
        /// </summary>
        enum ChangeWhich
        {
            Both,
            First,
            Second,
        }


        #region Task
        /// <summary>
        /// Writes the chosen values into the two summary labels; ForNoramlList blanks both and
        /// ignores changeWhich.
        /// </summary>
        private void ChangeLabelText(bool ForNoramlList=false, ChangeWhich changeWhich =ChangeWhich.Both)
        {
            if (ForNoramlList)
            {
                sectorLabel.Text = Type_label.Text = string.Empty;
                return;
            }

            switch (changeWhich)
            {
                case ChangeWhich.Both:
                    // Sector names are sorted alphabetically before joining, so picking Water and
                    // then Agriculture puts Agriculture first.
                    sectorLabel.Text = GeneralMethods.StringJoin(SelectedSectorList?.Select(x => x.SectorName).
                        OrderBy(x => x));
                    Type_label.Text = SelectedResourceType?.KMResourceType;
                    break;
                case ChangeWhich.First:
                    sectorLabel.Text = GeneralMethods.StringJoin(SelectedSectorList?.Select(x => x.SectorName).
                         OrderBy(x => x));
                    break;
                case ChangeWhich.Second:
                    Type_label.Text = SelectedResourceType?.KMResourceType;
                    break;
            }

        }
        #endregion

        /// <summary>
        /// Handles a pick in the resource type list: it clears every flag, sets the flag on the
        /// item with the same ID, stores a new ResourceType holding that ID and name, updates the
        /// type label and closes the popup.
        /// </summary>
        void selecedtedItems(object sender, SelectedItemChangedEventArgs e)
        {
            
            ResourceType dataItem = e.SelectedItem as ResourceType;
            if (KnowledgeBankParamaters_tempList.ResourceTypeList != null)
            {
                foreach (var item in KnowledgeBankParamaters_tempList.ResourceTypeList)
                {
                    item.IsSelected = false;
                }
            }
            var kmResourceType = KnowledgeBankParamaters_tempList.ResourceTypeList?.
                FirstOrDefault(x => x.KMResourceTypeId == dataItem.KMResourceTypeId);
            if (kmResourceType != null)
            {
                kmResourceType.IsSelected = true;
            }

            SelectedResourceType = new ResourceType()
            { KMResourceTypeId = dataItem.KMResourceTypeId, KMResourceType = dataItem.KMResourceType };

            ChangeLabelText(false, ChangeWhich.Second);

            dilog_popup_KMResourceType.IsVisible = false;
        }

        /// <summary>
        /// Only the static changes here; Settings is updated when a search is run.
        /// </summary>
        void islastsaved_Toggled_method(object sender, ToggledEventArgs e)
        {
            IsLastSearchSaved_ToggledOn = e.Value;
        }
        /// <summary>
        /// Reloads data or restores from what is held, then resets the page so both popups are
        /// closed, the labels are shown and the filter entries are hidden.
        /// </summary>
        protected async override void OnAppearing()
        {

            base.OnAppearing();
            islastsaved_Toggled.IsToggled = IsLastSearchSaved_ToggledOn;
            if (IsThisLastSearchPage)
            {
                // The last-search tab reloads when saving is off or nothing is held yet; otherwise
                // it rebuilds from the held parameters.
                if (IsLastSearchSaved_ToggledOn == false || knowledgeBankParamaters==null)
                {
                    await Feeddata();
                }
                else
                {
                    RefreshList();
                }
            }
            else
            {
                // A failed master-data load leaves a list null, so it is loaded again.
                if (OriginalList?.SectorList == null || OriginalList.ResourceTypeList == null)
                {
                    await Feeddata();
                }
                else
                {
                    RefreshList(true);
                }
            }
            
            dilog_popup_sector.IsVisible = dilog_popup_KMResourceType.IsVisible = false;
            ResourceTypeLabel.IsVisible = SectorLabel.IsVisible = true;
            ResourceTypeText.IsVisible = sectorText.IsVisible = false;
        }

        #region SectorPopupCheckEvent
     

       

        /// <summary>
        /// Handler for the Select All box in the sector popup.
        /// </summary>
        private void CheckBox_CheckedChanged_1(object sender, CustomRenderers.CustomRadioButtonSample.Helper.EventArgs<bool> e)
        {

            // With no sector list (a failed load) there is nothing to set.
            if (KnowledgeBankParamaters_tempList.SectorList == null)
            {
                return;
            }
            // Every sector is set to the same state, so the running count ends at the list size
            // when checking and at 0 when unchecking.
            int count = e.Value ? 1 : 0;
            selctedSectorCount = 0;
            foreach (var item in KnowledgeBankParamaters_tempList.SectorList)
            {
                item.IsSelected = e.Value;
                selctedSectorCount += count;
            }

            // SelectedSectorList becomes a new list holding every sector, or is emptied.
            if (e.Value)
            {
                SelectedSectorList = KnowledgeBankParamaters_tempList.SectorList.ToList();
            }
            else
            {
                SelectedSectorList.Clear();
            }
            ChangeLabelText();

            // Setting ItemsSource to null and back makes the sector list redraw its rows with the
            // changed flags.
            popuplist.ItemsSource = null;
            popuplist.ItemsSource = KnowledgeBankParamaters_tempList.SectorList;
        }

        /// <summary>
        /// Holds the sector count from the first read and returns that same value on later reads.
        /// </summary>
        int? _SectorList_Count;
        int? SectorList_Count
        {
            get
            {
                return _SectorList_Count = _SectorList_Count ?? KnowledgeBankParamaters_tempList.SectorList.Count;
            }
        }
        #endregion


        #region Important
        /// <summary>
        /// Wires the filter and clear icons to one tap command and sets up CloseCommand, then sets
        /// the page as its own BindingContext so bindings resolve against its properties, such as
        /// CloseCommand.
        /// </summary>
        private void Important()
        {
            // The parameter is a comma-separated list made of the label's name, the filter entry's
            // name and an optional third part. Both names are looked up with FindByName, and the
            // label's name picks the filter action.
            Command<string> TapComand = new Command<string>(
                (string paramater) =>
                {

                    var datastring = paramater.Split(',');
                    var Label = this.FindByName<View>(datastring[0]);
                    var Entry = this.FindByName<View>(datastring[1]) as Entry;

                    var method = GetSearchAction(datastring[0]);
                   
                    // Each keystroke passes the lower-cased text to the filter action.
                    Entry.TextChanged += (s, e) =>
                    {
                        method(e.NewTextValue.ToLower());
                    };

                    // With a third part the tap is a clear, so the entry is emptied; otherwise the
                    // entry takes focus.
                    if (datastring.Count() == 3)
                    {
                        Entry.Text = "";
                    }
                    else
                    {
                        Entry.Focus();
                    }

                    // Swaps which view of the pair is shown: the label takes the entry's old
                    // visibility and the entry flips.
                    Label.IsVisible = Entry.IsVisible;
                    Entry.IsVisible = !Entry.IsVisible;

                });


            SearchIconSector.GestureRecognizers
                .Add(new TapGestureRecognizer() { Command = TapComand, CommandParameter = "SectorLabel,sectorText" });
            CrossIconSector.GestureRecognizers
                .Add(new TapGestureRecognizer() { Command = TapComand, CommandParameter = "SectorLabel,sectorText,close" });

            SearchIconResourceType.GestureRecognizers
                .Add(new TapGestureRecognizer() { Command = TapComand, CommandParameter = "ResourceTypeLabel,ResourceTypeText" });
            CrossIconResourceType.GestureRecognizers
                .Add(new TapGestureRecognizer() { Command = TapComand, CommandParameter = "ResourceTypeLabel,ResourceTypeText,close" });

         
            // Clears the choices on one side and closes its popup; the parameter is Sector or
            // ResourceType.
            CloseCommand = new Command<string>((paramater) =>
            {
                TappedEventArgs e = null;
                switch (paramater)
                {
                    case "Sector":
                        // Close clears every sector, as the resource type close does. Unticking
                        // "Select All" does not raise its handler, so it is called directly with
                        // false.
                        if (KnowledgeBankParamaters_tempList?.SectorList != null)
                        {
                            SelectAllCheckBox_Sector.Checked = false;
                            CheckBox_CheckedChanged_1(null, new CustomRenderers.CustomRadioButtonSample.Helper.EventArgs<bool>(false));
                        }
                        e= new TappedEventArgs(ChangeWhich.First);
                        break;
                    case "ResourceType":
                        if(KnowledgeBankParamaters_tempList?.ResourceTypeList != null)
                        {
                            foreach (var item in KnowledgeBankParamaters_tempList.ResourceTypeList)
                            {
                                item.IsSelected = false;
                            }
                            SelectedResourceType = null;
                            ChangeLabelText(false, ChangeWhich.Second);
                            // Resetting ItemsSource redraws the rows without ticks.
                            popuplistKMResourceType.ItemsSource = null;
                            popuplistKMResourceType.ItemsSource = KnowledgeBankParamaters_tempList.ResourceTypeList;

                        }
                        e = new TappedEventArgs(ChangeWhich.Second);
                        break;
                    default:
                        break;
                }


                Close_popup(null, e);
            });


            BindingContext = this;
        }


        //  Method inside are lambda function
        Action<string> GetSearchAction(string choice)
        {
            // Maps a label name to its filter action; any other name gives null.
            switch (choice)
            {
                case "SectorLabel":
                    return SectorSearch;
                case "ResourceTypeLabel":
                    return TypeSearch;
                default:
                    break;
            }

            return null;
        }
        /// <summary>
        /// Filters the sector popup by substring on SectorName; both sides are lower-cased, so
        /// "wat" matches "Water", and an empty string matches every name, so a cleared entry lists
        /// all sectors.
        /// </summary>
        Action<string> SectorSearch =>
            new Action<string>
                ((searchtext) =>
                {
                    if (string.IsNullOrEmpty(searchtext))
                        popuplist.ItemsSource = KnowledgeBankParamaters_tempList.SectorList;
                    popuplist.ItemsSource = KnowledgeBankParamaters_tempList.SectorList?.Where(x => x.SectorName.ToLower().Contains(searchtext));
                }
                );
        /// <summary>
        /// Applies the same filter to resource types by KMResourceType.
        /// </summary>
        Action<string> TypeSearch =>
            new Action<string>
               ((searchtext) =>
               {
                   if (string.IsNullOrEmpty(searchtext))
                       popuplistKMResourceType.ItemsSource = KnowledgeBankParamaters_tempList.ResourceTypeList;
                   popuplistKMResourceType.ItemsSource = KnowledgeBankParamaters_tempList.ResourceTypeList?.Where(x => x.KMResourceType.ToLower().Contains(searchtext));
               }
               );


        /// <summary>
        /// Handler for a single sector row's check box. Unticking clears Select All without raising
        /// its handler and lowers the count. Ticking raises the count and ticks Select All when it
        /// reaches the sector total, so with 5 sectors and 4 ticked, ticking the fifth gives 5 ==
        /// 5.
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, CustomRenderers.CustomRadioButtonSample.Helper.EventArgs<bool> e)
        {
            if (e.Value == false)
            {
                GeneralMethods.ChangeCheckbox_wihtout_RaisingEvent(SelectAllCheckBox_Sector, CheckBox_CheckedChanged_1, false);
                selctedSectorCount--;
                return;
            }

            selctedSectorCount++;
            if (SectorList_Count == selctedSectorCount)
            {
                GeneralMethods.ChangeCheckbox_wihtout_RaisingEvent(SelectAllCheckBox_Sector, CheckBox_CheckedChanged_1, true);
            }
        }
        #endregion
    }
}
