/*
 * Login page that checks the email and password fields, calls ApiCalls.LogIn and, once
 * registration is complete, stores the credentials, sets the user details and runs the callback
 * given to the constructor. A popup handles forgotten passwords: one tap handler shows it, another
 * checks the typed address with a regex, confirms it with the server and asks for a reset by
 * registration id. LoadDataAsync loads the page's content for CommonData.EventId and binds it to
 * MainGrid. Each of the three network handlers shows Indicator while it runs and hides it in a
 * finally block.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GarviRo.BusinessLogic;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogIn : BaseContentPage
    {
        /// <summary>
        /// Runs only after a login whose result has IsRegComplete set; a null action is skipped
        /// through the null-conditional call.
        /// </summary>
        readonly Action _afterLogin;
        /// <summary>
        /// Set by LoadDataAsync from the loaded view's SignUpRedirectUrl.
        /// </summary>
        string Url;
        public LogIn(Action AfterLogin)
        {
            InitializeComponent();
            _afterLogin = AfterLogin;
        }



        async void Singup(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RegisterPage() { Title = "Register Now" });
        }

        /// <summary>
        /// Both checks always run, so empty email and password give one alert with two lines; the
        /// alert is not awaited, so false returns while it is still open.
        /// </summary>
        public bool ValidateData()
        {
            bool isvalidate = false;
            string message = string.Empty;
            if (string.IsNullOrWhiteSpace(emailentry.Text))
            {
                message += "Please enter email.\n";

            }
    
            if (string.IsNullOrWhiteSpace(passwordentry.Text))
            {
                message += "Please enter password.\n";

            }
           
            if (message.Length > 0)
            {
                DisplayAlert("", message, "Ok");
            }
            else {
                isvalidate = true;
            }
    
     
            return isvalidate;
        }
   

        async void LogIn_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (ValidateData())
                {
                    Indicator.IsVisible = true;
                    // A null result means the credentials were rejected; a non-null result still
                    // needs a completed registration before the user counts as logged in.
                    var result = await ApiCalls.LogIn(emailentry.Text, passwordentry.Text);
                    if (result != null)
                    {
                        if (result.IsRegComplete)
                        {

                            try
                            {
                                // Both values are saved in parallel; a failure is only tracked, so
                                // login goes on even if nothing was stored.
                                await Task.WhenAll( LoginHelper.SaveValue(LoginHelper.UserValues.Email, emailentry.Text),
                                 LoginHelper.SaveValue(LoginHelper.UserValues.Password, passwordentry.Text));
                            }
                            catch (Exception ex)
                            {
                                AppCenterMethods.TrackError(ex);
                               
                            }

                            LoginHelper.SetUserDetails(result, emailentry.Text);
                            _afterLogin?.Invoke();
                            // Keeps the indicator visible for about a second after the callback,
                            // before the finally block hides it.
                            await Task.Delay(1000);
                        }
                        else
                        {
                            await DisplayAlert("", "Please complete your registration.", "ok");
                        }
                    }
                    else {
                           await DisplayAlert("", "Invalid email or password.", "ok");
                        // Only the password is cleared, so the user can retry with the same email.
                        passwordentry.Text = string.Empty;
                    }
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

        /// <summary>
        /// Closes the forgot-password popup without sending anything.
        /// </summary>
        void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            PopUp.IsVisible = false;
        }




        async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            try
            {
                Indicator.IsVisible = true;
                // A blank address does nothing beyond briefly showing the indicator.
                if (!string.IsNullOrWhiteSpace(ResetEmail.Text))
                {

                    var EmailRegex = new System.Text.RegularExpressions.Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");
                    Match match = EmailRegex.Match(ResetEmail.Text);
                    if (match.Success)
                    {
                        var result = await ApiCalls.ConfirmEmail(ResetEmail.Text);
                        // Only the first returned record's RegId is used for the reset.
                        if (result != null && result.Count() > 0)
                        {
                            // If this returns false, the popup stays open and no message appears.
                            var success = ApiCalls.ForgetPassword(result[0].RegId);
                            if (success)
                            {
                                PopUp.IsVisible = false;
                                await DisplayAlert("", "Your password has been sent on your registered email id.", "ok");
                            }
                        }
                        else
                        {
                            await DisplayAlert("", "Invalid Email.", "ok");
                        }
                    }
                    else
                    {
                        await DisplayAlert("", "Invalid Email.", "ok");
                    }

                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally {
                Indicator.IsVisible = false;
            }
        }



        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            PopUp.IsVisible = true;
        }

        /// <summary>
        /// While the forgot-password popup is open, back only closes it; otherwise back behaves as
        /// on every other page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!PopUp.IsVisible)
                return base.OnBackButtonPressed();
            PopUp.IsVisible = false;
            return true;
        }

        /// <summary>
        /// When Data is null, the grid keeps its current binding; any exception is tracked and the
        /// indicator is still hidden.
        /// </summary>
        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
                var Data = await ApiCalls.GetLogInView(CommonData.EventId);
                if (Data != null)
                {
                    MainGrid.BindingContext = Data;
                    Url = Data.SignUpRedirectUrl.ToString();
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

    }
}
