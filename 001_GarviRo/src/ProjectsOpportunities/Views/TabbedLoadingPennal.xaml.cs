/*
 * Requests the current event's tab data on construction and passes the result to the callback
 * given to the constructor, on the main thread. A loading indicator shows during the request and
 * is hidden in finally; a null result or an exception ends in the common error alert instead, and
 * in those cases the callback is never called.
 */
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.ProjectsOpportunities.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.ProjectsOpportunities.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedLoadingPennal : ContentPage
    {
        System.Action<ProjectOpportunitie> _TabDetail;
        public TabbedLoadingPennal(System.Action<ProjectOpportunitie> LoadDataFunc)
        {
            InitializeComponent();
            // Must be set before LoadTabDetails runs, because that method calls it once data
            // arrives.
            _TabDetail = LoadDataFunc;
            // Runs as async void without being awaited, so the constructor returns before the data
            // arrives.
            LoadTabDetails();
        }
        private async void LoadTabDetails()
        {
            try
            {
                Indicator.IsVisible = true;
                var _opportunitie = await BusinessLogic.ApiCalls.GetProjectOpportunitieData(new Models.ProjectOpportunityDetailsINPut()
                {
                    EventId = CommonData.EventId,
                    CallFor = "app",
                    PageIndex = 1,
                    PageSize = 2,
                    CallForDataType = "tab"
                });

                if (_opportunitie != null)
                {
                    Device.BeginInvokeOnMainThread(() => { _TabDetail(_opportunitie); });
                }
                else
                {
                    AlertMessages.ShowAlert(CommonData.commonData.CustomError);
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
                AlertMessages.ShowAlert(CommonData.commonData.CustomError);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
    }
}
