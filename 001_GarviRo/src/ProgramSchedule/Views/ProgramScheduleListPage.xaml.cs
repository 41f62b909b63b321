/*
 * Shows an event's program schedule as a horizontal strip of schedule lists, with one list view
 * beneath it in grid row 1. LoadData fetches the model, builds one ProgramScheduleListView per
 * list ahead of time and shows the one at the selected index. Choosing a strip item swaps the
 * matching prebuilt view into that row. Each view gets GetData as a callback, and GetData reuses
 * the cached ScheduleModel. A tap downloads the attachment URL that LoadData stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.ProgramSchedule.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace GarviRo.ProgramSchedule.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramScheduleListPage : BaseContentPage
    {
        /// <summary>
        /// Shared by LoadData and GetData; GetData refetches only when this is null or a refresh is
        /// forced.
        /// </summary>
        ProgramScheduleModel ScheduleModel;
        /// <summary>
        /// Filled in PSLists order, so entry i belongs to PSLists[i]; LoadData indexes into it by
        /// selectedIndex.
        /// </summary>
        List<ProgramScheduleListView> ProgramScheduleListViews;
        /// <summary>
        /// Strip item currently styled "Selected"; null until the first selection, which the
        /// null-conditionals allow.
        /// </summary>
        Layout<View> LastSelectedView;
        public string AttachmentUrl { get; private set; }
        public ProgramScheduleListPage()
        {
            InitializeComponent();
            ProgramScheduleListViews = new List<ProgramScheduleListView>();
        }
        protected override Task LoadDataAsync()
        {
            return LoadData(selectedIndex: 0);
        }

        /// <summary>
        /// Blocks the calling thread while it fetches. It returns null when selectedIndex is out of
        /// range, e.g. index 3 with three lists.
        /// </summary>
        List<ProgramScheduleListModel> GetData(int selectedIndex, bool ForceRefresh)
        {
            if (ScheduleModel == null || ForceRefresh)
            {

                ScheduleModel = ApiCalls.GetModelData(CommonData.EventId).GetAwaiter().GetResult();
            }
            if (ScheduleModel?.PSLists != null && ScheduleModel.PSLists.Count > selectedIndex)
                return ScheduleModel?.PSLists[selectedIndex].ProgramScheduleListModels;
            return null;
        }

        async Task LoadData(int selectedIndex = 0)
        {
            try
            {
                Indicator.IsVisible = true;
                ScheduleModel = await ApiCalls.GetModelData(CommonData.EventId);
                // Only the first list is checked for items. A null ProgramScheduleListModels makes
                // the lifted comparison false, so loading goes on.
                if (ScheduleModel?.PSLists == null || ScheduleModel.PSLists.Count < 1 || ScheduleModel.PSLists.FirstOrDefault()?.ProgramScheduleListModels?.Count < 1)
                {
                    horizontalListView.IsVisible = false;
                    // The placeholder takes row 1, where the list view would otherwise go.
                    maingrid.Children.Add(GeneralMethods.GetNoRecordView("NoRecord.png", "No Records Found"), 0, 1);
                    return;
                }
                horizontalListView.IsVisible = true;
                horizontalListView.ItemsSource = ScheduleModel.PSLists;
                horizontalListView.SelectedItem = ScheduleModel.PSLists.ElementAtOrDefault(selectedIndex);
                // Views are built off the UI thread and appended in order, keeping indices aligned
                // with PSLists.
                await Task.Run(() =>
                {
                    for (int i = 0; i < ScheduleModel.PSLists.Count; i++)
                    {
                        var view = new ProgramScheduleListView(ScheduleModel.PSLists[i].ProgramScheduleListModels, i, GetData);
                        ProgramScheduleListViews.Add(view);
                    }
                });

                // A selectedIndex past the last view throws here, and the catch below logs it.
                maingrid.Children.Add(ProgramScheduleListViews[selectedIndex], 0, 1);
                AttachmentUrl = ScheduleModel.AttachmentUrl;
                // The private setter raises no notification, so bindings on AttachmentUrl are
                // refreshed by hand.
                OnPropertyChanged(nameof(AttachmentUrl));
                GeneralMethods.ApplyNoRecord(ScheduleModel?.PSLists?.ElementAtOrDefault(selectedIndex)?.ProgramScheduleListModels, ProgramScheduleListViews[selectedIndex].MainListView, "NoRecord.png", "No Records Found");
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

        void HorizontalListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (!(e.SelectedItem is ProgramScehduleLists programScehduleLists))
                {

                    return;
                }
                if (!(horizontalListView.GetView(programScehduleLists) is Layout<View> currentView))
                {

                    return;
                }

                GeneralMethods.ChangeState(LastSelectedView?.Children?.ToList(), "Normal");
                LastSelectedView = currentView;
                GeneralMethods.ChangeState(LastSelectedView?.Children?.ToList(), "Selected");
                // Selection can fire before LoadData has added a list view. In that case only the
                // highlighting changes.
                var view = maingrid.Children.FirstOrDefault(x => x is ProgramScheduleListView);
                if (view != null)
                {
                    maingrid.Children.Remove(view);
                    // List.Equals compares references, so this finds the view built from the same
                    // ProgramScheduleListModels instance.
                    maingrid.Children.Add(ProgramScheduleListViews.FirstOrDefault(x => x._scheduleListModels.Equals(programScehduleLists.ProgramScheduleListModels)), 0, 1);
                }

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
    
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The saved file's name is the last path segment of the URL.
                await GeneralMethods.DownloadFileUsingNatve(AttachmentUrl, Path.GetFileName(AttachmentUrl));
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        public static bool IsPageNavigationConditonMet()
        {
            // Returns true when there is no link or the link is rejected. It returns false only
            // after queuing the browser launch.
            var link = ApiCalls.GetFinalScheuduleLink(CommonData.EventId);
            if (string.IsNullOrEmpty(link))
            {
                return true;
            }
            // A path alone ("/files/x.pdf") parses as a local file on the phone, so it is no link.
            if (!Uri.TryCreate(link, UriKind.Absolute, out Uri uri) || uri.IsFile)
            {
                AlertMessages.ShowAlertFromTask("Link is not valid.");
                return true;
            }
            // The launch runs on the main thread and is not awaited, so false is returned at once.
            Device.BeginInvokeOnMainThread(async () => await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred));
            return false;
        }
    }
}
