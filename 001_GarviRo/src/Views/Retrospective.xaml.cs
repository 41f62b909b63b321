/*
 * Loads retrospectives from the API into a list and downloads an item's file when it is tapped.
 * LoadDataAsync passes loading to BindDetail, which shows the indicator, fetches and binds the
 * results, reports exceptions through TrackError and hides the indicator again.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.Models;
using System.Threading.Tasks;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Retrospective : BaseContentPage
	{

		public Retrospective ()
		{
			InitializeComponent();
		}


        public async Task BindDetail()
        {
            try
            {
                Indicator.IsVisible = true;
                List<RetrospectiveModel> retrospectives = await ApiCalls.GetRetrospective();
                // A null or empty result leaves the list's current items in place rather than
                // clearing them.
                if (retrospectives != null && retrospectives.Count > 0)
                {
                    MainList.ItemsSource = retrospectives;
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                // Runs after both success and a caught exception, so the indicator does not stay
                // visible.
                Indicator.IsVisible = false;
            }
        }

        async void MainList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tapped item that is not a RetrospectiveModel becomes null and is ignored.
            RetrospectiveModel retrospective = e.Item as RetrospectiveModel;
            if (retrospective != null)
            {
                await GeneralMethods.DownloadFileUsingNatve(retrospective.FilePath);
            }
        }

        protected override async Task LoadDataAsync()
        {
            await BindDetail();
        }
    }
}
