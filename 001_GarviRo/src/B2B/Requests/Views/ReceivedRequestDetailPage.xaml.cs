/*
 * Shows a received meeting request and sends each of its three buttons to a follow-up page. The
 * constructor stores the request and binds it to MainStack. Each click handler checks that the
 * stored request is not null, then pushes a page: the cancel-request page with "Confirm" or
 * "Cancel", or the send-request page prefilled with the request's sender.
 */
using GarviRo.B2B.Requests.Models;

namespace GarviRo.B2B.Requests.Views
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedRequestDetailPage : ContentPage
    {
        private ReceivedRequest _receivedRequest;
        internal ReceivedRequestDetailPage(ReceivedRequest receivedRequest)
        {
            InitializeComponent();
            // The field and the binding context hold the same object, so the buttons act on the
            // request being displayed.
            MainStack.BindingContext = _receivedRequest = receivedRequest;
        }

        /// <summary>
        /// PushAsync is not awaited, so the handler returns before navigation finishes.
        /// </summary>
        void Accept_Clicked(object sender, EventArgs e)
        {
            if (_receivedRequest != null)
                Navigation.PushAsync(new CancelMeetingRequestPage("Confirm", _receivedRequest));
        }

        void Reject_Clicked(object sender, EventArgs e)
        {
            if (_receivedRequest != null)
                Navigation.PushAsync(new CancelMeetingRequestPage("Cancel", _receivedRequest));
        }

        void Reschedule_Clicked(object sender, EventArgs e)
        {
            // Converts Id to int for RegId, then passes true and Meeting_req_id along with the
            // model.
            if (_receivedRequest != null)
                Navigation.PushAsync(new GarviRo.B2B.Views.SendMeetingRequestPage(
                    new GarviRo.Delegates.Models.DelegatesModel
                    {
                        FullName = _receivedRequest.FullName,
                        RegId = Convert.ToInt32(_receivedRequest.Id)
                    }, 
                    true,
                    _receivedRequest.Meeting_req_id));
        }
    }
}
