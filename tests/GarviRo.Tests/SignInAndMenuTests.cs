using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace GarviRo.Tests
{
    public sealed class SignInAndMenuTests : PhoneTest
    {
        /// <summary>
        /// Opens the drawer and taps the item, so the item must be a drawer label; it returns the
        /// screen after the tap.
        /// </summary>
        private string Menu(string item)
        {
            Phone.Run("menu");
            return Phone.Tap(item);
        }

        /// <summary>
        /// The failures come in a fixed order: both fields empty, then only the password missing,
        /// then a password that differs from the seeded one only in case, then an account that has
        /// not finished registration, and finally a valid sign-in. Each alert is answered before
        /// the next attempt.
        /// </summary>
        [Fact]
        public void SignInChecksTheFieldsAndTheAccountThenLandsSignedInAndSignsInAgainAtTheNextStart()
        {
            OpenLogIn();
            var screen = Phone.Screen;
            Assert.Contains("label: Welcome to the GarviRo Summit", screen);
            Assert.Contains("label: Forgot password?", screen);

            screen = Phone.Tap("LOGIN");
            Assert.Contains("Please enter email. Please enter password.", screen);
            Phone.Run("answer Ok");
            Type("entry: [E-mail]", "asha@garviro.example");
            // The three leading spaces make the message start the alert's line, so this fails if
            // the email message is still shown in front of it.
            Assert.Contains("   Please enter password.", Phone.Tap("LOGIN"));
            Phone.Run("answer Ok");

            Assert.Contains("Invalid email or password.", LogIn("asha@garviro.example", "asha@123"));
            screen = Phone.Run("answer ok");
            // Appending a newline lets the exact match also work when the entry is the last line;
            // it proves the password field was emptied after the failed attempt.
            Assert.Contains("entry: [Password]\n", screen + "\n");

            // An existing account that has not finished registration is refused with its own
            // message rather than being signed in.
            Assert.Contains("Please complete your registration.", LogIn("dana@garviro.in", "Dana@123"));
            Phone.Run("answer ok");

            LogIn("asha@garviro.example", "Asha@123");
            screen = Phone.WaitFor("label: Welcome Asha Rao");
            Assert.Contains("== [LandingPage]", screen);
            // Once signed in, the logout image takes the place of the LOGIN tile.
            Assert.Contains("image: asset/logout.png", screen);
            Assert.DoesNotContain("label: LOGIN", screen);
            screen = Phone.Run("menu");
            Assert.Contains("label: Asha Rao", screen);
            Assert.Contains("label: asha@garviro.example", screen);
            Assert.Contains("label: Change Password", screen);

            // Home is kept, so the next start signs in from what the app stored and lands without
            // the user-selection page.
            Restart();
            screen = Phone.WaitFor("label: Welcome Asha Rao");
            Assert.Contains("== [LandingPage]", screen);
        }

        [Fact]
        public void AfterSignInTheServerHasTheDeviceDetailsAndItsPushToken()
        {
            OpenLogIn();
            // Before sign-in no stored push token has a person id as its value.
            Assert.Empty(Server.Store.DeviceTokens.Where(t => t.Value != null));
            LogIn("chen@garviro.example", "Chen@123");
            Phone.WaitFor("label: Welcome Chen Wei");

            // Eventually polls because the app sends these calls without the page waiting for
            // them. Both the token mapped to person 103 and a device record for 103 must appear.
            // ToArray takes a snapshot, so the lookup does not run over a list that the server is
            // adding to.
            Eventually(() => Server.Store.DeviceTokens.ContainsValue(103) && Server.Store.Devices.ToArray().Any(d => d.Person == 103), "the device's details and push token");
            // The stored device record is JSON text, and it must report the Android platform.
            Assert.Contains("\"Platform\":\"Android\"", Server.Store.Devices.ToArray().First(d => d.Person == 103).Device);
        }

        [Fact]
        public void ForgotPasswordRejectsMalformedAndUnknownAddressesAndMailsAKnownOne()
        {
            OpenLogIn();
            Phone.Tap("Forgot password?");
            // A malformed address with no domain suffix and a well-formed unknown one get the same
            // message.
            Type("[Type Your Email]", "dana@garviro");
            Assert.Contains("   Invalid Email.", Phone.Tap("SUBMIT"));
            Phone.Run("answer ok");
            Type("[Type Your Email]", "nobody@garviro.in");
            Assert.Contains("   Invalid Email.", Phone.Tap("SUBMIT"));
            Phone.Run("answer ok");
            Assert.Empty(Api(null, "_standin/mails"));

            Type("[Type Your Email]", "dana@garviro.in");
            Assert.Contains("Your password has been sent on your registered email id.", Phone.Tap("SUBMIT"));
            var screen = Phone.Run("answer ok");
            Assert.DoesNotContain("[Type Your Email]", screen);
            // Single requires exactly one mail, sent to the known address.
            Assert.Equal("dana@garviro.in", (string)Api(null, "_standin/mails").Single()["To"]);
        }

        [Fact]
        public void ChangePasswordChecksItsFieldsAndTheNextStartSignsInWithTheNewPassword()
        {
            // The third argument waits for the greeting instead of the page name, so the person's
            // data has loaded.
            SignIn("ben@garviro.example", "Ben@123", "label: Welcome Ben Okafor");
            Assert.Contains("[ChangePasswordpage]", Menu("Change Password"));

            // SAVE with all three fields empty lists all three messages in one alert.
            Assert.Contains("Please enter Current password. Please new password. Please enter confirm password.", Phone.Tap("SAVE"));
            Phone.Run("answer Ok");
            Type("[Current password]", "Ben@123");
            Type("[New password]", "Sun@2026");
            // The confirmation differs by one digit; a mismatch is reported even though the
            // current password is right.
            Type("[Confirm new password]", "Sun@2025");
            Assert.Contains("Passwords do not match..", Phone.Tap("SAVE"));
            Phone.Run("answer OK");
            // Fields keep their text between taps, so only the current password and the
            // confirmation are retyped; the new password stays.
            Type("[Current password]", "Ben@124");
            Type("[Confirm new password]", "Sun@2026");
            Assert.Contains("Current Password invalid.", Phone.Tap("SAVE"));
            Phone.Run("answer OK");

            Type("[Current password]", "Ben@123");
            Assert.Contains("Password changed succsesfully.", Phone.Tap("SAVE"));
            // After the success alert, the app goes back to the landing page.
            Assert.Contains("[LandingPage]", Phone.Run("answer OK"));

            // Landing signed in after the restart shows that the stored sign-in still works after
            // the password change.
            Restart();
            Assert.Contains("== [LandingPage]", Phone.WaitFor("label: Welcome Ben Okafor"));
        }

        [Fact]
        public void SignOutAsksFirstAndYesReturnsToTheSignedOutLandingPage()
        {
            var screen = SignIn("ben@garviro.example", "Ben@123", "label: Welcome Ben Okafor");

            // The landing page's logout image and the drawer's logout image open the same
            // confirmation popup; NO closes it and the user stays signed in.
            screen = Phone.Tap("asset/logout.png");
            Assert.Contains("== popup: DisplayAlertPopup", screen);
            Assert.Contains("label: Are you sure you want to logout ?", screen);
            screen = Phone.Tap("NO");
            Assert.DoesNotContain("DisplayAlertPopup", screen);
            Assert.Contains("label: Welcome Ben Okafor", screen);

            Phone.Run("menu");
            Phone.Tap("asset/BlackLogout.png");
            screen = Phone.Tap("YES");
            Assert.Contains("== [LandingPage]", screen);
            Assert.DoesNotContain("Welcome", screen);
            // After signing out, the landing page shows the LOGIN tile again and no greeting.
            Assert.Contains("label: LOGIN", screen);

            // The restart ends on the user-selection page, so signing out also removed the
            // remembered sign-in.
            Restart();
            Phone.WaitFor("[UserSelectionPage]");
        }

        [Fact]
        public void EveryListedSectionOpensItsPageAndLoginRequiredOnesOpenAfterSignIn()
        {
            Guest();
            Assert.Contains("== About the Event [AboutUs]", Phone.Tap("ABOUT THE EVENT"));
            // The dashboard fails on the way back: the landing page's busy overlay still goes away.
            Server.Drop = path => path.StartsWith("Common/GetDashBordData");
            Assert.Contains("== [LandingPage]", Phone.Run("back"));
            // The busy overlay must still go away after the failed call.
            Phone.WaitFor(screen => !screen.Contains("busy"), "the landing page without its busy overlay");
            // Clearing Drop lets the later requests succeed.
            Server.Drop = null;
            Assert.Contains("== Venue [VenuePage]", Menu("Venue"));
            Assert.Contains("== [LandingPage]", Phone.Tap("Home1.png"));

            // A login-required tile asks for login first and opens once signed in.
            Assert.Contains("[LogIn]", Phone.Tap("MESSAGES"));
            LogIn("asha@garviro.example", "Asha@123");
            // After signing in, the app goes on to the tile that asked for the login, not to the
            // landing page.
            Phone.WaitFor("== Messages [ConversationMaster]");

            // Maps each drawer label to the page name that its screen header shows in brackets.
            var pages = new Dictionary<string, string>
            {
                ["Home"] = "LandingPage", ["About the Event"] = "AboutUs", ["Venue"] = "VenuePage", ["Sponsors"] = "Sponsorship",
                ["Programme"] = "ProgramScheduleListPage", ["Speakers"] = "SpeakersTabbedPage", ["B2B Meetings"] = "DashBoard",
                ["My Schedule"] = "MySchedulePage", ["Delegates"] = "DelegatesPage", ["Messages"] = "ConversationMaster",
                ["Live Wall"] = "Wall", ["Live Cast"] = "LiveCastPage", ["Project Opportunities"] = "ProjectOpportunitiesTab",
                ["Exhibitors"] = "ExhibitPage", ["Photo Gallery"] = "PhotoGallery", ["Social Media"] = "SocailMedia",
                ["Focus Sectors"] = "FocusSector", ["Notifications"] = "NotificationPage", ["Contact Us"] = "ContactUs",
                ["Downloads"] = "DownloadPdfListPage", ["Venue Layout"] = "LayoutPage", ["Feedback"] = "feedback", ["Media"] = "MediaPage",
                ["Visitor Registration"] = "VisitorRegistrationPage", ["Publications"] = "CommingSoonPage", ["My Profile"] = "ProfilePage",
            };
            // Keeps only the labels in the map. The second menu command closes the drawer again,
            // because Menu opens it for each item.
            var listed = Labels(Phone.Run("menu")).Where(pages.ContainsKey).ToList();
            Phone.Run("menu");
            // Equal counts mean the drawer lists as many mapped sections as the map holds.
            Assert.Equal(pages.Count, listed.Count);
            foreach (var item in listed)
            {
                // Only the header, which is the first line of the screen, is checked, so the page
                // name cannot match text elsewhere on the page.
                Assert.Contains("[" + pages[item], Menu(item).Split('\n')[0]);
            }

            // Back on a section's root page goes home; Back on the landing page offers to close the app.
            Assert.Contains("== [LandingPage]", Phone.Run("back"));
            // Back on the landing page asks to close the app: No keeps it open with no alert, and
            // a second Back followed by Yes closes it.
            Assert.Contains("Do you want to close the app?", Phone.Run("back"));
            Assert.DoesNotContain("alert", Phone.Run("answer No"));
            Phone.Run("back");
            Assert.Contains("(home screen: the app is closed)", Phone.Run("answer Yes"));
        }

        [Fact]
        public void MyProfileShowsTheSignedInPersonFromTheServer()
        {
            SignIn("asha@garviro.example", "Asha@123", "label: Welcome Asha Rao");
            Phone.Run("menu");
            // Tapping the person's name in the drawer opens the profile.
            var screen = Phone.Tap("Asha Rao");
            Assert.Contains("[ProfilePage]", screen);
            Assert.Contains("image: " + Server.BaseUrl + "files/person-101.jpg", screen);
            Assert.Contains("label: Managing Director", screen);
            Assert.Contains("label: Rao Agro Exports", screen);
            Assert.Contains("label: Agriculture & Food Processing, Infrastructure", screen);
        }
    }
}
