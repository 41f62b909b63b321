/*
 * Covers the app's start: the splash screen's asset check ending on the user-selection page, Retry
 * while the server is unreachable, the update popup driven by the server's version, the guest
 * landing tiles and drawer built from the server's section list, and the no-internet popup. Most
 * tests use the phone and server prepared by PhoneTest; one starts its own phone and server on a
 * port that had nothing listening when the phone started.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GarviRo.Server;
using Xunit;

namespace GarviRo.Tests
{
    public sealed class StartUpTests : PhoneTest
    {
        [Fact]
        public void CleanStartEndsOnTheUserSelectionPage()
        {
            var screen = Phone.WaitFor("[UserSelectionPage]");

            // The splash shows its status while the assets are checked, then the signed-out start page.
            Assert.Matches(@"\[SplashScreenPage\][^>]*label: (Checking any changes in assets|Downloading the new assets|Extracting)[\s\S]*\[UserSelectionPage\]", Phone.Log);
            Assert.Contains("button: GUEST LOGIN", screen);
            Assert.Contains("button: B2B LOGIN", screen);

            // An asset check that fails on resume leaves the later resumes checking: a lost asset comes back.
            var dropped = false;
            // The lambda sets the flag as a side effect and returns true only for image-list
            // requests, so those requests are dropped and the flag shows that the check ran.
            Server.Drop = path => path.StartsWith("Common/GetImages") && (dropped = true);
            Phone.Run("sleep");
            Phone.Run("resume");
            Eventually(() => dropped, "the asset check on resume");
            // Gives the app time to handle the failed check before Drop is cleared.
            Phone.Run("wait 1000");
            Server.Drop = null;
            // The asset folder lies under the XDG_DATA_HOME that Phone sets inside the home
            // folder.
            var asset = Path.Combine(Home, ".local", "share", "asset", "1.png");
            // The next resume fetches the deleted asset again only if the failed check left the
            // app still checking on resume.
            File.Delete(asset);
            Phone.Run("sleep");
            Phone.Run("resume");
            Eventually(() => File.Exists(asset), "1.png fetched again");
        }

        [Fact]
        public void WithTheServerDownTheSplashOffersRetryAndGoesOnOnceItIsBack()
        {
            // A phone pointed at an address where no server listens yet.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The folder sits under Home, so the class's Dispose deletes it with the rest.
            var home = Path.Combine(Home, "offline");
            Directory.CreateDirectory(home);
            using (var phone = new Phone($"http://127.0.0.1:{port}/", home))
            {
                var screen = phone.WaitFor("button: RETRY");
                Assert.Contains("[SplashScreenPage]", screen);
                Assert.Contains("label: Something went wrong. Please try after sometime.", screen);

                // The new server listens on the port the phone was already given, so RETRY reaches
                // it.
                using (ServerHost.Start(port))
                {
                    phone.Tap("RETRY");
                    screen = phone.WaitFor("[UserSelectionPage]");
                    // The fresh server's version raises no update popup.
                    Assert.DoesNotContain("NewVersionAvailable", screen);
                }
            }
            // The asset zip was fetched and extracted into the app's asset folder.
            var assets = Directory.GetFiles(Path.Combine(home, ".local", "share", "asset")).Select(Path.GetFileName).ToList();
            Assert.Contains("1.png", assets);
            Assert.Contains("LoginUser.png", assets);
        }

        [Fact]
        public void ANewerVersionOnTheServerShowsTheUpdatePopupAndAMandatoryOneCannotBeDismissed()
        {
            Phone.WaitFor("[UserSelectionPage]");
            Assert.DoesNotContain("NewVersionAvailable", Phone.Screen);

            // Raising the stored version before the restart makes the next start's version check
            // see a newer app.
            Server.Store.AppVersions["Android"] = "9.0.0";
            Restart();
            var screen = Phone.WaitFor("== popup: NewVersionAvailable");
            Assert.Contains("label: New Update Available", screen);
            Assert.Contains("label: A new version of the app is available. Please update it to get the best experience.", screen);
            // DOWNLOAD opens the update page in the browser and leaves the popup open, so LATER
            // can still be tapped.
            Assert.Contains("phone: [browser] " + Server.BaseUrl + "files/app-update.html", Phone.Tap("DOWNLOAD"));
            screen = Phone.Tap("LATER");
            Assert.DoesNotContain("NewVersionAvailable", screen);
            Assert.Contains("[LandingPage]", Phone.Tap("GUEST LOGIN"));

            // With IsMandatory set, the popup has no LATER button and Back does not close it.
            Server.Store.AppUpdate["IsMandatory"] = true;
            Restart();
            screen = Phone.WaitFor("== popup: NewVersionAvailable");
            Assert.DoesNotContain("LATER", screen);
            Assert.Contains("== popup: NewVersionAvailable", Phone.Run("back"));
            // It follows the user onto the page that replaced the splash.
            Assert.Contains("[UserSelectionPage]  (covered)", Phone.Screen);
        }

        [Fact]
        public void GuestLoginShowsTheBannerTheHomeTilesAndTheDrawerSections()
        {
            Phone.WaitFor("[UserSelectionPage]");
            // The organiser's link opens in the browser, and the page stays open for the next tap.
            Assert.Contains("phone: [browser] http://www.expo-organiser.example/", Phone.Tap("www.expo-organiser.example"));

            var screen = Phone.Tap("GUEST LOGIN");
            Assert.Contains("== [LandingPage]", screen);
            Assert.Contains("image: " + Server.BaseUrl + "files/band-1.jpg", screen);
            Assert.Contains("image: " + Server.BaseUrl + "files/event-logo.png", screen);
            Assert.Contains("label: Garvi Convention Centre", screen);
            Assert.DoesNotContain("busy", screen);
            Assert.DoesNotContain("Welcome", screen);
            // Tiles: sections bound to the home screen (BindIn 1 or 3), in the server's order, LOGIN while signed out.
            var tiles = Labels(screen).SkipWhile(l => l != "ABOUT THE EVENT").ToList();
            var home = Server.Store.Sections.Where(s => (int)s["BindIn"] != 2).Select(s => ((string)s["DisplayName"]).ToUpperInvariant()).ToList();
            Assert.Equal(home, tiles);

            screen = Phone.Run("menu");
            Assert.Contains("(drawer open)", screen);
            var drawer = Labels(screen).ToList();
            // A section is in the drawer exactly when its BindIn is not 1: 1 means tile only, 2
            // drawer only, and 3 both.
            foreach (var section in Server.Store.Sections)
                Assert.Equal((int)section["BindIn"] != 1, drawer.Contains((string)section["DisplayName"]));
            // Change Password is listed only for a signed-in user.
            Assert.DoesNotContain("Change Password", screen);
        }

        [Fact]
        public void SwitchingTheNetworkOffShowsNoInternetUntilItComesBack()
        {
            Phone.WaitFor("[UserSelectionPage]");
            // The popup shows at once, and while the network is off neither RETRY nor Back closes
            // it.
            var screen = Phone.Run("network off");
            Assert.Contains("== popup: NoInternet", screen);
            Assert.Contains("button: RETRY", screen);
            Assert.Contains("== popup: NoInternet", Phone.Tap("RETRY"));
            Assert.Contains("== popup: NoInternet", Phone.Run("back"));

            screen = Phone.Run("network on");
            Assert.DoesNotContain("NoInternet", screen);
            Assert.Contains("[LandingPage]", Phone.Tap("GUEST LOGIN"));
        }
    }
}
