/*
 * Lets the user cancel or accept a received meeting request. The constructor sets the mode from
 * the status string, and OnAppearing binds the request to the layout. Send then saves the status
 * together with the current event id and the editor text. On success it shows an alert and
 * switches the drawer to the B2B page.
 */
using GarviRo.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.B2B.Requests.Views
	{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CancelMeetingRequestPage : ContentPage
    {
        Models.ReceivedRequest _receivedRequest;
        string Status;
        internal CancelMeetingRequestPage (string CallForStatus, Models.ReceivedRequest receivedRequest)
        {
            InitializeComponent ();
            // Any value other than "Cancel" hides the reason field and is treated as accept, so
            // "Accept" gives the title "Accept meeting request".
            Reson.IsVisible = CallForStatus == "Cancel" ? true : false;
            Title = CallForStatus == "Cancel" ? "Cancel meeting request" : "Accept meeting request";
            // Kept to pick validation and messages, and sent unchanged as the new meeting status.
            Status = CallForStatus;
            _receivedRequest = receivedRequest;
        }        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MainStk.BindingContext = _receivedRequest;
        }
        void Close_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }
        private async void Send_Clicked(object sender, System.EventArgs e)
        {
            // A reason is required only when cancelling; in accept mode the editor text is still
            // sent, even if empty.
            if (Status == "Cancel" && string.IsNullOrEmpty(editor.Text))
            {
                await DisplayAlert("", "Please fill the reason.", "Ok");
                return;
            }
            Indicator.IsVisible = true;
            var result = await ApiCalls.SaveMeetingStatus(CommonUtilities.CommonData.EventId.ToString(), _receivedRequest.Meeting_req_id, Status, editor.Text);
            Indicator.IsVisible = false;
            if (result)
            {
                if (Status == "Cancel")
                {
                    AlertMessages.ShowAlert("Your meeting request has been cancelled.");
                }
                else
                {
                    AlertMessages.ShowAlert("Your meeting request has been confirmed.");
                }
                // On success this page is not popped; the drawer's detail is replaced with the B2B
                // menu page.
                await GarviRo.Views.DrawerPage.SetDetailPageAsync(GarviRo.Views.DrawerPage.GetPageAsync(new GarviRo.Models.HomeMenuItem { Id = GarviRo.Models.MenuItemType.B2B, Title = "B2B" }, null, false));
            }
            else 
            {
                AlertMessages.ShowAlert("Somthing went wrong.");
            }
        }
    }
}
