/*
 * Shows one delegate's profile for the current event, fetched by the registration id given to the
 * constructor each time the page appears, then bound to MainStack and kept in a field. A bookmark
 * tap toggles the flag on the tapped image's bound model and sends it to the server, while the
 * other tap opens the meeting request page from the stored model. Exceptions are tracked, not
 * shown to the user.
 */
using GarviRo.CommonUtilities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarviRo.Delegates.Models;
using GarviRo.Helpers;
using GarviRo.B2B.Views;

namespace GarviRo.Delegates.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelegateProfilePage : ContentPage
    {
        /// <summary>
        /// This page these information about single delegates like designation, country,personal profile,meeting objective etc.
        /// </summary>
        private DelegatesModel baseDelegateModel;
        private int Id;
        public DelegateProfilePage(int RegId)
        {
            InitializeComponent();
            this.Id = RegId;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so coming back from the meeting request page fetches and
            // rebinds the profile again.
            await GetDetail();
        }

        public async Task GetDetail()
        {
            try
            {
                Indicator.IsVisible = true;
                var data = await ApiCalls.GetDelegateProfile(CommonData.EventId, Id);
                if (data != null)
                {
                    // If the call returns null, the earlier binding and field stay as they were,
                    // and the field stays null on the first load.
                    MainStack.BindingContext = baseDelegateModel = data;
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                var image = sender as CustomRenderers.StorageImage;
                var data = image.BindingContext as DelegatesModel;
                if (data != null)
                {
                    // The flag flips before the server call, so if the call throws, the model
                    // keeps the new value; a call that fails (false) flips it back.
                    data.IsBookmarked = !data.IsBookmarked;
                    // The server gets 1 for bookmarked and 0 otherwise, with the event id sent as
                    // a string.
                    if (!await ApiCalls.BookMarkDelegate(data.RegId, data.IsBookmarked == true ? 1 : 0, Convert.ToString(CommonData.EventId)))
                    {
                        data.IsBookmarked = !data.IsBookmarked;
                        await DisplayAlert("", "Something went wrong", "OK");
                    }
                    // The icon follows the final flag after any revert: false flips to true, the
                    // call fails, it flips back to false and bookmark2.png is shown.
                    image.Source = data.IsBookmarked == true ? "bookmark3.png" : "bookmark2.png";
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                // Before a fetch succeeds the field is null, so the tap throws and the catch below
                // tracks it instead of navigating.
                if (baseDelegateModel.IsSended)
                {
                    await Navigation.PushAsync(new SendMeetingRequestPage(baseDelegateModel, false, 0));
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }

}
