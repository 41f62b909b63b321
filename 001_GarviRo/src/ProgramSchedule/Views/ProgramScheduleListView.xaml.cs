/*
 * Shows one page's program schedule entries in a list, lets a label command toggle each entry's
 * description, and reloads the list on pull-to-refresh by calling a supplied callback with the
 * stored page index. Reload errors are reported to AppCenterMethods.TrackError.
 */
using GarviRo.CustomRenderers;
using GarviRo.Helpers;
using GarviRo.ProgramSchedule.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.ProgramSchedule.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramScheduleListView : ContentView
    {
        internal readonly List<ProgramScheduleListModel> _scheduleListModels;
        /// <summary>
        /// Called on refresh with the page index and true; Task.Run runs it on a thread-pool
        /// thread.
        /// </summary>
        readonly Func<int, bool, List<ProgramScheduleListModel>> _getDateAsync;
        readonly int CurrentIndex;
        public Command<Label> DescriptionLabelShowHideCommand { get; set; }
        public ListView MainListView
        {
            get
            {
                return MainList;
            }
        }

        internal ProgramScheduleListView(List<ProgramScheduleListModel> scheduleListModels, int PageIndex, Func<int, bool, List<ProgramScheduleListModel>> GetDateAsync)
        {
            InitializeComponent();
            _scheduleListModels = scheduleListModels;
            MainList.ItemsSource = _scheduleListModels;
            DescriptionLabelShowHideCommand = new Command<Label>(async (x) =>
            {
                // A label with empty text always ends hidden; otherwise its visibility flips.
                x.IsVisible = !string.IsNullOrEmpty(x.Text) && !x.IsVisible;
                MainList.InvokeForceUpdateReSeizeEvent();
            });
            CurrentIndex = PageIndex;
            _getDateAsync = GetDateAsync;
        }

        async void MainList_Refreshing(object sender, EventArgs e)
        {
            try
            {
                MainList.IsRefreshing = false;
                // Clearing first makes the list rebind even if the callback returns the same list
                // instance.
                MainList.ItemsSource = null;
                MainList.ItemsSource = await Task.Run(() => _getDateAsync(CurrentIndex, true));
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // Clears the refresh indicator even when the callback throws.
                MainList.IsRefreshing = false;
            }
        }
    }
}
