/*
 * Changes the signed-in user's password from a button click. The click checks that all three
 * fields are filled and that the new and confirmation entries match, then sends the change to the
 * server along with the current password. On success it saves the new password locally, confirms
 * the change and returns to the landing page. Otherwise it shows an alert, and any exception is
 * passed to the error tracker.
 */
using System;
using System.Threading.Tasks;
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordpage : BaseContentPage
    {
        public ChangePasswordpage()
        {
            InitializeComponent();
        }
        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Adds one message line for each field that is empty or only whitespace, so three blank
        /// fields give a three-line alert. Returns true only when no message was added. The alert
        /// is not awaited, so false is returned while it is still showing.
        /// </summary>
        public Boolean ValidateData()
        {
            Boolean isValid = false;
            var error = string.Empty;

            if (string.IsNullOrWhiteSpace(oldpass.Text))
            {
                error += "Please enter Current password.\n";
            }
            if (string.IsNullOrWhiteSpace(newpass.Text))
            {
                error += "Please new password.\n";
            }
            if (string.IsNullOrWhiteSpace(confirm.Text))
            {
                error += "Please enter confirm password.\n";
            }


            if (error.Length > 0)
            {
                DisplayAlert("", error, "Ok");
            }
            else
            {
                isValid = true;
            }
            return isValid;
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {

            try
            {
                Indicator.IsVisible = true;
                if (ValidateData())
                {
                    // Runs only when every field is filled, and compares the two entries exactly,
                    // so case and spaces count.
                    if (newpass.Text == confirm.Text)
                    {


                        // The confirmation text is sent as the new password. Here it always equals
                        // the new-password text.
                        var updatepwd = await ApiCalls.ChangePassword(confirm.Text, oldpass.Text);
                        if (updatepwd)
                        {
                            // The stored password follows the change, so the next start still
                            // signs in by itself.
                            await LoginHelper.SaveValue(LoginHelper.UserValues.Password, confirm.Text);
                            await DisplayAlert("", "Password changed succsesfully.", "OK");
                            await DrawerPage.SetMainPageAsLandingPage(false);
                        }
                        else
                        {
                            // The page reports any false result as a wrong current password.
                            await DisplayAlert("", "Current Password invalid.", "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("", "Passwords do not match..", "OK");

                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception is only tracked, so the user sees no message.
                AppCenterMethods.TrackError(Ex);
            }
            finally
            {
                // The indicator is hidden in finally, so it clears on every path, including failed
                // validation and exceptions.
                Indicator.IsVisible = false;
            }
        }


    }
}
