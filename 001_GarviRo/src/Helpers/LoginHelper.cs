/*
 * Holds the signed-in user's details and the stored credentials used to sign in again. Email and
 * password live in SecureSettings under the UserValues names. AutoLogIn reads both, calls
 * ApiCalls.LogIn and passes the result to SetUserDetails, the one place that changes LogInModel
 * and raises LoginDetailChanged. LogOut clears the stored values and the details, then hands over
 * to DrawerPage.
 */
using GarviRo.BusinessLogic;
using GarviRo.Models;
using GarviRo.Views;
using System;
using System.Threading.Tasks;

namespace GarviRo.Helpers
{
    public static class LoginHelper
    {
        public enum UserValues
        {
            Email,
            Password
        }
        public delegate void LoginModelDelegate(UserDetails userDetails);
        public static event LoginModelDelegate LoginDetailChanged;
        public static bool IsUserLoggedIn => LogInModel != null;
        /// <summary>
        /// The key is the enum member's name, e.g. UserValues.Email reads the value stored under
        /// "Email".
        /// </summary>
        public static Task<string> GetValue(UserValues userValues)
        {
            return SecureSettings.GetValue(userValues.ToString());
        }

        public static Task SaveValue(UserValues key, string value)
        {
            return SecureSettings.SaveValue(key.ToString(), value);
        }

        public static void RemoveAllData()
        {
            SecureSettings.RemoveAllData();
        }
        public static Task AutoLogIn()
        {
            return Task.WhenAll(GetValue(UserValues.Email), GetValue(UserValues.Password)).ContinueWith(t =>
            {
                try
                {
                    if (t.IsFaulted) throw t.Exception;
                    var email = t.Result[0];
                    var password = t.Result[1];
                    // Both reads run together; a missing email or password leaves the user logged
                    // out without calling the API.
                    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) return;
                    // Blocks on the login call inside the continuation; a null result leaves
                    // LogInModel as it was.
                    var UserDetails = ApiCalls.LogIn(email, password).Result;
                    if (UserDetails == null) return;
                    SetUserDetails(UserDetails, email);
                }
                catch (Exception ex)
                {
                    // Faults are tracked here, including a failed read rethrown above, so the
                    // returned task completes without error.
                    AppCenterMethods.TrackError(ex);
                }

            });
        }

        public static void LogOut()
        {
            RemoveAllData();
            SetUserDetails(null,"");
            var page = new HomeMenuItem();
            page.Id = MenuItemType.LogIn;
            page.LoginRequired = true;
            DrawerPage.SetMainPageAsLandingPage(true);
        }
        public static UserDetails LogInModel { get; private set; }
        public static void SetUserDetails(UserDetails userDetails,string Email)
        {
            if (userDetails != null)
            {
                // The email is set on the details before they are published, so handlers see it.
                userDetails.Email = Email;
            }
            LogInModel = userDetails;
            try
            {
                LoginDetailChanged?.Invoke(LogInModel);
            }
            catch (Exception ex)
            {
                // A handler that throws is tracked and does not undo the new LogInModel.
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
