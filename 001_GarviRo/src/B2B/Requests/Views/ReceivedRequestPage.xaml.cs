/*
 * Shows the current event's meeting requests for one meeting status in a pull-to-refresh list. The
 * constructor turns that status into both the page title and the filter string kept in StatusType.
 * LoadDataAsync sends that string with the event id to the meeting-list API call and binds the
 * result to MainList. Tapping a row's icon opens a confirm, cancel or send-request page for that
 * row's ReceivedRequest, and selecting a row opens its detail page.
 */
using GarviRo.Delegates.Models;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarviRo.B2B.Requests.Models;
using GarviRo.B2B.Models;
using GarviRo.B2B.Views;

namespace GarviRo.B2B.Requests.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedRequestPage : BaseContentPage
    {
        #region Private Fields
        /// <summary>
        /// Status name sent as the list filter; it is set once in the constructor, so each page
        /// instance lists a single status.
        /// </summary>
        private string StatusType = "";
        #endregion

        #region Constructors
        public ReceivedRequestPage(MeetingStatusType statusType)
        {
            InitializeComponent();

            SetTitle(statusType.ToString());
            StatusType = statusType.ToString();

            // Pull-to-refresh reloads the list, then clears the refresh spinner, which would
            // otherwise keep showing.
            MainList.RefreshCommand = new Command(async () =>
            {
                await LoadDataAsync();
                MainList.IsRefreshing = false;
            });
        }
        #endregion

        #region Methods

        private void SetTitle(string statusType)
        {
            // A status outside these four cases leaves Title as it was.
            switch (statusType)
            {
                case "Accepted": Title = "Scheduled meetings"; break;
                case "Rejected": Title = "Cancel meetings"; break;
                case "Pending": Title = "Awaiting your approval"; break;
                case "SentRequest": Title = "Pending for approval"; break;
            }
        }

        #region Fetch Data
        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;

                var items = ApiCalls.GetMeetingList(Convert.ToString(CommonData.EventId), StatusType).BaseDelegateModel;

                // A null or empty result shows the no-record state and returns before ItemsSource
                // is set; the finally block still hides the indicator.
                if (items == null || items.Count <= 0)
                {
                    GeneralMethods.ApplyNoRecord(MainList, true);
                    return;
                }

                MainList.ItemsSource = items;
            }
            catch (Exception ex)
            {
                // Failures are reported, not rethrown, so the refresh command still goes on to
                // reset IsRefreshing.
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
        #endregion

        private void Accepted_Tapped(object sender, EventArgs e)
        {
            // The tapped image's BindingContext is the row's item; if it isn't a ReceivedRequest,
            // the tap does nothing.
            var receivedRequest = (sender as CustomRenderers.StorageImage).BindingContext as ReceivedRequest;

            if (receivedRequest != null)
            {
                // Accepted and Rejected rows open the same page, told apart only by the "Confirm"
                // or "Cancel" mode string.
                Navigation.PushAsync(new CancelMeetingRequestPage("Confirm",receivedRequest));
            }
        }

        private void Rejected_Tapped(object sender, EventArgs e)
        {
            var receivedRequest = (sender as CustomRenderers.StorageImage).BindingContext as ReceivedRequest;

            if (receivedRequest != null)
            {
                Navigation.PushAsync(new CancelMeetingRequestPage("Cancel", receivedRequest));
            }
        }

        private void Pending_Tapped(object sender, EventArgs e)
        {
            var receivedRequest = (sender as CustomRenderers.StorageImage).BindingContext as ReceivedRequest;

            if (receivedRequest != null)
            {
                // Builds a DelegatesModel holding only the requester's name and numeric Id, and
                // passes true and the request's Meeting_req_id with it.
                Navigation.PushAsync(new SendMeetingRequestPage(new DelegatesModel() { FullName = receivedRequest.FullName, RegId=Convert.ToInt32(receivedRequest.Id) }, true, receivedRequest.Meeting_req_id));
            }
        }

        private async void MainList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is ReceivedRequest receivedRequest))
                return;

            await Navigation.PushAsync(new ReceivedRequestDetailPage(receivedRequest));

            // Clearing the selection lets the same row be chosen again; the null selection event
            // this raises is dropped by the type check above.
            MainList.SelectedItem = null;
        }

        #endregion
    }
}
