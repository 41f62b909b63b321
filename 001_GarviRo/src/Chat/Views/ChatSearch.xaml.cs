/*
 * A Xamarin.Forms page that lets the user pick sectors from a popup checklist loaded through
 * ApiCalls.GetSector, then turns the picks into an array of sector IDs. A running count of checked
 * items, kept by the per-item handler, decides when the "Select All" box turns on or off, and the
 * Select All handler sets every item at once. Closing the popup rebuilds the selection from each
 * sector's IsSelected flag and shows the chosen names, sorted, in a label. The search tap collects
 * the IDs, then removes the page and the last ContactListPage from the navigation stack. While the
 * page is shown, iOS keyboard events shift the search area up and Android uses Resize soft-input
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarviRo.CustomRenderers.CustomCheckBox;
using GarviRo.CustomRenderers.CustomRadioButtonSample.Helper;
using GarviRo.Interfaces;
using GarviRo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatSearch : ContentPage
    {
        private readonly List<Sector> _selectedSectorList = new List<Sector>();

        /// <summary>
        /// Reused buffer that is cleared at the start of each search, so IDs never pile up across
        /// searches.
        /// </summary>
        private readonly List<string> selectedsectorIDs = new List<string>();

        /// <summary>
        /// Replaced only when a search has at least one selected sector; otherwise it keeps its
        /// earlier value.
        /// </summary>
        private string[] selectedSectors = { "" };

        /// <summary>
        /// Stays null until the popup is closed or Select All is toggled, which is why the search
        /// and clear paths check it for null.
        /// </summary>
        private List<Sector> selectedSectorList;

        public static List<Sector> OriginalList;
        /// <summary>
        /// Goes up and down with each item checkbox event and is compared with SectorList_Count to
        /// decide the Select All state.
        /// </summary>
        private int selctedSectorCount;
        private List<Sector> sectorList = new List<Sector>();

        /// <summary>
        /// Filled on first read of SectorList_Count and kept from then on, even if RefreshList
        /// later replaces sectorList.
        /// </summary>
        private int? _SectorList_Count;

        private IKeyboardNotifications keyboardNotifications;

        public ChatSearch()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns before the sectors arrive and the list fills
            // when the API task completes.
            RefreshList();
        }
        public async Task RefreshList()
        {
            SelectAllCheckBox_Sector.Checked = false;
            var masterData = await ApiCalls.GetSector();
            sectorList = masterData.Sectors.ToList();
            // Passing true blanks the label instead of joining names from selectedSectorList.
            ChangeLabelText(true);
            popuplist.ItemsSource = sectorList;
           
        }
        private void CheckBox_CheckedChanged(object sender, EventArgs<bool> e)
        {
            if (!e.Value)
            {
                // Goes through the helper so the Select All handler does not run and uncheck every
                // sector.
                ChangeCheckbox_wihtout_RaisingEvent(false);//uncheck "Select All" option
                this.selctedSectorCount--;
              
            }
            else
            {
                this.selctedSectorCount++;

                // With 5 sectors, checking the fifth brings the count to 5, which equals
                // SectorList_Count, so Select All turns on.
                if (SectorList_Count == this.selctedSectorCount)
                    ChangeCheckbox_wihtout_RaisingEvent(true);//check "Select All" option
            }
        }

        /// <summary>
        /// Detaches the Select All handler around the assignment so the box can change without
        /// setting every item.
        /// </summary>
        void ChangeCheckbox_wihtout_RaisingEvent(bool value)// this is done to avoid event loop
        {
            SelectAllCheckBox_Sector.CheckedChanged -= CheckBox_CheckedChanged_1;
            SelectAllCheckBox_Sector.Checked = value;
            SelectAllCheckBox_Sector.CheckedChanged += CheckBox_CheckedChanged_1;
        }
        private void CheckBox_CheckedChanged_1(object sender, EventArgs<bool> e)
        {
            // Checking all sets the count to the list size; unchecking sets it to zero.
            var step = e.Value ? 1 : 0;
            this.selctedSectorCount = 0;

            foreach (var s in sectorList)
            {
                s.IsSelected = e.Value;
                this.selctedSectorCount += step;

            }
            if (e.Value)
                selectedSectorList= sectorList.ToList();
            else
                selectedSectorList = new List<Sector>();

            ChangeLabelText();
            // Setting null first makes the next line a real value change, so the list rebinds and
            // shows the new IsSelected flags.
            popuplist.ItemsSource = null;
            popuplist.ItemsSource = sectorList;
        }

        void ChangeLabelText(bool ForNoramlList = false)
        {

            if (ForNoramlList)
            {
                sectorLabel.Text = "";
                return;
            }
            // One name per line, sorted alphabetically, so picks Water and Energy show as
            // "Energy\nWater".
            sectorLabel.Text = String.Join("\n", selectedSectorList.Select(x => x.SectorName).OrderBy(x => x));

        }

        private void Sector_event(object sender, EventArgs e)
        {

            SectorLabel.IsVisible = true;
            sectorText.IsVisible = false;
            dilog_popup.IsVisible = true;
        }
        private void titlebt_Clicked(object sender, EventArgs e)
        {
            this.titleSearch.ClearValue(Entry.TextProperty);
        }

        private void TapGestureRecognizer_Tapped_DisableOrganiText(object sender, EventArgs e)
        {
            this.titleSearchOrganisation.ClearValue(Entry.TextProperty);
        }
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            SectorLabel.IsVisible = true;
            sectorText.IsVisible = false;

            SearchIconSector.IsVisible = true;
            CrossIconSector.IsVisible = false;

            this.sectorText.Text = "";


        }
        /// <summary>
        /// Clears every selection, resets the count and label, and hides the popup.
        /// </summary>
        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            foreach (var s in sectorList)
            {
                s.IsSelected = false;
            }
            popuplist.ItemsSource = null;
            popuplist.ItemsSource = sectorList;

            SelectAllCheckBox_Sector.Checked = false;
            this.selctedSectorCount = 0;
            sectorLabel.Text = "";
            selectedSectorList?.Clear();
            dilog_popup.IsVisible = false;
        }
        private void Close_popup(object sender, EventArgs e)
        {
            
            dilog_popup.IsVisible = false;
           

            // Builds the selection from the IsSelected flags, so single checks made in the popup
            // are counted here.
            selectedSectorList = sectorList?.Where(x => x.IsSelected).ToList();
            sectorText.Text = string.Empty;
            ChangeLabelText();
        }

        private int? SectorList_Count
        {
            get
            {
                // Reads sectorList.Count only once and returns the cached value after that.
                return _SectorList_Count ?? (_SectorList_Count = sectorList.Count);
            }
        }

        void EntSearchSector_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (sectorText.Text == null || sectorText.Text.Length == 0)
            {
                popuplist.ItemsSource = sectorList.ToList();
            }

            // Runs even after the branch above and replaces its result. Lowercasing both sides
            // makes the match case-insensitive, and empty text matches every name because
            // Contains("") is true.
            popuplist.ItemsSource = sectorList.Where(x => x.SectorName.ToLower().Contains(sectorText.Text.ToLower()));
        }

        /// <summary>
        /// Switches the sector header from the label to the editable search entry with its clear
        /// icon.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            this.sectorText.Text = "";
            SectorLabel.IsVisible = false;
            SearchIconSector.IsVisible = false;
            sectorText.IsVisible = true;
            CrossIconSector.IsVisible = true;
        }
        private void TapGestureRecognizer_Tapped_OnSearch(object sender, EventArgs e)
        {
            selectedsectorIDs.Clear();
            if (selectedSectorList != null)
            {
                foreach (var sctr in selectedSectorList)
                {
                    selectedsectorIDs.Add(sctr.SectorId);

                }
                if (selectedSectorList.Count > 0)
                {
                    selectedSectors = selectedsectorIDs.ToArray();
                }

            }

            // Picks the last ContactListPage in the stack, if any, so it is removed together with
            // this page.
            var lastCategory = this.Navigation.NavigationStack.LastOrDefault(x =>
            {
                if (x is ContactListPage)
                    return true;
                return false;
            });
            if (lastCategory != null)
                this.Navigation.RemovePage(lastCategory);

            this.Navigation.RemovePage(this);

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Device.RuntimePlatform == "iOS")
            {
                // Matches the StartListening call made in OnAppearing on iOS.
                keyboardNotifications.StopListening();
            }
            // Puts Android back to Pan mode when the page goes away.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == "iOS")
            {
                keyboardNotifications = DependencyService.Get<IKeyboardNotifications>();
                keyboardNotifications.StartListening();
                keyboardNotifications.KeyboardShowing += KeyboardShowing;
                // Moves SearchStack up by the keyboard height, so a 300-unit keyboard gives a
                // TranslationY of -300.
                void KeyboardShowing(object s, EventArgs e)
                {
                    var arg = e as KeyboardHeightEventArgs;
                    // The event may arrive off the UI thread, so the view is changed on the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SearchStack.TranslationY = -arg.Height;
                    });
                }
            }
            // Resize lets Android shrink the page around the keyboard while this page is shown.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
        }
    }
}
