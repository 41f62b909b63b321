/*
 * Fetches a list of PDFs from the API, shows them in the page's list, and downloads whichever one
 * the user taps. The list is filled in the LoadDataAsync override, and each item's tap handler
 * passes the bound PDF's link to the native download routine.
 */
using System;
using GarviRo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using System.Threading.Tasks;
using System.Collections.Generic;
namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadPdfListPage : BaseContentPage
    {

        public DownloadPdfListPage()
        {
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            var dataReturned = await ApiCalls.GetPDFList();
            // A null or empty result shows the no-record state instead of an empty list.
            if (dataReturned != null && dataReturned.Count > 0)
            {
                List.ItemsSource = dataReturned;
           }
            else
                GeneralMethods.ApplyNoRecord(List);
        }
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The sender must be a Frame whose BindingContext is a PDF; if it is not, the
                // resulting exception is caught and tracked below.
                await GeneralMethods.DownloadFileUsingNatve(((sender as Frame).BindingContext as PDF).Link).ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);

            }
        }
    }
}
