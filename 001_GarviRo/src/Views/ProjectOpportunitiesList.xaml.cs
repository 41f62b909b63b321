/*
 * Shows one tab's project opportunities as a paged list and handles taps on its rows. The
 * constructor sets the page title and tab id from the TabDetail, then wires the list's loading
 * indicator, page fetch and pull-to-refresh, and starts the first load. Each page is fetched from
 * the API for the current event and this tab. Tapping a row toggles its detail popup. Tapping a
 * sector stores that sector in ProjectsPage's static fields and asks the tab host to switch.
 */
using System;
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.ProjectsOpportunities.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectOpportunitiesList : BaseContentPage
    {
        public static ProjectOpportunitiesList projectOpportunities;

        int TabID;
        int TotleCount;
        public ProjectOpportunitiesList(TabDetail tabDetail)
        {
            InitializeComponent();
            Title = tabDetail.TabName;
            TabID = tabDetail.TabId;


            // The indicator follows the list's loading state, and ApplyNoRecord with its image and
            // message is applied each time loading finishes.
            ProjectSummaryList.LoadingChanged += (s, e) =>
            {
                Indicator.IsVisible = e;
                if (!e)
                {
                    ProjectSummaryList.IndexedItemsSource.ApplyNoRecord(ProjectSummaryList, "NoRecord.png", "No Records Found");                    
                }
            };
            // The list calls this with a page index. It blocks on the API for that page of 10 rows
            // for the current event and this tab's id, keeps the summary count, and returns the
            // rows.
            ProjectSummaryList.ItemSourceFunc += (pageIndex, token) =>
            {
                var data = ApiCalls.GetProjectOpportunitieData(new ProjectOpportunityDetailsINPut() { EventId = CommonUtilities.CommonData.EventId, CallForDataType = "list", DataListId = TabID, PageIndex = pageIndex, PageSize = 10, CallFor ="app"}).Result;

                TotleCount = data.count.SummaryCount;

                return data.ProjectSummaryDetails;
            };

            // ResetList runs before the load so reloading starts from an empty list. IsRefreshing
            // is cleared as soon as the load starts, without awaiting it.
            ProjectSummaryList.RefreshCommand = new Command(() =>
            {
                ProjectSummaryList.ResetList();
                ProjectSummaryList.StartLoadingDataAsync();
                ProjectSummaryList.IsRefreshing = false;
            });

            StorageTapCommand = new Command(TapGestureRecognizer_Tapped);

            ProjectSummaryList.StartLoadingDataAsync();
        }
        protected override System.Threading.Tasks.Task LoadDataAsync()
        {
            // Return a completed Task for synchronous operation
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Loading starts again each time the page appears, in addition to the constructor's call.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
                await ProjectSummaryList.StartLoadingDataAsync();
        }
        public Command StorageTapCommand { get; set; }
        /// <summary>
        /// The parameter is a row layout. Toggling its "popup" changes the row's height, so the
        /// list is asked to resize. The OpenClose icon then shows Minus when open and Add when
        /// closed. Errors go to TrackError.
        /// </summary>
        void TapGestureRecognizer_Tapped(object paramater)
        {
            try
            {
                var rowLayout = paramater as View;
                var openclose = rowLayout.FindByName<CustomRenderers.StorageImage>("OpenClose");
                var popup = rowLayout.FindByName<View>("popup");
                popup.IsVisible = !popup.IsVisible;
                ProjectSummaryList.InvokeForceUpdateReSeizeEvent();

                openclose.Source = popup.IsVisible ? "Minus.png" : "Add.png";
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        public static string _SelectSectors = string.Empty;
        /// <summary>
        /// The row's sector name and id are stored before ChangeTapForSectorClick runs, so the
        /// switched view can read them. Rows whose binding context is not a ProjectSummaryDetail
        /// are ignored.
        /// </summary>
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
            var tappedView = sender as View;
                ProjectSummaryDetail projectSummary = tappedView.BindingContext as ProjectSummaryDetail;
                if (projectSummary != null)
                {
                    ProjectsOpportunities.Views.ProjectsPage.Selected_SectorList = new string[] { projectSummary.ProjectSector };
                    ProjectsOpportunities.Views.ProjectsPage.sectorId = projectSummary.SectorId;

                    ProjectOpportunitiesTab.ChangeTapForSectorClick();
                }
            }
            catch (Exception ex) 
            { 
                AppCenterMethods.TrackError(ex); 
            }
        }
    }
}
