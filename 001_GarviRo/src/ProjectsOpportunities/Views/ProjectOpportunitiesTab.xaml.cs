using GarviRo.Helpers;
using GarviRo.ProjectsOpportunities.Models;
using GarviRo.ProjectsOpportunities.Views;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    /// <summary>
    /// Host of the project opportunities (menu). It shows TabbedLoadingPennal until the "tab"
    /// call returns, then one tab per TabDetail: the sector summary (TabId 1) as
    /// ProjectOpportunitiesList, every other tab as a ProjectsPage with that tab's
    /// ShowContactDetail.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectOpportunitiesTab : TabbedPage
    {
        private const int SectorSummaryTabId = 1;

        /// <summary>
        /// The page last built, for the static ChangeTapForSectorClick.
        /// </summary>
        private static ProjectOpportunitiesTab projectOpportunitiesTab;

        public ProjectOpportunitiesTab()
        {
            InitializeComponent();
            projectOpportunitiesTab = this;
            Children.Add(new TabbedLoadingPennal(LoadTabs));
        }

        /// <summary>
        /// Runs on the main thread with the answer of the "tab" call. The loading page goes once
        /// the tabs stand; with no tabs it stays.
        /// </summary>
        private void LoadTabs(ProjectOpportunitie opportunitie)
        {
            try
            {
                var loadingPage = Children.FirstOrDefault();
                foreach (var tab in opportunitie.TabDetails ?? Enumerable.Empty<TabDetail>())
                {
                    Children.Add(tab.TabId == SectorSummaryTabId
                        ? new ProjectOpportunitiesList(tab)
                        : new ProjectsPage(tab, tab.ShowContactDetail));
                }
                if (Children.Count > 1)
                {
                    Children.Remove(loadingPage);
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        /// <summary>
        /// A sector was tapped in the summary tab, which has already put the sector into
        /// ProjectsPage's static filter: show the project list, reloaded with that filter on its
        /// next appearance.
        /// </summary>
        public static void ChangeTapForSectorClick()
        {
            var projectsTab = projectOpportunitiesTab?.Children.OfType<ProjectsPage>().FirstOrDefault();
            if (projectsTab == null)
            {
                return;
            }
            ProjectsPage.CallFirstTime = true;
            projectOpportunitiesTab.CurrentPage = projectsTab;
        }
    }
}
