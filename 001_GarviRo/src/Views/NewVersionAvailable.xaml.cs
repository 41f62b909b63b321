using System;
using GarviRo.Helpers;
using GarviRo.Models;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    /// <summary>
    /// Tells the user that a newer version of the app is out, with the server's title and message
    /// and a link to download it. A mandatory update cannot be closed: it has no LATER and ignores
    /// the back button and taps outside it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewVersionAvailable : PopupPage
    {
        private readonly VersionCheckModel VersionDetails;

        internal NewVersionAvailable(VersionCheckModel versionDetails)
        {
            InitializeComponent();
            VersionDetails = versionDetails;
            TitleLabel.Text = versionDetails.Title;
            MessageLabel.Text = versionDetails.Message;
            CloseLabel.IsVisible = !versionDetails.IsMandatory;
        }

        private void Download_Tapped(object sender, EventArgs e)
        {
            GeneralMethods.OpenLink(VersionDetails.DownloadLink);
        }

        private async void Close_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return VersionDetails.IsMandatory || base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return !VersionDetails.IsMandatory && base.OnBackgroundClicked();
        }
    }
}
