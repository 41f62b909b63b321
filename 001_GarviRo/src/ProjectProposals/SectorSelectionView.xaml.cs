/*
 * Shows a popup list of sectors that the user toggles by tapping rows, then hands back the chosen
 * ones through a callback. The constructor fills Sectors with two entries, the first preselected,
 * and keeps the callback; each row tap flips IsSelected on the matching entry, and the button
 * passes the selected entries to the callback before closing the popup. Exceptions in both
 * handlers are sent to AppCenterMethods.TrackError instead of propagating.
 */
using GarviRo.Helpers;
using GarviRo.ProjectProposals.Models;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.ProjectProposals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectorSelectionView
    {
        private readonly Action<List<Sector>>? onSectorSelection = null;

        public List<Sector> Sectors { get; set; }

        public SectorSelectionView(Action<List<Sector>> OnSectorSelection)
        {
            InitializeComponent();

            Sectors = new List<Sector>
            {
                new Sector()
                {
                     IsSelected = true,
                     Name = "wgbewbvgewbvew ewivgfewibv"
                },
                   new Sector()
                {
                     Name = "rehrehreh ewivgfewibv"
                }
            };
            // Tells bindings that Sectors was assigned so the list shows the new entries.
            OnPropertyChanged(nameof(Sectors));



            onSectorSelection = OnSectorSelection;
        }

        protected override bool OnBackgroundClicked()
        {

            return true;
        }

        void ListView_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)

        {
            try
            {
                // Clearing SelectedItem below raises this event again with a null item, which must
                // be ignored.
                if (e.SelectedItem == null) return;
                // Assumes the list rows are in the same order as Sectors.
                var sector = Sectors[e.SelectedItemIndex];
                // The ListView selection is cleared, so tapping the same row again fires
                // ItemSelected and the sector toggles back.
                sector.IsSelected = !sector.IsSelected;
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        async void Button_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // With no taps this passes a one-item list, since only the first sector starts
                // selected.
                onSectorSelection?.Invoke(Sectors?.Where(x => x.IsSelected).ToList());
                await Navigation.PopPopupAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
