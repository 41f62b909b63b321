/*
 * Lets the user request, or reschedule, a B2B meeting with a delegate through a chain of pickers:
 * date, then time slot, then venue, then a typed agenda. Meeting dates reload every time the page
 * appears. Picking a date fetches that delegate's slots, picking a slot fetches its venues, and
 * picking a venue enables the agenda editor and send button. The picked date, slot id and venue id
 * are kept in fields that the send handler passes to the save call. Every handler shows the busy
 * indicator while it works and sends exceptions to the error tracker instead of rethrowing them.
 */
using GarviRo.B2B.Models;
using GarviRo.CommonUtilities;
using GarviRo.Delegates.Models;
using GarviRo.Helpers;
using GarviRo.Models;
using GarviRo.Views;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.B2B.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMeetingRequestPage : ContentPage
    {
        /// <summary>
        /// Which message is shown depends on slots.IsAvailable; the label text is not otherwise set
        /// except for a failed fetch.
        /// </summary>
        private const string Message1 = "No Allocated B2B Slots Available on this day";
        private const string Message2 = "Allocated B2B Slots Available on this day";

        /// <summary>
        /// Stays null until LoadData gets a non-null model; the date list comes from it.
        /// </summary>
        private MeetingRequestModel MeetingRequest;

        private readonly DelegatesModel _baseDelegateModel;

        /// <summary>
        /// Filled in by the picker handlers and read only by SendButton_Clicked.
        /// </summary>
        DateTime MeetingDate;
        long SlotId;
        long VenueId;
        /// <summary>
        /// Together with _MeetingId, this is passed straight to the save call; the meeting id
        /// defaults to 0 for a new request.
        /// </summary>
        bool _Reschedul;
        int _MeetingId;

        public SendMeetingRequestPage(DelegatesModel baseDelegateModel, bool Reschedul = false,int MeetingId=0)
        {
            InitializeComponent();
            // The Message label is shown only in reschedule mode.
            Message.IsVisible = _Reschedul = Reschedul;
            FullNameLabel.Text = baseDelegateModel.FullName;
            _MeetingId = MeetingId;
            _baseDelegateModel = baseDelegateModel;
            // Subscribed in the constructor, so the dates are fetched again on every appearance,
            // not just the first.
            Appearing += async (s, e) => await LoadData();
        }

        private async System.Threading.Tasks.Task LoadData()
        {
            try
            {
                Indicator.IsVisible = true;
                MeetingRequest = await ApiCalls.GetMeetingRequestModel(CommonData.EventId);
                // On a null model the date picker keeps whatever items it already had.
                if (MeetingRequest == null) return;
                DatePicker.ItemsSource = MeetingRequest.MeetingRequestDates;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally { this.Indicator.IsVisible = false; }
        }


        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
             
        }
        async void DatePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Every later step is disabled first, so a changed date cannot be sent until a new
                // slot and venue are picked.
                SendButton.IsEnabled = editor.IsEnabled = VenuePicker.IsEnabled = timePicker.IsEnabled =  false;
                timePicker.SelectedItem = VenuePicker.SelectedItem = -1;
                AvailblityLabel.IsVisible = true;

                if (DatePicker.SelectedItem is MeetingRequestDateModel meetingRequestDate)
                {
                    Indicator.IsVisible = true;
                    MeetingDate = meetingRequestDate.Date;
                    var slots = await ApiCalls.GetSlots(CommonData.EventId, meetingRequestDate.Date.Date, this._baseDelegateModel.RegId);
                    // A null result leaves the time picker disabled; the finally block still hides
                    // the indicator after this early return.
                    if (slots == null)
                    {
                        AvailblityLabel.TextColor = Color.Red;
                        MessageAvailbleLabel.Text = "Unable to retrieve slots";
                        return;
                    }
                    // Slots are offered only when the service reports availability and returns at
                    // least one slot; otherwise the time picker stays disabled.
                    if (slots.IsAvailable && slots.MeetingSlotModel.Count>0)
                    {
                        timePicker.ItemsSource = slots.MeetingSlotModel;
                        timePicker.IsEnabled = true;
                    }

                    // MainColor must exist in the application resources, or the lookup throws and
                    // is caught below.
                    AvailblityLabel.TextColor = slots.IsAvailable ? (Color)Application.Current.Resources["MainColor"] : Color.Red;
                    MessageAvailbleLabel.Text = slots.IsAvailable ?Message2 : Message1;
                }

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                this.Indicator.IsVisible = false;
            }


        }
        async void TimePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Changing the slot locks the venue, agenda and send controls until a venue is
                // chosen again.
                SendButton.IsEnabled = editor.IsEnabled   = VenuePicker.IsEnabled = false;
                Indicator.IsVisible = true;
                if (timePicker.SelectedItem is MeetingSlotModel meetingSlot)
                {

                    SlotId = meetingSlot.SlotId;
                    var venue = await ApiCalls.GetVenue(CommonData.EventId, meetingSlot.SlotDate.Date, meetingSlot.SlotId);
                    // As with slots, the venue picker is enabled only for an available, non-empty
                    // list.
                    if (venue.IsAvailable && venue.MeetingVenueModel.Count>0)
                    {
                       
                        VenuePicker.ItemsSource = venue.MeetingVenueModel;
                        VenuePicker.IsEnabled = true;
                    }

                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                this.Indicator.IsVisible = false;
            }


        }
        /// <summary>
        /// Synchronous, so the indicator is shown and hidden within the same call.
        /// </summary>
        void VenuePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                SendButton.IsEnabled = editor.IsEnabled= false;
                Indicator.IsVisible = true;

                // Only an actual MeetingVenue selection unlocks the agenda editor and the send
                // button.
                if (VenuePicker.SelectedItem is MeetingVenue venue)
                {
                    VenueId = venue.VenueId;
                    editor.IsEnabled = true;
                    SendButton.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                this.Indicator.IsVisible = false;
            }


        }

        async void SendButton_Clicked(object sender, EventArgs e)
        {
            try
            {

                Indicator.IsVisible = true;
                // The agenda is the one field checked here; the indicator is hidden before the
                // alert because the method returns early.
                if (string.IsNullOrWhiteSpace(editor.Text))
                {
                    Indicator.IsVisible = false;
                    AlertMessages.ShowAlert("Meeting Agenda is required.");
                    return;
                }
                // The time of day is dropped from both the meeting date and today's date before
                // they are sent.
                var result = await
                ApiCalls.SaveB2BMeeting(_Reschedul,CommonData.EventId, LoginHelper.LogInModel.UserName, this._baseDelegateModel.RegId,
                                              MeetingDate.Date, editor.Text, SlotId, VenueId, DateTime.Now.Date,_MeetingId);
                if (result == null)
                    return;
                var properties = result?.Properties()?.ToList();
                if (properties == null)
                    return;
                // The JSON object's ReturnStatus and Message properties are read by exact name.
                var returnStatus =(bool)properties?.FirstOrDefault(x => x.Name.Equals("ReturnStatus"))?.Value;
                var message = (string)properties?.FirstOrDefault(x => x.Name.Equals("Message"))?.Value;
                // The server message is shown whether the save succeeded or not.
                await DisplayAlert("", message, "OK");
                // A reschedule always returns to the B2B menu, whatever the status; a new request
                // leaves the page only on success, so the form stays open after a failure.
                if (_Reschedul)
                {
                    await DrawerPage.SetDetailPageAsync(DrawerPage.GetPageAsync(new HomeMenuItem() { Id = MenuItemType.B2B, Title = "B2B" }));
                    return;
                }
                if (returnStatus)
                    await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                this.Indicator.IsVisible = false;
            }
        }
    }
}
