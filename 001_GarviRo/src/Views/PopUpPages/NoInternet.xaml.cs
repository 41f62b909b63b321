using System;
using GarviRo.Helpers;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views.PopUpPages
{
    /// <summary>
    /// Covers the app while the phone has no internet access. InternetConnectivity shows and removes
    /// it; Retry checks the connection again, and the popup goes once there is access.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternet : PopupPage
    {
        public NoInternet()
        {
            InitializeComponent();
        }

        private void Retry_Clicked(object sender, EventArgs e)
        {
            InternetConnectivity.RetryInternet();
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
