/*
 * Shows one tab's project opportunities as a paged list that can be filtered by one country and by
 * any number of sectors, and downloads the chosen projects as a file. MainList's ItemSourceFunc
 * fetches each page with the current SelectedCountry and Selected_SectorList. Every filter change
 * therefore ends with MainList.ResetList followed by StartLoadingDataAsync, which refetches from
 * page one. The country and sector pick lists come from a separate sector_country call and are
 * held in countries and sectors, whose IsSelected flags back the sector check boxes. Row selection
 * combines IsSelectedForAll with each row's IsSelected, and GetSelectedIds turns the two into the
 * id list sent for the download.
 */
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.ProjectsOpportunities.Models;
using PagingList;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.ProjectsOpportunities.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectsPage : BaseContentPage
    {
        public static ProjectsPage projectsPage;
        List<ProjectDetail> ProjectDetail = new List<ProjectDetail>();
        List<Country> countries = new List<Country>();
        List<Sector> sectors = new List<Sector>();
        /// <summary>
        /// Country filter sent with each page request; null means no country filter. It is set from
        /// the country pop-up and cleared by refresh or by the country cross.
        /// </summary>
        private int? SelectedCountry;
        /// <summary>
        /// Sector filter held as sector names, not ids, in a static field. Null means no filter,
        /// while an applied but empty selection gives an empty array. ResetList reads it to restore
        /// checked sectors.
        /// </summary>
        public static string[] Selected_SectorList;
        private bool ShowContactDetail;
        private List<int> ProjectId = new List<int>();
        private int TabId;
        /// <summary>
        /// Rows requested per page by ItemSourceFunc.
        /// </summary>
        private int PageSize = 10;
        /// <summary>
        /// Total on the server for the current filters, overwritten by every page response. Once
        /// loading stops it drives the count label and the visibility of select-all and download.
        /// </summary>
        private int TotleCount;
        private int i;
        /// <summary>
        /// IsAlternative and LastCountry drive the country colour banding in ItemSourceFunc.
        /// Nothing shown resets them, so the banding carries on across pages and reloads.
        /// </summary>
        private bool IsAlternative;
        private string LastCountry;
        /// <summary>
        /// Set by the constructor and cleared by the first OnAppearing, so only the first
        /// appearance loads the list.
        /// </summary>
        public static bool CallFirstTime;
        private string chkCallFor = "Parent";
        private string chkCallForsec = "Parentsec";
        /// <summary>
        /// When true, every row counts as selected unless the user unchecks it. Rows loaded later
        /// arrive checked, and GetSelectedIds sends AllIdText followed by the unchecked rows as
        /// exceptions.
        /// </summary>
        private bool IsSelectedForAll = false;
        /// <summary>
        /// Sector id whose entry ResetList checks when Selected_SectorList is already set.
        /// </summary>
        public static int sectorId;
        /// <summary>
        /// Marker sent as the first id when everything is selected.
        /// </summary>
        private const string AllIdText = "All";


        /// <summary>
        /// The tab's id is sent as DataListId on each page request, and _ShowContactDetail is
        /// passed on to the details page.
        /// </summary>
        public ProjectsPage(TabDetail tab, bool _ShowContactDetail = false)
        {
            InitializeComponent();
            // The rows of the project list and of the two filter pop-ups are built in code.
            MainList.ItemTemplate = new DataTemplate(() => new ProjectItemTemplate { page = this }.LoadDataTemplate());
            popuplist.ItemTemplate = new DataTemplate(() => new CountryItemTemplate { page = this }.LoadDataTemplate());
            popuplists.ItemTemplate = new DataTemplate(() => new SectorItemTemplate { page = this }.LoadDataTemplate());
            CallFirstTime = true;
            Title = tab.TabName;
            TabId = tab.TabId;
            ShowContactDetail = _ShowContactDetail;
            // Starts loading the country and sector pick lists without waiting for them; the rows
            // themselves are loaded later, in OnAppearing.
            GetSector_Country();
            // Pull to refresh clears both filters, select-all and the sector search, and puts the
            // filter widgets back in their unfiltered state. Page one is requested before
            // GetSector_Country is awaited, so the rows reload while the pick lists refresh.
            MainList.RefreshCommand = new Command(async () =>
            {
                SelectedCountry = null;
                Selected_SectorList = null;
                SelectAllCheckBox_Sector.IsChecked = false;
                chkSelectAll.IsChecked = false;
                IsSelectedForAll = false;
                ProjectDetail.Clear();
                ProjectId.Clear();
                CountryText.Text = "Select country";
                Sectortxt.Text = "Select sector";
                Downloabtn.IsVisible = true;
                SellectAll.IsVisible = true;
                dropdown.IsVisible = DropdownSec.IsVisible = true;
                CrossImgCoun.IsVisible = CrossImgSec.IsVisible = false;
                lblSector.IsVisible = true;
                EntSearchSector.IsVisible = false;
                imgSearchSector.IsVisible = true;
                imgCloseSector.IsVisible = false;
                EntSearchSector.Text = "";
                MainList.ResetList();
                MainList.StartLoadingDataAsync();
                await GetSector_Country();
                MainList.IsRefreshing = false;
                ChangeLabelSelectedText();
            });
            // e is true while loading and false when loading stops; the empty-state image is
            // applied only on stop.
            MainList.LoadingChanged += (s, e) =>
            {
                if (!e)
                {
                    MainList.IndexedItemsSource.ApplyNoRecord(MainList, "NoRecord.png", "No Records Found");
                }
                // Select-all shows only for two or more projects, and download for at least one.
                SellectAll.IsVisible = TotleCount > 1;
                Downloabtn.IsVisible = TotleCount > 0;
                Totlecount.Text = string.Format("Total Projects ({0})", TotleCount);
                Totlecount.IsVisible = (TotleCount == 0) ? false : true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = e;
                });
            };

            // Called by the paging list for each page index. It blocks on the API call through
            // Result and returns that page's rows.
            MainList.ItemSourceFunc += (Pageindex, token) =>
            {


                var GetProjectOpportunities = ApiCalls.GetProjectOpportunitieData(new ProjectOpportunityDetailsINPut
                {
                    EventId = CommonUtilities.CommonData.EventId,
                    CallForDataType = "list",
                    DataListId = TabId,
                    PageIndex = Pageindex,
                    PageSize = PageSize,
                    CallFor = "app",
                    Country = SelectedCountry,
                    Sector = Selected_SectorList
                }).Result;
                // A failed call brings nothing: null stops paging and adds no rows.
                if (GetProjectOpportunities == null)
                {
                    return null;
                }

                TotleCount = GetProjectOpportunities.count.DetailCount;
                foreach (var project in GetProjectOpportunities.ProjectDetail)
                {
                    // A row switches colour each time its country differs from the previous row's.
                    // Example: starting from false, countries A, A, B, C give true, true, false,
                    // true, so the two A rows share one colour and B and C each differ from their
                    // neighbours.
                    if (LastCountry != project.CountryName)
                    {
                        IsAlternative = !IsAlternative;
                        LastCountry = project.CountryName;
                    }
                    project.CountryColors = GetColor(IsAlternative);
                }

                // With select-all on, newly fetched rows arrive checked, so they follow the header
                // choice.
                if (IsSelectedForAll)
                {
                    GetProjectOpportunities.ProjectDetail.ForEach(x => x.IsSelected = IsSelectedForAll);
                }
                return GetProjectOpportunities.ProjectDetail;
            };
        }

        /// <summary>
        /// false gives the first colour string and true the second.
        /// </summary>
        private string GetColor(bool _IsAlternative)
        {
            if (!_IsAlternative)
            {
                return "#FF8C00";
            }
            else
            {
                return "#0000FF";
            }
        }
        /// <summary>
        /// Fetches both pick lists in one call and binds them to the country and sector pop-ups.
        /// </summary>
        public async Task GetSector_Country()
        {
            var GetProjectOpportunities = await ApiCalls.GetProjectOpportunitieData(new ProjectOpportunityDetailsINPut
            {
                EventId = CommonUtilities.CommonData.EventId,
                CallForDataType = "sector_country",
                CallFor = "app",
            });
            // The pick lists are replaced only when both countries and sectors come back
            // non-empty. Otherwise (a failed call too) the earlier lists are kept.
            if (GetProjectOpportunities?.countries != null
                && GetProjectOpportunities.countries.Count > 0
                && GetProjectOpportunities.Sectors != null
                && GetProjectOpportunities.Sectors.Count > 0)
            {
                popuplist.ItemsSource = countries = GetProjectOpportunities.countries;
                popuplists.ItemsSource = sectors = GetProjectOpportunities.Sectors;
            }
        }

        /// <summary>
        /// The list loads only on the first appearance after construction, so coming back from a
        /// pushed page keeps the loaded rows and selections.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (CallFirstTime)
            {
                ResetList();
                CallFirstTime = false;
            }
        }
        /// <summary>
        /// Clears select-all and all sector checks, then reloads from page one with whatever
        /// filters are set. If Selected_SectorList was set beforehand, the sector whose id equals
        /// sectorId is checked afterwards and the sector widgets switch to their filtered look.
        /// Only sectors already present in sectors can be matched.
        /// </summary>
        public async void ResetList()
        {
            IsSelectedForAll = false;
            SelectAllCheckBox_Sector.IsChecked = false;
            await ApplyCheckSector(false);
            MainList.ResetList();
            await MainList.StartLoadingDataAsync();
            if (Selected_SectorList != null && Selected_SectorList.ToList().Count > 0)
            {
                var GetSelectedItem = sectors.Where(w => w.SectorId == sectorId).ToList();
                GetSelectedItem.ForEach(s =>
                {
                    s.IsSelected = true;
                });
                DropdownSec.IsVisible = false;
                CrossImgSec.IsVisible = true;
                ChangeLabelSelectedText();
            }
        }
        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            dilog_popup_Country.IsVisible = true;
        }

        /// <summary>
        /// Filters the country pop-up by a case-insensitive substring of the name, and an empty
        /// search matches every country. With no match, the list is hidden and the no-record label
        /// is shown.
        /// </summary>
        private void EntSearchCountry_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblrecord.IsVisible = false;
            popuplist.IsVisible = true;
            if (string.IsNullOrEmpty(EntSearchCountry.Text))
            {
                popuplist.ItemsSource = countries;
            }

            var qcountries = countries.Where(x => x.CountryName.ToLower().Contains(EntSearchCountry.Text.ToLower()));
            popuplist.ItemsSource = qcountries;
            if (qcountries.ToList().Count == 0)
            {
                popuplist.IsVisible = false;
                lblrecord.IsVisible = true;
            }
        }

        /// <summary>
        /// Turns the country pop-up header into a cleared search box. Tapped_4 turns it back and
        /// clears the text, and the cleared text restores the full list through
        /// EntSearchCountry_TextChanged.
        /// </summary>
        private void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            EntSearchCountry.Text = "";
            lblCountry.IsVisible = false;
            imgSearchCountry.IsVisible = false;
            EntSearchCountry.IsVisible = true;
            imgCloseCountry.IsVisible = true;
            EntSearchCountry.Focus();
        }

        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            lblCountry.IsVisible = true;
            EntSearchCountry.IsVisible = false;
            imgSearchCountry.IsVisible = true;
            imgCloseCountry.IsVisible = false;
            EntSearchCountry.Text = "";
        }

        private void TapGestureRecognizer_Tapped_Country(object sender, EventArgs e)
        {
            dilog_popup_Country.IsVisible = false;
        }

        /// <summary>
        /// Applies the picked country as the filter and reloads from page one.
        /// </summary>
        private async void Popuplist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as Country;
            if (item == null)
            {
                return;
            }
            SelectedCountry = item.CountryId;
            CountryText.Text = item.CountryName;
            dilog_popup_Country.IsVisible = false;
            // Clearing the selection lets the same country be picked again later. That clearing
            // raises this event again with a null item, which the check above ignores.
            popuplist.SelectedItem = null;
            MainList.ResetList();
            MainList.StartLoadingDataAsync();
            CrossImgCoun.IsVisible = true;
            dropdown.IsVisible = false;
        }
        /// <summary>
        /// Same search toggle as for countries, for the sector pop-up; Tapped_2 reverses it.
        /// </summary>
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            EntSearchSector.Text = "";
            lblSector.IsVisible = false;
            imgSearchSector.IsVisible = false;
            EntSearchSector.IsVisible = true;
            imgCloseSector.IsVisible = true;
            EntSearchSector.Focus();
        }

        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            lblSector.IsVisible = true;
            EntSearchSector.IsVisible = false;
            imgSearchSector.IsVisible = true;
            imgCloseSector.IsVisible = false;
            EntSearchSector.Text = "";
        }

        private void TapGestureRecognizer_Tapped_5(object sender, EventArgs e)
        {
            dilog_popup_sector.IsVisible = true;
        }

        /// <summary>
        /// Applies the checked sectors: their names become Selected_SectorList and the list reloads
        /// from page one. An empty selection still reloads, with an empty array instead of null,
        /// and leaves the cross hidden.
        /// </summary>
        private void TapGestureRecognizer_Tapped_6(object sender, EventArgs e)
        {
            Selected_SectorList = sectors?.Where(z => z.IsSelected).Select(z => z.SectorName).ToArray();
            dilog_popup_sector.IsVisible = false;
            if (Selected_SectorList.ToList().Count > 0)
            {
                CrossImgSec.IsVisible = true;
                DropdownSec.IsVisible = false;
             
            }
           
            MainList.ResetList();
            MainList.StartLoadingDataAsync();
            ChangeLabelSelectedText();
        }

        /// <summary>
        /// Closes the sector pop-up without applying it. Checks made there stay on the sectors and
        /// only the label is recounted, while Selected_SectorList keeps its last applied value.
        /// </summary>
        private void TapGestureRecognizer_Tapped_7(object sender, EventArgs e)
        {
            dilog_popup_sector.IsVisible = false;
            ChangeLabelSelectedText();
        }

        /// <summary>
        /// Same filtering as for countries; an empty search shows a fresh copy of the full sector
        /// list and returns early.
        /// </summary>
        private void EntSearchSector_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(sectors!=null)
            {
                lblrecords.IsVisible = false;
                popuplists.IsVisible = true;
                if (string.IsNullOrEmpty(EntSearchSector.Text))
                {
                    popuplists.ItemsSource = sectors.ToList();
                    return;
                }
                string SearchText = EntSearchSector.Text.ToLower();

                var qcategory = sectors.Where(x => x.SectorName.ToLower().Contains(SearchText)).ToList();
                popuplists.ItemsSource = qcategory;
                if (qcategory.Count == 0)
                {
                    popuplists.IsVisible = false;
                    lblrecords.IsVisible = true;
                }
            }
          
        }

        /// <summary>
        /// Opens the details of the tapped row, whose binding context is its ProjectDetail.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_8(object sender, EventArgs e)
        {
            var Item = (sender as Label).BindingContext as ProjectDetail;
            if (Item != null)
            {
                await Navigation.PushAsync(new ProjectsDetailsPage(Item, ShowContactDetail));
            }
        }


        /// <summary>
        /// Clears the sector filter: unchecks every sector, resets the label and widgets, and
        /// reloads from page one.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_9(object sender, EventArgs e)
        {
            CrossImgSec.IsVisible = false;
            SelectAllCheckBox_Sector.IsChecked = false;
            DropdownSec.IsVisible = true;
            EntSearchSector.Text = "";
            popuplists.ItemsSource = null;
            await ApplyCheckSector(false);
            Sectortxt.Text = "Select sector";
            Selected_SectorList = null;
            MainList.ResetList();
            MainList.StartLoadingDataAsync();
        }

        /// <summary>
        /// Clears the country filter, unticks the header select-all box and reloads from page one.
        /// </summary>
        private void TapGestureRecognizer_Tapped_10(object sender, EventArgs e)
        {
           
            dropdown.IsVisible = true;
            chkSelectAll.IsChecked = false;
            CrossImgCoun.IsVisible = false;
            CountryText.Text = "Select country";
            popuplist.SelectedItem = false;
            SelectedCountry = null;
            MainList.ResetList();
            MainList.StartLoadingDataAsync();
        }

        /// <summary>
        /// Sets IsSelected on every row loaded so far; ItemSourceFunc handles rows that load later.
        /// The snapshot is built on a worker thread, and the flags are set after the await.
        /// </summary>
        private async Task ApplyCheck(bool IsChecked)
        {
            (await Task.Run(() => MainList.IndexedItemsSource.Cast<ProjectDetail>().ToList()))
                .ForEach(x => x.IsSelected = IsChecked);
        }

        /// <summary>
        /// Builds the download ids from the loaded rows. Without select-all it returns the checked
        /// rows, so checked 2 and 5 give [2, 5]. With select-all it returns AllIdText followed by
        /// the unchecked rows, so rows 1 to 10 with 3 and 7 unchecked give [All, 3, 7]. The result
        /// is empty only when select-all is off and nothing is checked.
        /// </summary>
        private Task<string[]> GetSelectedIds()
        {
            return Task.Run(() =>
            {
                var ids = new List<string>();
                var listIds = MainList.IndexedItemsSource.Cast<ProjectDetail>();
                if (IsSelectedForAll)
                {
                    ids.Add(AllIdText);
                }
                foreach (var project in listIds.Where(x => !x.IsSelected.Equals(IsSelectedForAll)))
                {
                    ids.Add(project.ProjectId);
                }
                return ids.ToArray();
            });
        }

        /// <summary>
        /// Downloads the selected projects, with the current filters, as one file, or asks for a
        /// selection when GetSelectedIds is empty. Errors are logged, and the indicator is hidden
        /// in every case.
        /// </summary>
        private async void Downloabtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;
                var ProjectIds = await GetSelectedIds();

                if (ProjectIds != null && ProjectIds.Count() > 0)
                {

                    var GetProjectOpportunities = await ApiCalls.GetProjectOpportunitieDetailPdf(new ProjectOpportunityDetailsINPut
                    {
                        EventId = CommonUtilities.CommonData.EventId,
                        CallFor = "app",
                        Country = SelectedCountry,
                        Sector = Selected_SectorList,
                        ProjectId = ProjectIds
                    });
                    if (!string.IsNullOrEmpty(GetProjectOpportunities))
                    {
                        // The returned string is passed on together with a file name made from the
                        // current millisecond (0 to 999) and the string's last path segment; for
                        // example, 42 and a.pdf give 42a.pdf.
                        GeneralMethods.DownloadFileUsingNatve(GetProjectOpportunities, Convert.ToString(DateTime.Now.Millisecond) + Path.GetFileName(GetProjectOpportunities));
                    }
                }
                else
                {
                    await DisplayAlert("", "Please select at least 1 item", "ok");
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        /// <summary>
        /// Checks or unchecks every sector. ItemsSource is set to null first because assigning the
        /// same list again would not change the bound value, and the pop-up would not redraw the
        /// new check states.
        /// </summary>
        private async Task ApplyCheckSector(bool IsChecked)
        {
            if (sectors != null)
            {
                foreach (var sector in sectors)
                {
                    sector.IsSelected = IsChecked;
                }
                popuplists.ItemsSource = null;
                popuplists.ItemsSource = sectors;
            }
        }
        /// <summary>
        /// Row check box handler. Checking a row hands off to CheckForSelectAll. Unchecking one
        /// unticks the header box without running SelectAllCheckChanged, so the other rows keep
        /// their state and IsSelectedForAll is unchanged; that row then becomes an exception if
        /// select-all was on.
        /// </summary>
        private void SingleCheckChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                CheckForSelectAll();
            }
            else
            {
                GeneralMethods.ChangeCheckbox_wihtout_RaisingEvent(chkSelectAll,
                    SelectAllCheckChanged, false);
            }
        }
        /// <summary>
        /// Sector label: with none checked it reads Select sector. With one or two checked and an
        /// applied selection it shows the applied names joined by commas, e.g. A,B; otherwise it
        /// shows the count, e.g. 3 Selected. The names come from Selected_SectorList, so they can
        /// differ from the checks until the pop-up is applied.
        /// </summary>
        private void ChangeLabelSelectedText()
        {
            try
            {

                int count = 0;
                sectors.ForEach(x => { if (x.IsSelected) { count++; } });

                Sectortxt.Text = count == 0 ? "Select sector"
                    : count < 3 && Selected_SectorList != null && Selected_SectorList.Length != 0 ? string.Join(",", Selected_SectorList) : $"{count} Selected";

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Header select-all handler: records the choice for rows still to load and applies it to
        /// the rows already loaded.
        /// </summary>
        private async void SelectAllCheckChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;
                IsSelectedForAll = e.Value;
                await ApplyCheck(e.Value);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        /// <summary>
        /// Checks or unchecks every sector in the pop-up; the filter itself changes only when the
        /// pop-up is applied.
        /// </summary>
        private async void SelectAllCheckBox_Sector_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            await ApplyCheckSector(e.Value);
        }
    }
}
