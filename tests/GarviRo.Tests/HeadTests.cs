/*
 * Drives an emulated phone through the app's device-level behaviour: tray notifications tapped
 * with the app closed or running, pushes that arrive while it runs, downloads with the storage
 * permission, the Back key against popups and the drawer, and list scroll bars. Each test signs in
 * or enters as a guest and then makes the server raise an event, either through Api calls made
 * with another account's token or by writing a push straight into the server's outbox with
 * PushToBen. It then asserts on the phone's screen text, its tray lines, files saved under Home
 * and the event log there. A test that wants a cold start calls CloseTheApp before the event,
 * because the tray outlives the closed app.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace GarviRo.Tests
{
    /// <summary>
    /// The Android head's jobs (issue 12): notifications tapped in the tray (app closed or running), pushes received
    /// while the app runs, downloads, the Back key, permissions and the lists' scroll bar. Ben Okafor (102) uses the
    /// phone; Asha Rao (101) and Chen Wei (103) act through the server's API.
    /// </summary>
    public sealed class HeadTests : PhoneTest
    {
        /// <summary>
        /// Tokens passed as Api's first argument, so those server calls act for accounts other than
        /// the one signed in on the phone.
        /// </summary>
        private const string Asha = "tok-101-asha", Chen = "tok-103-chen";

        // ------------------------------------------------------------------ helpers

        /// <summary>Ben signs in; the phone waits until the server holds its push token for him.</summary>
        private void SignInAsBen()
        {
            // Waiting for the welcome label puts the landing page on screen before the token
            // check. The check matters because PushToBen addresses only the tokens mapped to
            // person 102, so a push queued before that mapping exists would carry an empty token
            // list.
            SignIn("ben@garviro.example", "Ben@123", "label: Welcome Ben Okafor");
            Eventually(() => Server.Store.DeviceTokens.ContainsValue(102), "Ben's push token");
        }

        /// <summary>Back until the app is closed (its process and the tray stay), answering Yes to the landing page's question.</summary>
        private void CloseTheApp()
        {
            // Presses Back at most five times and stops as soon as the home screen shows. If the
            // app is still open after five presses, the assertion below fails rather than the loop
            // running on.
            for (int i = 0; i < 5 && !Phone.Screen.Contains("(home screen"); i++)
            {
                Phone.Run("back");
                // The landing page asks before closing, and answering Yes is the step that reaches
                // the home screen.
                if (Phone.Screen.Contains("Do you want to close the app?"))
                    Phone.Run("answer Yes");
            }
            Assert.Contains("(home screen: the app is closed)", Phone.Screen);
        }

        /// <summary>Waits for the single notification in the tray and taps it.</summary>
        private string OpenTheNotification(string trayText)
        {
            // Waits for the first tray line and then requires that there is no second one, so a
            // notification left over from an earlier step fails the test instead of being tapped
            // by mistake.
            Phone.WaitFor("tray 1: " + trayText);
            Assert.DoesNotContain("tray 2:", Phone.Screen);
            // Returns the screen right after the tap; callers then WaitFor the target page,
            // because it can appear later.
            return Phone.Run("open 1");
        }

        /// <summary>
        /// A push the backend's operators send to Ben's device through the messaging service, queued in the server's
        /// outbox as the server queues its own (api.md section 5); no title and body makes it a data-only message.
        /// </summary>
        private void PushToBen(string type, string id, string groupId, string title, string body = null)
        {
            var store = Server.Store;
            // DeviceTokens maps each token to a person id, so this keeps every token mapped to
            // 102, wrapped as JsonNode so the JsonArray can hold them; with no mapping the array
            // is empty.
            var tokens = store.DeviceTokens.Where(t => t.Value == 102).Select(t => (JsonNode)t.Key).ToArray();
            store.Pushes.Add(new JsonObject
            {
                ["Seq"] = (long)store.Pushes.Count + 1,
                ["CreatedOn"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                ["ToPersonId"] = 102,
                ["DeviceTokens"] = new JsonArray(tokens),
                ["Data"] = new JsonObject { ["Type"] = type, ["Id"] = id, ["GroupId"] = groupId, ["Title"] = title, ["JsonMainBody"] = "" },
                ["Notification"] = body == null ? null : new JsonObject { ["Title"] = title, ["Body"] = body },
            });
        }

        // ------------------------------------------------------------------ 1. cold start from a tapped notification

        [Fact]
        public void TappingAChatNotificationWhileTheAppIsClosedStartsItOnTheConversation()
        {
            SignInAsBen();
            CloseTheApp();

            // A direct message to person 102; the tray line is expected as sender name, colon,
            // message.
            Api(Asha, "Chat/InsertUpdateChatDetails", new { ContactId = "102", Message = "Are you at the stand?", IsGroup = false });
            OpenTheNotification("Asha Rao: Are you at the stand?");

            var screen = Phone.WaitFor("label: Are you at the stand?");
            Assert.Contains("[ConversationPage]", screen);
            Assert.Contains("label: ASHA RAO", screen);
            // The tray line is gone once the notification has been opened.
            Assert.DoesNotContain("tray 1", screen);
        }

        /// <summary>
        /// Four cold starts in a row, each after CloseTheApp, one per notification kind: group
        /// chat, wall comment, cast and plain notice.
        /// </summary>
        [Fact]
        public void EachKindOfNotificationStartsTheAppOnItsOwnPage()
        {
            SignInAsBen();

            CloseTheApp();
            // With IsGroup true, ContactId names a group, so the tray line and the conversation
            // title use the group's name instead of the sender's.
            Api(Asha, "Chat/InsertUpdateChatDetails", new { ContactId = "G1", Message = "Dinner for the circle?", IsGroup = true });
            OpenTheNotification("Buyers Circle: Dinner for the circle?");
            var screen = Phone.WaitFor("label: Dinner for the circle?");
            Assert.Contains("[ConversationPage]", screen);
            Assert.Contains("label: BUYERS CIRCLE", screen);

            // Ben's post 1 gets a comment: its detail page opens with the comment.
            CloseTheApp();
            Api(Asha, "Wall/InsertCommemtData", new { PostId = 1, CommentId = 0, Comment = "Which farms were these?" });
            OpenTheNotification("New comment on your post: Which farms were these?");
            screen = Phone.WaitFor("label: Which farms were these?");
            Assert.Contains("[DetailPage]", screen);
            Assert.Contains("label: Solar irrigation pilot results", screen);

            CloseTheApp();
            var link = Server.BaseUrl + "files/cast-closing.html";
            // With NotificationBroadcast set, the tray line is expected to show the cast title as
            // both title and body, and the tap opens the link in a full-page web view.
            Api(Asha, "Cast/InsertUpdateCastData", new
            {
                Title = "Closing Ceremony", Link = link, LiveFrom = "2026-12-22T00:00:00", LiveFromTime = "1700-1800 hrs",
                CastEndTime = "2026-12-22T18:00:00", NotificationBroadcast = true, Status = 1, CreatedBy = Asha, CastId = 0,
            });
            OpenTheNotification("Closing Ceremony: Closing Ceremony");
            screen = Phone.WaitFor("web: " + link);
            Assert.Contains("== Closing Ceremony [FullWebViewPage]", screen);

            CloseTheApp();
            // Called with no token; the tray line takes the generic title Notification.
            Api(null, "_standin/notifications", new { Notification = "Buses leave at eight." });
            OpenTheNotification("Notification: Buses leave at eight.");
            // Waits for the page and then separately for its label, because the list can fill in
            // after the page appears.
            screen = Phone.WaitFor("[NotificationPage]");
            Assert.Contains("label: Buses leave at eight.", Phone.WaitFor("label: Buses leave at eight."));
        }

        [Fact]
        public void SignedOutTheTappedNotificationAsksToSignInFirstAndThenOpens()
        {
            SignInAsBen();
            Api(Chen, "Chat/InsertUpdateChatDetails", new { ContactId = "102", Message = "Coffee at ten?", IsGroup = false });
            // The notification is only waited for, not opened, so it stays in the tray through the
            // sign-out.
            Phone.WaitFor("tray 1: Chen Wei: Coffee at ten?");

            // Ben signs out while the notification waits in the tray, then closes the app and taps it.
            Phone.Tap("asset/logout.png");
            Phone.Tap("YES");
            Phone.WaitFor("label: LOGIN");
            CloseTheApp();
            var screen = OpenTheNotification("Chen Wei: Coffee at ten?");
            screen = Phone.WaitFor("[LogIn]");
            // Tapped while signed out, it must open the log-in page without showing the message.
            Assert.DoesNotContain("Coffee at ten?", screen);

            // After log-in the pending notification is acted on, so the tap is remembered across
            // signing in.
            LogIn("ben@garviro.example", "Ben@123");
            screen = Phone.WaitFor("label: Coffee at ten?");
            Assert.Contains("[ConversationPage]", screen);
            Assert.Contains("label: CHEN WEI", screen);
        }

        // ------------------------------------------------------------------ 2. a notification tapped while the app runs

        [Fact]
        public void TappingANotificationWhileTheAppRunsOpensItsPage()
        {
            SignInAsBen();

            // With the app running, the comment's notification opens the post's detail page, the
            // same target as a cold start.
            Api(Asha, "Wall/InsertCommemtData", new { PostId = 1, CommentId = 0, Comment = "Can we visit one farm?" });
            var screen = OpenTheNotification("New comment on your post: Can we visit one farm?");

            screen = Phone.WaitFor("label: Can we visit one farm?");
            Assert.Contains("[DetailPage]", screen);
            Assert.Contains("label: Solar irrigation pilot results", screen);
        }

        [Fact]
        public void NotificationsWithoutAUsableIdOpenTheirFallbackPage()
        {
            SignInAsBen();

            // A cast without a numeric id: the list of casts.
            PushToBen("cast", "live", "", "Live now", "The plenary is live");
            OpenTheNotification("Live now: The plenary is live");
            Assert.Contains("[LiveCastPage]", Phone.WaitFor("label: Opening Plenary"));

            // A wall comment without a numeric comment id: the notifications list.
            PushToBen("wallcomment", "1", "", "New comment on your post", "A comment");
            OpenTheNotification("New comment on your post: A comment");
            Assert.Contains("[NotificationPage]", Phone.WaitFor("[NotificationPage]"));
            Assert.DoesNotContain("[DetailPage]", Phone.Screen);

            // A cold start from a notification without an Id: the landing page.
            CloseTheApp();
            // An empty Id on a cold start leaves the user on the landing page, still signed in.
            PushToBen("chat", "", "101", "Asha Rao", "An old message");
            OpenTheNotification("Asha Rao: An old message");
            var screen = Phone.WaitFor("[LandingPage]");
            Assert.Contains("label: Welcome Ben Okafor", Phone.WaitFor("label: Welcome Ben Okafor"));
            Assert.DoesNotContain("[ConversationPage]", screen);
        }

        /// <summary>
        /// Checks that the cold-start notification is not handled again after the app is restarted
        /// from a second notification.
        /// </summary>
        [Fact]
        public void AfterTheAppIsClosedAndStartedAgainATappedNotificationIsHandledOnce()
        {
            SignInAsBen();
            CloseTheApp();
            Api(Chen, "Chat/InsertUpdateChatDetails", new { ContactId = "102", Message = "Coffee at ten?", IsGroup = false });
            OpenTheNotification("Chen Wei: Coffee at ten?");
            Phone.WaitFor("label: Coffee at ten?");

            Api(Asha, "Wall/InsertCommemtData", new { PostId = 1, CommentId = 0, Comment = "Which farms were these?" });
            OpenTheNotification("New comment on your post: Which farms were these?");
            Phone.WaitFor("label: Which farms were these?");
            var log = File.ReadAllLines(Path.Combine(Home, ".local", "share", "appcenter.log"));
            // Assert.Single fails on zero matching lines and on two, so an open handled twice
            // shows up as a duplicate line in the log.
            Assert.Single(log, line => line.Contains("Event: Notification Opened Type=wallcomment"));
            // A single Back from the detail page reaches the home screen, so no earlier page
            // remains below it.
            Assert.Contains("(home screen: the app is closed)", Phone.Run("back"));
        }

        // ------------------------------------------------------------------ 3. a push received while the app runs

        [Fact]
        public void ADataOnlyPushReachesTheNotificationHandlerAndStaysOutOfTheTray()
        {
            SignInAsBen();
            var log = Path.Combine(Home, ".local", "share", "appcenter.log");

            PushToBen("notice", "9001", "", "Agenda updated");
            // The handler's log line is the only trace of a data-only push; the screen is then
            // checked for having no tray at all.
            Eventually(() => File.ReadAllText(log).Contains("Event: Notification Received Type=notice, Id=9001"), "the handler's record of the push");
            Assert.DoesNotContain("tray", Phone.Run("show"));

            // The same push with a notification block goes to the tray.
            PushToBen("notice", "9002", "", "Agenda updated", "Hall B moves to Hall C");
            Phone.WaitFor("tray 1: Agenda updated: Hall B moves to Hall C");
        }

        // ------------------------------------------------------------------ 4 and 6. downloads, permissions

        [Fact]
        public void ADownloadAsksForStorageThenOffersToOpenTheDownloadedFile()
        {
            Guest();
            Phone.Run("menu");
            Phone.Tap("Downloads");
            Phone.WaitFor("label: Summit Brochure");

            var screen = Phone.Tap("Summit Brochure");
            // The tap first requests write access to storage, which is granted here without any
            // setting.
            Assert.Contains("[permission] android.permission.WRITE_EXTERNAL_STORAGE: allowed", screen);
            screen = Phone.WaitFor("File is downloaded.");
            Assert.Contains("answer: Open | Cancel", screen);
            // Single fails if the file is missing or saved more than once anywhere under Home, and
            // the PDF header shows the server's bytes were written.
            var file = Directory.GetFiles(Home, "Summit-Brochure.pdf", SearchOption.AllDirectories).Single();
            Assert.StartsWith("%PDF", File.ReadAllText(file));

            screen = Phone.Run("answer Open");
            // Open hands the file on as a file URI built from its absolute path.
            Assert.Contains("[open] " + new Uri(file).AbsoluteUri, screen);
        }

        [Fact]
        public void ADeniedPermissionStopsTheDownloadAndAFailedDownloadShowsAToast()
        {
            // Added before the guest session starts, so the downloads list includes this entry,
            // whose link has no file on the server.
            Server.Store.Pdfs.Add(new JsonObject { ["Name"] = "Withdrawn Guide", ["Link"] = Server.BaseUrl + "files/withdrawn-guide.doc" });
            Guest();
            Phone.Run("menu");
            Phone.Tap("Downloads");
            Phone.WaitFor("label: Withdrawn Guide");

            Phone.Run("permissions deny");
            var screen = Phone.Tap("Summit Brochure");
            // With permissions denied, the request reports read access as denied.
            Assert.Contains("[permission] android.permission.READ_EXTERNAL_STORAGE: denied", screen);
            Phone.WaitFor("Permission is required to download the file.");
            Phone.Run("answer OK");
            // After the alert is dismissed, no copy of the file exists under Home.
            Assert.Empty(Directory.GetFiles(Home, "Summit-Brochure.pdf", SearchOption.AllDirectories));

            // Allowed now: the server has no such file, so the download fails.
            Phone.Run("permissions allow");
            Phone.Tap("Withdrawn Guide");
            screen = Phone.WaitFor("[toast] Downloading failed");
            // The failure shows only a toast, never the downloaded dialog.
            Assert.DoesNotContain("File is downloaded.", screen);
        }

        // ------------------------------------------------------------------ 5. the Back key

        [Fact]
        public void BackClosesAnOpenPopupFirstThenGoesBackAsThePageSays()
        {
            Guest();
            Phone.Tap("SPEAKERS");
            Phone.Tap("David Adebayo");
            Phone.WaitFor("== popup: SpeakerProfilePopUp");

            // Back closes the open popup first and leaves the speakers page underneath it.
            var screen = Phone.Run("back");
            Assert.DoesNotContain("popup:", screen);
            Assert.Contains("[SpeakersTabbedPage]", screen);

            screen = Phone.Run("back");
            Assert.Contains("[LandingPage]", screen);
            screen = Phone.Run("back");
            Assert.Contains("Do you want to close the app?", screen);
            // The third Back asks before closing; No keeps the app open on the landing page.
            screen = Phone.Run("answer No");
            Assert.Contains("[LandingPage]", screen);
            Assert.DoesNotContain("the app is closed", screen);
        }

        [Fact]
        public void BackWithTheDrawerOpenOnlyClosesTheDrawer()
        {
            Guest();
            Phone.Run("menu");
            Phone.Tap("Downloads");
            Assert.Contains("(drawer open)", Phone.Run("menu"));
            // With the drawer open over Downloads, Back closes only the drawer and leaves the page
            // as it was.
            var screen = Phone.Run("back");
            Assert.Contains("== Downloads [DownloadPdfListPage]", screen);
            Assert.DoesNotContain("drawer", screen);

            Phone.Run("back");
            Assert.Contains("(drawer open)", Phone.Run("menu"));
            // Back from Downloads reaches the landing page; with the drawer then open there, Back
            // closes it without asking whether to close the app.
            screen = Phone.Run("back");
            Assert.Contains("== [LandingPage]", screen);
            Assert.DoesNotContain("drawer", screen);
            Assert.DoesNotContain("Do you want to close the app?", screen);
        }

        // ------------------------------------------------------------------ 7. lists

        [Fact]
        public void ListsShowNoVerticalScrollBar()
        {
            Guest();
            Phone.Run("menu");
            Phone.Tap("Downloads");
            var screen = Phone.WaitFor("label: Summit Brochure");

            // The appended newline forces the line to end right after the row count, so the list
            // line must carry no annotation after it, and the list must hold exactly the two
            // seeded PDFs.
            Assert.Contains("list: (2 rows)\n", screen + "\n");
            Assert.DoesNotContain("scroll bar", screen);
        }
    }
}
