/*
 * A contact form page: the toolbar's send button checks that the subject and message fields are
 * filled, then sends them through ApiCalls.SendFeedBackMail while a busy indicator shows. A
 * "Success" status shows the returned message and pushes the Wall page. Any other result, or an
 * exception, shows the shared custom error, and exceptions are also tracked. A label beside the
 * message field is shown only while that field is empty, and a tap gesture moves focus into the
 * field.
 */
using GarviRo.BusinessLogic;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.LiveWall;
using GarviRo.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Email : ContentPage
    {
        /// <summary>
        /// Collects the validation messages for one send attempt so that they can be shown together
        /// in a single alert.
        /// </summary>
        private string _strAlert;

        public Email()
        {
            InitializeComponent();

            Title = "Contact Us";
            this.ToolbarItems.Add(new ToolbarItem("Send Message", "sent.png", async () =>
            {
                await SendData();
            }));
        }

        private async System.Threading.Tasks.Task SendData()
        {
            try
            {
                // Reset on every attempt, because the field lives as long as the page; otherwise
                // messages from an earlier attempt would pile up.
                _strAlert = string.Empty;
                if (string.IsNullOrEmpty(txtTitle.Text))
                    _strAlert += "Please enter subject." + "\n";

                if (string.IsNullOrEmpty(txtmessage.Text))
                    _strAlert += "Please enter message." + "\n";

                // Example: with both fields empty, the alert holds two lines and the method
                // returns before the indicator or the API call.
                if (!string.IsNullOrEmpty(_strAlert))
                {
                    await DisplayAlert("", _strAlert, "Ok");
                    return;
                }
                Indicator.IsVisible = true;
                SendMailResponse response = await ApiCalls.SendFeedBackMail(txtTitle.Text, txtmessage.Text);
                // The indicator is hidden once the call returns; if the call throws, the catch
                // hides it. A failed call returns null and gets the error message.
                Indicator.IsVisible = false;
                // The null-conditional check sends a null response to the error branch instead of
                // throwing.
                if (response?.Status == "Success")
                {
                    AlertMessages.ShowAlert(response.Message);
                    await Navigation.PushAsync(new Wall());
                }
                else
                {
                    AlertMessages.ShowAlert(CommonData.commonData.CustomError);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
                // The exception may have skipped the hide after the call, so the indicator is
                // hidden again here.
                Indicator.IsVisible = false;
                AlertMessages.ShowAlert(CommonData.commonData.CustomError);
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            txtmessage.Focus();
        }


        /// <summary>
        /// The label is visible exactly when the message text is empty, so it acts as a
        /// placeholder.
        /// </summary>
        private void txtmessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtmessage.Text.Length == 0)
            {
                lblMessage.IsVisible = true;
            }
            else
            {
                lblMessage.IsVisible = false;
            }
        }

        /// <summary>
        /// Repeats the placeholder check when focus leaves, using IsNullOrEmpty so that null text
        /// also counts as empty.
        /// </summary>
        private void txtmessage_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(txtmessage.Text))
            {
                lblMessage.IsVisible = true;
            }
            else
            {
                lblMessage.IsVisible = false;
            }
        }
    }
}
