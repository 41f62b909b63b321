/*
 * Loads and shows the details of one project proposal. The constructor stores the proposal id, and
 * the overridden LoadDataAsync posts a request with that id and the shared event id, then binds
 * the returned model to the page. Tapping an attachment's view downloads its link. Both paths
 * report exceptions to error tracking instead of throwing.
 */
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.ProjectProposals.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace GarviRo.ProjectProposals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectProposalDetailsPage : BaseContentPage
    {
        private readonly long id;
        public ProjectProposalDetailsModel ProposalDetailsModel { get; set; }
        public ProjectProposalDetailsPage(long Id)
        {
            InitializeComponent();
            id = Id;
        }
        protected async override Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
                ProposalDetailsModel = await NewClient.PostDataAsync<object, ProjectProposalDetailsModel>(null, $"ProjectOpportunity/GetProjectProposalDetails?ProjectId={id}&EventId={CommonData.EventId}");
                // On a null response the binding context stays as it was, and the finally block
                // still hides the indicator.
                if (ProposalDetailsModel is null)
                    return;
                BindingContext = ProposalDetailsModel;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally { Indicator.IsVisible = false; }
        }
        /// <summary>
        /// This handler is async void, so exceptions are caught here because no caller could
        /// observe them.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Taps from non-view senders, or views not bound to an Attachment, do nothing.
                if (sender is View view)
                {
                    if (view.BindingContext is Attachment attachment)
                    {
                        string url = attachment.AttachmentLink;
                        await GeneralMethods.DownloadFileUsingNatve(url).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
