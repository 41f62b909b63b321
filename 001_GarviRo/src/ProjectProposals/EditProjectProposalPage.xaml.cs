/*
 * Xamarin.Forms page for editing a project proposal. One button opens a sector-selection popup and
 * passes it a callback that replaces the page's selected sectors and raises a property-change
 * notification. Another button opens an attachment picker. Exceptions from either handler go to
 * AppCenterMethods.TrackError instead of propagating.
 */
using GarviRo.Helpers;
using GarviRo.ProjectProposals.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.ProjectProposals
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Rg.Plugins.Popup.Extensions;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProjectProposalPage : ContentPage
    {
        public List<Sector> SelectedSector { get; set; }

        public EditProjectProposalPage()
        {
            this.InitializeComponent();
            this.SelectedSector = new List<Sector>();
        }

        /// <summary>
        /// Clears and refills the existing list in place rather than assigning a new one, so
        /// anything holding that instance sees the new sectors. If SelectedSector was set to null
        /// through its public setter, nothing happens.
        /// </summary>
        private void SetSelectedSector(List<Sector> sectors)
        {
            if (this.SelectedSector != null)
            {
                this.SelectedSector.Clear();
                this.SelectedSector.AddRange(sectors);

                this.OnPropertyChanged(nameof(this.SelectedSector));
            }
        }

        private async void Select_Sector_Clicked(object sender, EventArgs e)
        {
            try
            {
                await this.Navigation
                    .PushPopupAsync(new SectorSelectionView(this.SetSelectedSector) { Title = "Project proposal" })
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Any result of the picker call is not used here.
        /// </summary>
        private async void Upload_Attachment_Clicked(object sender, EventArgs e)
        {
            try
            {
                await GeneralMethods.OpenForAttachmentV2();
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
