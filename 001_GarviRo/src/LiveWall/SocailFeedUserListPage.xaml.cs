/*
 * Shows a user list: on construction the page fetches user details through ApiCalls and binds them
 * to MainList, with Indicator visible while the request runs.
 */
using GarviRo.LiveWall.BusinessLogic;
using GarviRo.LiveWall.Model;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace GarviRo.LiveWall
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SocailFeedUserListPage : ContentPage
    {
        public SocailFeedUserListPage()
        {
            InitializeComponent();
            // GetData is not awaited, so the constructor returns before the list arrives.
            GetData();
        }

        public async void GetData()
        {
            Indicator.IsVisible = true;

            var detailList = await ApiCalls.AccessUserDetail("MasterLiveWall");
            // A null result leaves MainList's existing items unchanged.
            if(detailList != null)
            {
                this.MainList.ItemsSource = detailList;
            }
            Indicator.IsVisible = false;
        }
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
        }
    }
}
