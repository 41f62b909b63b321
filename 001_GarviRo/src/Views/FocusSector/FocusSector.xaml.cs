/*
 * Loads focus sector records through ApiCalls and lays them out as cards in MainStack. GetData
 * shows the busy indicator and fetches the list. It then shows either a no-record list or one
 * two-column grid per pair of records. The fetched list is consumed during layout, with each
 * placed record removed from its front. Exceptions go to AppCenterMethods.TrackError, and the
 * indicator is hidden in every case.
 */
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views.FocusSector
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FocusSector : BaseContentPage
    {
        public FocusSector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Page data loading is delegated entirely to GetData.
        /// </summary>
        protected override async Task LoadDataAsync()
        {
            await GetData();
        }

        public async Task GetData()
        {
            try
            {
                this.Indicator.IsVisible = true;
                var getFocusSectors = await ApiCalls.GetFocusSectorDetail();

                if (getFocusSectors == null || getFocusSectors.Count <= 0)
                {
                    // The page content is replaced by a single empty ListView, which is handed to
                    // GeneralMethods.ApplyNoRecord.
                    MainStack.Children.Clear();
                    var lst = new ListView { BackgroundColor = Color.WhiteSmoke };
                    MainStack.Children.Add(lst);
                    GeneralMethods.ApplyNoRecord(lst);
                }
                else
                {
                    // Cleared here as in the empty case, so a reload replaces the cards rather
                    // than appending to them.
                    MainStack.Children.Clear();
                    if (getFocusSectors != null && getFocusSectors.Count > 0)
                    {
                        // Pairs are taken from the front until fewer than two remain; with 5
                        // records this builds two grids and leaves one for the single-record
                        // branch below.
                        while (getFocusSectors.Count >= 2)
                        {
                            // The column index restarts at 0 for each grid, so the first record of
                            // a pair goes left and the second goes right.
                            int i = 0;
                            var grid = new Grid() { ColumnSpacing = 10 };
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                            var list = getFocusSectors.GetRange(0, 2);
                            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                            foreach (var item in list)
                            {
                                var row = new FocusSectorView(item);
                                StackLayout line = new StackLayout { Opacity = 0.15, BackgroundColor = Color.WhiteSmoke };
                                // The faded StackLayout is added before the card in the same cell,
                                // so the card is drawn on top of it.
                                grid.Children.Add(line, i, 0);
                                grid.Children.Add(row, i, 0);
                                i++;
                            }
                            MainStack.Children.Add(grid);
                            getFocusSectors.RemoveRange(0, 2);
                        }
                        // A leftover record still gets a two-column grid but fills only column 0,
                        // so it keeps the same half width as the paired cards.
                        if (getFocusSectors.Count == 1)
                        {
                            var grid = new Grid() { ColumnSpacing = 10 };
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                            var row = new FocusSectorView(getFocusSectors[0]);
                            StackLayout line = new StackLayout { Opacity = 0.15, BackgroundColor = Color.WhiteSmoke };
                            grid.Children.Add(line, 0, 0);
                            grid.Children.Add(row, 0, 0);
                            MainStack.Children.Add(grid);
                            getFocusSectors.RemoveRange(0, 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // Runs after a success, an empty result or a tracked exception alike.
                this.Indicator.IsVisible = false;
            }
        }
    }
}
