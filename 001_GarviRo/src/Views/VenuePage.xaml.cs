/*
 * Fetches the venue of the current event, binds it to MainStack and keeps it for the tap handlers.
 * The map and contact taps do nothing until a load has returned details. The contact row shows
 * only when there is a contact number.
 */
using GarviRo.BusinessLogic;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    /// <summary>
    /// The venue (MenuItemType.Venue): picture, address and map, which open the map app at the
    /// venue's coordinates, and the contact number, which opens the dialer.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VenuePage : BaseContentPage
    {
        /// <summary>
        /// Null until a load returns details; both tap handlers check it first.
        /// </summary>
        VenueDetails venueDetails;

        public VenuePage()
        {
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
                var details = await ApiCalls.GetVenueDetails(CommonData.EventId);
                if (details != null)
                {
                    venueDetails = details;
                    MainStack.BindingContext = details;
                    // Hides the contact row when the number is null or empty.
                    ContactGrid.IsVisible = !string.IsNullOrEmpty(details.VenueContactNumber);
                }
            }
            catch (Exception e)
            {
                e.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        private async void Map_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (venueDetails != null)
                {
                    // A failure to open the map is only tracked and is not shown to the user.
                    await GeneralMethods.OpenMap(venueDetails.Latitude, venueDetails.Longitude);
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private void Contact_Tapped(object sender, EventArgs e)
        {
            try
            {
                venueDetails?.VenueContactNumber.DialPhoneNumber();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }
    }
}
