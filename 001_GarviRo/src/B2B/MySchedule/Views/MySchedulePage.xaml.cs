/*
 * Shows schedule groups for the current event in a horizontal list and the selected group's
 * entries in MainList, with a link to download the schedule as a PDF. LoadData fetches the model
 * through ApiCalls on every Appearing event and on pull-to-refresh, and refresh keeps the chosen
 * group by index. Selecting a group moves the "Selected" state from the previous item's view to
 * the new one and rebinds MainList.
 */
using GarviRo.B2B.MySchedule.Models;
using GarviRo.Helpers;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.B2B.MySchedule.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySchedulePage : BaseContentPage
    {
        /// <summary>
        /// Kept between loads so a refresh can find the index of the currently selected group in
        /// PSLists.
        /// </summary>
        ScheduleModel ScheduleModel;
        public string AttachmentUrl { get; private set; }
        /// <summary>
        /// The previously selected item's layout, so that its children can be set back to "Normal"
        /// before the new item is marked.
        /// </summary>
        private Layout<View> LastSelectedView;
        public MySchedulePage()
        {
            InitializeComponent();
            // Runs on every appearance, so returning to the page refetches the data.
            Appearing += async (s, e) => { await LoadData(); };
        }

        /// <summary>
        /// selectedIndex chooses which group is selected after loading; ElementAtOrDefault gives
        /// null rather than throwing when it is out of range.
        /// </summary>
        async Task LoadData(int selectedIndex= 0)
        {
            try
            {
                Indicator.IsVisible = true;
                ScheduleModel = await ApiCalls.GetModelData(CommonUtilities.CommonData.EventId);
                // A null first-group list makes the last comparison false (lifted null), so only
                // an empty, non-null list counts as no records here.
                if (ScheduleModel?.PSLists == null || ScheduleModel.PSLists.Count < 1 || ScheduleModel.PSLists.FirstOrDefault()?.ProgramScheduleListModels?.Count < 1)
                {
                    DownloadLabel.IsVisible = horizontalListView.IsVisible = false;
                    GeneralMethods.ApplyNoRecord<string>(null, MainList, "NoRecord.png", "No Records Found");
                    return;
                }
                DownloadLabel.IsVisible = horizontalListView.IsVisible = true;
                horizontalListView.ItemsSource = ScheduleModel.PSLists;
                horizontalListView.SelectedItem = ScheduleModel.PSLists.ElementAtOrDefault(selectedIndex);

                OnPropertyChanged("AttachmentUrl");
                GeneralMethods.ApplyNoRecord(ScheduleModel?.PSLists?.ElementAtOrDefault(selectedIndex)?.ProgramScheduleListModels, MainList, "NoRecord.png", "No Records Found");
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                // Also runs after the early return in the empty case, so the indicator is always
                // hidden.
                Indicator.IsVisible = false;
            }

        }
        void HorizontalListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                  ScehduleLists selectedItem = e.SelectedItem as ScehduleLists;
                if (selectedItem == null)
                    return;

                var itemUI = horizontalListView.GetView(selectedItem) as Layout<View>;
                // Without a view the visual states and MainList stay as they were.
                if (itemUI == null)
                    return;

                (LastSelectedView?.Children?.ToList()).ChangeState("Normal");
                LastSelectedView = itemUI;

                (LastSelectedView?.Children?.ToList()).ChangeState("Selected");
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the old binding is cleared before the new list is assigned.
                    MainList.ItemsSource = null;
                }
                MainList.ItemsSource = selectedItem.ProgramScheduleListModels;
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }
        async void MainList_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // FindIndex gives -1 when the selection isn't in the list and a null model gives
                // 0; for example, with the third group selected the index is 2 and the reload
                // selects PSLists[2].
                int selectedInde = ScheduleModel?.PSLists?.FindIndex(x => x.Equals(horizontalListView.SelectedItem)) ?? 0;
                await LoadData(selectedInde < 0 ? 0 : selectedInde);
                // Stops the pull-to-refresh spinner after the reload finishes.
                MainList.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;
                await DownloadMySchedule();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally { Indicator.IsVisible = false; }

        }

        /// <summary>
        /// Runs on a thread-pool task and blocks there on the native download; exceptions are
        /// caught inside, so the returned task does not fault from them.
        /// </summary>
        public static Task DownloadMySchedule()
        {
            return Task.Run(() =>
            {
                try
                {
                    var pdfUrl = ApiCalls.GetMyScheduleDonwloadLink(CommonUtilities.CommonData.EventId);
                    if (string.IsNullOrEmpty(pdfUrl))
                    {
                        AlertMessages.ShowAlertFromTask("No schedule available for download.");
                        return;
                    }
                    pdfUrl.DownloadFileUsingNatve("MySchedule.pdf").GetAwaiter().GetResult();
                }

                catch (Exception ex)
                {
                    ex.TrackError();
                }
            });
        }

        /// <summary>
        /// Does no work; loading is driven by the Appearing handler instead.
        /// </summary>
        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }
    }
}
