/*
 * Fetches all project proposals for the current event and shows them in a list. Picking a row
 * opens that proposal's detail page, and the add control opens an empty edit page. LoadDataAsync
 * overrides the base page, which decides when it runs, and failures are passed to TrackError
 * rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.ProjectProposals.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.ProjectProposals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectProposalsListPage : BaseContentPage
    {
        protected override async Task LoadDataAsync()
        {
            try
            {
                mainList.IsRefreshing = true;
                // The request asks for page 1 with a count of int.MaxValue, so that one page
                // returns every record.
                var userList = await NewClient.PostDataAsync<object, List<ProjectProposalModel>>(new { eventId = CommonData.EventId, count = int.MaxValue, pageNo = 1 }, "ProjectOpportunity/GetProjectProposal");

                mainList.ItemsSource = userList;
                mainList.ApplyNoRecord();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                // This is in finally so the refresh spinner stops even when the request throws.
                mainList.IsRefreshing = false;
            }
        }

        private async void mainList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing the selection below raises this handler again with null, and this
                // return ignores that second call.
                if (e.SelectedItem == null) return;
                if (e.SelectedItem is ProjectProposalModel proposal)
                {
                    await Navigation.PushAsync(new ProjectProposalDetailsPage(proposal.Id));
                }

                // Deselecting lets the same row be tapped again to reopen it.
                mainList.SelectedItem = null;
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        public ProjectProposalsListPage()
        {
            InitializeComponent();
        }

        private async void Add_tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new EditProjectProposalPage()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }
    }
}
