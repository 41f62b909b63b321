/*
 * Collects feedback tied to an e-mail address. On load, a logged-in user's e-mail is filled in and
 * their stored feedback is fetched at once. Other users first see an e-mail popup, and tapping it
 * fetches instead. The fetch result decides whether the contact form is shown and sets
 * AlreadyUser, which ValidateData then uses to skip the contact-field checks. The submit button
 * validates, saves through ApiCalls and returns to the landing page, and each handler reports
 * exceptions to AppCenterMethods.TrackError instead of rethrowing.
 */
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class feedback : BaseContentPage
    {
        /// <summary>
        /// Becomes true when the server answers Status 1 for the e-mail. It hides and skips the
        /// name, designation, e-mail and company checks, and nothing on this page resets it.
        /// </summary>
        bool AlreadyUser;
        public feedback()
        {
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                // Logged-in users never see the email popup; their own e-mail is used.
                if (LoginHelper.IsUserLoggedIn)
                {
                    ResetEmail.Text = LoginHelper.LogInModel.Email;
                    await GetFeedBack();
                }
                else
                {
                    EmailPopUp.IsVisible = true;
                }
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
        }
        private async Task GetFeedBack()
        {
            try
            {
                Indicator.IsVisible = true;
                // ResetEmail holds either the logged-in user's e-mail or the address typed into
                // the popup.
                var response = await ApiCalls.GetFeedBack(ResetEmail.Text);
                if (response != null)
                {
                    // Status 1 means a record exists, and any stored text is prefilled for
                    // editing. Status 0 shows the full form. Any other status leaves the form's
                    // visibility and AlreadyUser unchanged.
                    if (response.Status == 1 && !string.IsNullOrEmpty(response.FeedBack))
                    {
                        edtFeedback.Text = response.FeedBack;
                        EntryForm.IsVisible = false;
                        AlreadyUser = true;
                    }
                    if (response.Status == 1 && string.IsNullOrEmpty(response.FeedBack))
                    {
                        EntryForm.IsVisible = false;
                        AlreadyUser = true;
                    }
                    if (response.Status == 0)
                    {
                        EntryForm.IsVisible = true;
                    }
                    // Copies the looked-up address into the form field, so validation and saving
                    // use it even while the form is hidden.
                    _Email.Text = ResetEmail.Text;
                }
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
            finally
            {
                // The popup closes even on a null response or an exception, and AlreadyUser then
                // stays false.
                EmailPopUp.IsVisible = false;
                Indicator.IsVisible = false;
            }
        }


        /// <summary>
        /// Gathers every problem into one alert. For example, a new user with a blank name and the
        /// e-mail "abc" gets "Please enter name." and "Please enter valid email." together with any
        /// other misses. The alert is not awaited, so false returns at once.
        /// </summary>
        public bool ValidateData()
        {
            bool Status = false;
            string message = string.Empty;

            if (!AlreadyUser)
            {
                if (string.IsNullOrWhiteSpace(Name.Text))
                {
                    message += "Please enter name.\n";
                }

                if (string.IsNullOrWhiteSpace(Designation.Text))
                {
                    message += "Please enter designation.\n";
                }

                if (string.IsNullOrWhiteSpace(_Email.Text))
                {
                    message += "Please enter email.\n";
                }

                // The format check runs only on non-blank input, so a blank e-mail reports just
                // the missing-value message.
                if (!string.IsNullOrWhiteSpace(_Email.Text))
                {
                    if (!GeneralMethods.EmailIsValid(_Email.Text))
                    {
                        message += "Please enter valid email.\n";
                    }
                }

                if (string.IsNullOrWhiteSpace(Company.Text))
                {
                    message += "Please enter company.\n";
                }
            }

            if (string.IsNullOrWhiteSpace(edtFeedback.Text))
            {
                message += "Please enter feedback.\n";
            }

            if (message.Length > 0)
            {
                DisplayAlert("", message, "OK");
            }
            else
            {
                Status = true;
            }

            return Status;
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (ValidateData())
                {
                    Indicator.IsVisible = true;
                    // The name, company and designation fields are sent as they are, and for an
                    // existing user whose form was hidden they may be empty.
                    if (await ApiCalls.SaveFeedBack(1, edtFeedback.Text, Name.Text, _Email.Text, Company.Text, Designation.Text))
                    {
                        await DisplayAlert("", "Thanks for your feedback.", "OK");
                        // Navigation happens only after the thank-you alert is dismissed.
                        await DrawerPage.SetMainPageAsLandingPage();
                    }
                    else
                    {
                        await DisplayAlert("", "Something went wrong please try some after time.", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // Also runs when validation fails, in which case the indicator was never shown.
                Indicator.IsVisible = false;
            }
        }

        /// <summary>
        /// Handles the popup's confirm tap. A blank or malformed address shows an alert and leaves
        /// the popup open, and no fetch is made.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ResetEmail.Text))
                {
                    if (!GeneralMethods.EmailIsValid(ResetEmail.Text))
                    {
                        await DisplayAlert("Alert", "Email is invalid.", "OK");
                        return;
                    }

                    await GetFeedBack();
                }
                else
                {
                    await DisplayAlert("Alert", "Please enter email.", "OK");
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // The bool returned by OnBackButtonPressed is discarded.
            OnBackButtonPressed();
        }
    }
}
