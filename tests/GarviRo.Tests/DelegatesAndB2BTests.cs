/*
 * Drives the phone app as delegate 101 through delegate browsing, bookmarking, meeting requests
 * and the B2B dashboard. The other delegates act directly on the server API with their own tokens,
 * to set up state or change it during a test. Each test signs in, navigates with taps and text
 * commands, then checks both the rendered screen text and the server's JSON view. The screen
 * helpers at the bottom build on Lines(), whose entries carry a line number and a row index. That
 * index counts as a list row only when it is non-negative. Taps and commands address lines by that
 * number, and meeting dates come from the server's request model instead of fixed calendar days.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarviRo.Tests
{
    /// <summary>
    /// Issue 8: delegates and B2B meetings as Asha (101) runs them on her phone. The other parties act through the
    /// server's API with their own tokens: Ben 102, Chen 103 and Dana 104 (api.md 2.4).
    /// </summary>
    public sealed class DelegatesAndB2BTests : PhoneTest
    {
        /// <summary>
        /// Tokens passed to Api for delegates 101 to 104. The first is the phone user's own, so
        /// reads with it see what the phone changed on the server.
        /// </summary>
        private const string Asha = "tok-101-asha", Ben = "tok-102-ben", Chen = "tok-103-chen", Dana = "tok-104-dana";

        // ---- jobs ----

        [Fact]
        public void DelegateListPagesSearchesFiltersAndRefreshes()
        {
            SignInAsAsha();
            Phone.Tap("DELEGATES");
            Phone.WaitFor("list: (10 rows)");
            Assert.DoesNotContain("Maria Costa", Phone.Screen);

            // The list shows ten rows at first; "more" on the list line loads the next page, which
            // brings the total to 12 and the last delegate into view.
            Phone.Run($"more {Line("list:")}");
            Phone.WaitFor("list: (12 rows)");
            Assert.Contains("Maria Costa", Phone.Screen);

            // The search matches more than names: none of the three names contains the country or
            // the sector typed.
            Type("search:", "Germany");
            Phone.WaitFor("list: (3 rows)");
            AssertNames("Dana Fischer", "Hans Becker", "Julia Meyer");
            Type("search:", "Tourism");
            Phone.WaitFor("list: (1 row)");
            AssertNames("Grace Wanjiru");

            // Refresh drops the search and returns to the first page of ten, so the single sector
            // match is gone.
            Phone.Run($"refresh {Line("list:")}");
            Phone.WaitFor("list: (10 rows)");
            Assert.DoesNotContain("Tourism", Phone.Screen);
            // The Bookmarked toggle filters to the signed-in delegate's bookmarks, two in the
            // starting store.
            Phone.Tap("Bookmarked");
            Phone.WaitFor("list: (2 rows)");
            AssertNames("Elena Souza", "Imran Khan");

            // A search with no hits shows the empty marker. The refresh that follows must clear
            // both that marker and the toggle's check mark.
            Type("search:", "zzz");
            Phone.WaitFor("No Records Found");
            Phone.Run($"refresh {Line("list:")}");
            Phone.WaitFor("list: (10 rows)");
            Assert.DoesNotContain("✓", Phone.Screen);
            Assert.DoesNotContain("No Records Found", Phone.Screen);

            // The list is the root page here: Back returns to the landing page, not out of the app.
            Phone.Run("back");
            Phone.WaitFor("[LandingPage]");
        }

        [Fact]
        public void BookmarkIconsFlipTheBookmarkTheServerKeeps()
        {
            SignInAsAsha();
            Phone.Tap("DELEGATES");
            Phone.WaitFor("Ben Okafor");

            // Row 0 is delegate 102 and row 3 is delegate 105. bookmark2.png is the unset icon and
            // bookmark3.png the set one, and each tap is checked against the server's profile flag
            // as seen by the phone user.
            TapIn(0, "bookmark2.png");
            Assert.True(FindInRow(0, "bookmark3.png") > 0);
            Assert.True((bool)Profile(Asha, 102)["IsBookmarked"]);
            TapIn(3, "bookmark3.png");
            Assert.True(FindInRow(3, "bookmark2.png") > 0);
            Assert.False((bool)Profile(Asha, 105)["IsBookmarked"]);
            // A bookmark the server never answers is reported and flips back, in the list and on the profile.
            Server.Drop = path => path.StartsWith("Delegate/BookMarkDelegate");
            TapIn(1, "bookmark2.png");
            Phone.WaitFor("Something went wrong");
            Phone.Run("answer OK");
            Assert.True(FindInRow(1, "bookmark2.png") > 0);

            Phone.Run($"row {Line("list:")} 2");
            Phone.WaitFor("[DelegateProfilePage]");
            Phone.Tap("asset/bookmark2.png");
            Phone.WaitFor("Something went wrong");
            Phone.Run("answer OK");
            Assert.Contains("asset/bookmark2.png", Phone.Screen);
            // With calls answered again, the same tap on the profile sets the bookmark of delegate
            // 104.
            Server.Drop = null;
            Phone.Tap("asset/bookmark2.png");
            Phone.WaitFor("asset/bookmark3.png");
            Assert.True((bool)Profile(Asha, 104)["IsBookmarked"]);

            Phone.Run("back");
            Phone.Tap("Bookmarked");
            Phone.WaitFor("list: (3 rows)");
            // The filtered list follows the server: 102 and 104 were added and 105 removed, and
            // the dropped tap on row 1 left no bookmark.
            AssertNames("Ben Okafor", "Dana Fischer", "Imran Khan");
        }

        [Fact]
        public void ProfileShowsItsFilledSectionsAndSendOpensTheRequestWhenAllowed()
        {
            SignInAsAsha();
            Phone.Tap("DELEGATES");
            Phone.WaitFor("Ben Okafor");
            Phone.Run($"row {Line("list:")} 0");
            Phone.WaitFor("[DelegateProfilePage]");
            Assert.Contains("Meeting scheduled on", Phone.Screen);
            Assert.Contains("label: Personal Profile", Phone.Screen);
            Assert.Contains("label: Okafor Solar builds off-grid solar pumping and mini-grids.", Phone.Screen);
            // With a meeting already scheduled, the profile shows Mail1.png, and tapping it leaves
            // the page unchanged. The Mail2.png icon further down opens the request form instead.
            Phone.Tap("asset/Mail1.png");
            Assert.Contains("[DelegateProfilePage]", Phone.Screen);

            Phone.Run("back");
            Phone.Run($"row {Line("list:")} 2");
            Phone.WaitFor("Dana Fischer");
            // Only filled sections are shown: this profile has an industry but no personal profile
            // or meeting objective.
            Assert.Contains("label: Industry/Sector", Phone.Screen);
            Assert.DoesNotContain("Personal Profile", Phone.Screen);
            Assert.DoesNotContain("Meeting Objective", Phone.Screen);
            Phone.Tap("asset/Mail2.png");
            Phone.WaitFor("[SendMeetingRequestPage]");
            Assert.Contains("Request to Dana Fischer", Phone.Screen);
        }

        [Fact]
        public void SendMeetingRequestGoesDateSlotVenueAgendaAndAwaitsTheOtherParty()
        {
            SignInAsAsha();
            OpenRequestTo(2, "Dana Fischer");
            // SEND stays disabled until date, slot and venue are all picked.
            Assert.Contains("button: SEND (disabled)", Phone.Screen);

            // With the recipient hidden on the server, the chosen day reports no slots and the
            // Time picker stays disabled.
            Api(Dana, "B2B/ChangeVisibilitySettings", new { EventId = 1, Visibility = false });
            Pick("Date", MeetingDay(1));
            Phone.WaitFor("No Allocated B2B Slots Available on this day");
            Assert.Matches(@"picker: \[Time\][^\n]*\(disabled\)", Phone.Screen);

            // Once the recipient is visible again, the first day lists four slots, and picking one
            // fills the venue list.
            Api(Dana, "B2B/ChangeVisibilitySettings", new { EventId = 1, Visibility = true });
            Pick("Date", MeetingDay(0));
            Phone.WaitFor(": Allocated B2B Slots Available on this day");
            Assert.Contains("{11:00 to 11:30 | 11:30 to 12:00 | 14:00 to 14:30 | 14:30 to 15:00}", Phone.Screen);
            Pick("Time", "11:00 to 11:30");
            Phone.WaitFor("{Table 1 | Table 2 | Table 3 | Meeting Room A}");
            Assert.Contains("button: SEND (disabled)", Phone.Screen);
            Pick("Venue", "Table 1");

            // The agenda is checked only when SEND is tapped; an empty one raises an alert and the
            // form stays.
            Phone.Tap("SEND");
            Phone.WaitFor("Meeting Agenda is required.");
            Phone.Run("answer OK");
            Type("editor", "Imaging devices for our hospitals");
            Phone.Tap("SEND");
            Phone.WaitFor("Meeting request sent successfully.");
            Phone.Run("answer OK");
            Phone.WaitFor("[DelegateProfilePage]");
            Assert.Contains("Request sent", Phone.Screen);

            // The recipient sees exactly one pending request. Its time uses a hyphen where the
            // picker used "to": "11:00 to 11:30" is stored as "11:00 - 11:30".
            var request = Assert.Single(Meetings(Dana, "Pending"));
            Assert.Equal("Asha Rao", (string)request["FullName"]);
            Assert.Equal("Imaging devices for our hospitals", (string)request["MeetingObjective"]);
            Assert.Equal("11:00 - 11:30", (string)request["PraposedTime"]);
            Assert.Equal("Table 1", (string)request["Venue"]);
        }

        [Fact]
        public void DashboardShowsMyB2BStateAndItsTilesOpenTheirPages()
        {
            // The second coordinator has no e-mail address: the card shows without one.
            Server.Store.Coordinators[1]["Email"] = null;
            // In order, the dashboard shows the user's type and visibility, then the coordinator
            // message count (12) and four status counts, each above its label. Both coordinator
            // cards follow; the second shows its phone number in place of the cleared e-mail.
            OpenDashboard();
            AssertInOrder("Delegate Type : Buyer", "Visibility : Available", "Information from Event Coordinator", "12", "Meeting Status",
                "2", "Awaiting your approval", "1", "Pending for approval", "1", "Scheduled meetings", "1", "Cancel meetings",
                "Co-ordinator 1 Details", "Priya Shah", "b2b@garviro.example", "Co-ordinator 2 Details", "Tom Mensah", "+91 98250 22222");

            // Each tile opens its page and Back returns to the dashboard. The Bookmarked tile
            // opens the list already filtered, with its check mark set.
            Phone.Tap("All Delegate List");
            Phone.WaitFor("list: (10 rows)");
            Assert.Contains("Delegates List [DelegatesPage]", Phone.Screen);
            Phone.Run("back");
            Phone.Tap("Bookmarked");
            Phone.WaitFor("list: (2 rows)");
            Assert.Contains("label: ✓", Phone.Screen);
            Phone.Run("back");
            Phone.Tap("My Schedule");
            Phone.WaitFor("Ben Okafor");
            Assert.Contains("[MySchedulePage]", Phone.Screen);
            Phone.Run("back");
            Phone.Tap("Project Proposals");
            Phone.WaitFor("[ProjectProposalsListPage]");
            Phone.Run("back");
            Phone.Tap("Information from Event Coordinator");
            Phone.WaitFor("[SmsAndEmailList]");
            Phone.Run("back");
            Phone.Tap("Change B2B Status");
            Phone.WaitFor("[VisibiltySettingsPage]");
            Phone.Run("back");

            // Download Schedule saves the PDF and offers to open it; "Open" then shows the file by
            // name.
            Phone.Tap("Download Schedule");
            Phone.WaitFor("File is downloaded.");
            Phone.Run("answer Open");
            Phone.WaitFor("MySchedule.pdf");
        }

        [Fact]
        public void EachMeetingStatusOpensItsListAndARowItsDetail()
        {
            OpenDashboard();

            // Requests received and awaiting the user offer Confirm, Cancel and Reschedule on
            // their detail page.
            OpenStatus("Awaiting your approval");
            AssertNames("Chen Wei", "Imran Khan");
            Phone.Run($"row {Line("list:")} 0");
            Phone.WaitFor("[ReceivedRequestDetailPage]");
            AssertInOrder("Chen Wei", "Meeting on", "Venue", "Table 2", "Meeting Objective", "Jute and cotton packaging supply", "CONFIRM", "CANCEL", "RESCHEDULE");
            Phone.Run("back");
            Phone.Run("back");

            // A pending request the user sent offers only Cancel.
            OpenStatus("Pending for approval");
            AssertNames("Elena Souza");
            Phone.Run($"row {Line("list:")} 0");
            Phone.WaitFor("Cold storage at the logistics park");
            Assert.Contains("button: CANCEL", Phone.Screen);
            Assert.DoesNotContain("CONFIRM", Phone.Screen);
            Assert.DoesNotContain("RESCHEDULE", Phone.Screen);
            Phone.Run("back");
            Phone.Run("back");

            OpenStatus("Scheduled meetings");
            AssertNames("Ben Okafor");
            Phone.Run("back");

            // A cancelled meeting offers only Reschedule.
            OpenStatus("Cancel meetings");
            AssertNames("Femi Adeyemi");
            Phone.Run($"row {Line("list:")} 0");
            Phone.WaitFor("Already meeting Ben Okafor on solar.");
            Assert.Contains("button: RESCHEDULE", Phone.Screen);
            Assert.DoesNotContain("CANCEL", Phone.Screen);
        }

        [Fact]
        public void ConfirmAndCancelShowOnBothSidesAndMoveTheCounts()
        {
            OpenDashboard();
            OpenStatus("Awaiting your approval");
            // acceptTick.png opens the shared confirm/cancel page in accept mode, which asks for
            // no reason.
            TapIn(0, "acceptTick.png");
            Phone.WaitFor("Accept meeting request [CancelMeetingRequestPage]");
            Assert.DoesNotContain("Reason", Phone.Screen);
            Phone.Tap("SEND");
            Phone.WaitFor("Your meeting request has been confirmed.");
            Phone.Run("answer OK");
            Phone.WaitFor("Meeting Status");
            // Confirming moves one request from awaiting (2→1) to scheduled (1→2). The sender then
            // lists it as accepted.
            Assert.Equal(("1", "2"), (Count("Awaiting your approval"), Count("Scheduled meetings")));
            Assert.Equal("Asha Rao", (string)Assert.Single(Meetings(Chen, "Accepted"))["FullName"]);

            OpenStatus("Scheduled meetings");
            // Cancelling needs a reason: an empty one only raises an alert, and the typed reason
            // then reaches the other side.
            TapIn(0, "rejectcross.png");
            Phone.WaitFor("Cancel meeting request [CancelMeetingRequestPage]");
            Phone.Tap("SEND");
            Phone.WaitFor("Please fill the reason.");
            Phone.Run("answer Ok");
            Type("editor", "Flight moved");
            Phone.Tap("SEND");
            Phone.WaitFor("Your meeting request has been cancelled.");
            Phone.Run("answer OK");
            Phone.WaitFor("Meeting Status");
            // Scheduled drops 2→1 and cancelled rises 1→2, and the other party's rejected meeting
            // carries the typed reason.
            Assert.Equal(("1", "2"), (Count("Scheduled meetings"), Count("Cancel meetings")));
            Assert.Equal("Flight moved", (string)Assert.Single(Meetings(Ben, "Rejected"))["Reason"]);

            // Chen cancels the confirmed meeting on his side.
            var meeting = Assert.Single(Meetings(Chen, "Accepted"));
            Assert.True((bool)Api(Chen, "B2B/SaveMeetingStatus", new { EventId = 1, MeetingReqId = (int)meeting["Meeting_req_id"], Status = "Cancel", Reason = "Stock sold out" }));
            // Refreshing the dashboard re-reads the counts: scheduled 1→0 and cancelled 2→3. The
            // new cancelled row shows the other party's reason.
            Phone.Run($"refresh {Line("Meeting Status")}");
            Phone.WaitFor("Meeting Status");
            Assert.Equal(("0", "3"), (Count("Scheduled meetings"), Count("Cancel meetings")));
            OpenStatus("Cancel meetings");
            Phone.Run($"row {Line("list:")} {RowOf("Chen Wei")}");
            Phone.WaitFor("Stock sold out");
        }

        [Fact]
        public void RescheduleSendsANewRequestToTheOriginalSender()
        {
            OpenDashboard();
            OpenStatus("Awaiting your approval");
            // reschedule.png opens the request form addressed back to the sender of that request.
            TapIn(0, "reschedule.png");
            Phone.WaitFor("[SendMeetingRequestPage]");
            AssertInOrder("New meeting request being generated to the original sender", "Request to Chen Wei");
            Pick("Date", MeetingDay(1));
            Pick("Time", "10:00 to 10:30");
            Pick("Venue", "Table 3");
            Type("editor", "Packaging samples");
            Phone.Tap("SEND");
            Phone.WaitFor("Meeting request rescheduled successfully.");
            Phone.Run("answer OK");
            Phone.WaitFor("Meeting Status");
            // The request leaves awaiting (2→1) and becomes a new pending request sent by the user
            // (1→2). On the sender's side, the old one is marked rejected with the reason
            // "Rescheduled".
            Assert.Equal(("1", "2"), (Count("Awaiting your approval"), Count("Pending for approval")));

            var fresh = Assert.Single(Meetings(Chen, "Pending"));
            Assert.Equal(("Asha Rao", "Packaging samples", "10:00 - 10:30"), ((string)fresh["FullName"], (string)fresh["MeetingObjective"], (string)fresh["PraposedTime"]));
            Assert.Equal("Rescheduled", (string)Assert.Single(Meetings(Chen, "Rejected"))["Reason"]);

            // A cancelled meeting's detail page also leads to the same form through RESCHEDULE.
            OpenStatus("Cancel meetings");
            Phone.Run($"row {Line("list:")} {RowOf("Femi Adeyemi")}");
            Phone.WaitFor("[ReceivedRequestDetailPage]");
            Phone.Tap("RESCHEDULE");
            Phone.WaitFor("[SendMeetingRequestPage]");
            AssertInOrder("New meeting request being generated to the original sender", "Request to Femi Adeyemi");
        }

        [Fact]
        public void MyScheduleShowsTheConfirmedMeetingsOfEachDayAndDownloadsThePdf()
        {
            // Asha asks Dana for the second day and Dana confirms.
            var sent = Api(Asha, "B2B/SaveB2BMeeting", Request(104, 1, 7, 3, "Hospital tenders"));
            // The server's message becomes the assert text, so a refused setup is reported here
            // rather than as a later screen mismatch.
            Assert.True((bool)sent["ReturnStatus"], (string)sent["Message"]);
            // Status "Confirm" from the recipient turns the pending request into an accepted
            // meeting.
            Assert.True((bool)Api(Dana, "B2B/SaveMeetingStatus", new { EventId = 1, MeetingReqId = (int)Assert.Single(Meetings(Dana, "Pending"))["Meeting_req_id"], Status = "Confirm", Reason = "" }));

            SignInAsAsha();
            // My Schedule opens with a tab per meeting day. The first day shows only its confirmed
            // meeting, with time, company and venue.
            Phone.Run("menu");
            Phone.Tap("My Schedule");
            Phone.WaitFor("Ben Okafor");
            AssertInOrder(MeetingDay(0), MeetingDay(1), "10:00 - 10:30", "Ben Okafor", "Okafor Solar Ltd", "Table 1");
            Assert.DoesNotContain("Dana Fischer", Phone.Screen);
            // Tapping the second day replaces the list with that day's meetings.
            Phone.Tap(MeetingDay(1));
            Phone.WaitFor("Dana Fischer");
            AssertInOrder("10:00 - 10:30", "Dana Fischer", "Becker MedTech GmbH", "Table 3");
            Assert.DoesNotContain("Ben Okafor", Phone.Screen);

            Phone.Tap("DOWNLAOD DETAILED PROGRAMME");
            Phone.WaitFor("File is downloaded.");
            Phone.Run("answer Open");
            Phone.WaitFor("MySchedule.pdf");

            // Both meetings are called off by the other parties.
            foreach (var token in new[] { Ben, Dana })
                Assert.True((bool)Api(token, "B2B/SaveMeetingStatus", new { EventId = 1, MeetingReqId = (int)Assert.Single(Meetings(token, "Accepted"))["Meeting_req_id"], Status = "Cancel", Reason = "Cannot come" }));
            // With both meetings cancelled, a refresh empties the schedule and hides the download
            // button.
            Phone.Run($"refresh {Line("list:")}");
            Phone.WaitFor("No Records Found");
            Assert.DoesNotContain("DOWNLAOD", Phone.Screen);
        }

        [Fact]
        public void ChangeB2BStatusSavesNotAvailableAndTheDashboardShowsIt()
        {
            OpenDashboard();
            Phone.Tap("Change B2B Status");
            // The status page starts unticked because the user is available.
            Phone.WaitFor("I am not available for B2B meeting.");
            Assert.DoesNotContain("✓", Phone.Screen);
            Phone.Tap("I am not available for B2B meeting.");
            Phone.WaitFor("label: ✓");
            Phone.Tap("SAVE");
            Phone.WaitFor("Visibility : Not Available");
            // Read through another delegate's token, the user's profile carries the saved
            // not-available flag.
            var me = Profile(Dana, 101);
            Assert.True((bool)me["IsNotAvailableForMeeting"]);
            Assert.False((bool)me["IsSendedRequest"]);

            // Tapping the ticked option clears it, and saving restores Available on the dashboard.
            Phone.Tap("Change B2B Status");
            Phone.WaitFor("label: ✓");
            Phone.Tap("I am not available for B2B meeting.");
            Phone.Tap("SAVE");
            Phone.WaitFor("Visibility : Available");
        }

        [Fact]
        public void CoordinatorMessagesPageAndARowOpensTheWholeMessage()
        {
            OpenDashboard();
            Phone.Tap("Information from Event Coordinator");
            Phone.WaitFor("list: (12 rows)");
            // All twelve messages are listed, and these three must appear in this order.
            AssertInOrder("B2B desk opens at 9:00", "Confirm your meetings", "Welcome to the B2B programme");
            // Row 1 opens a popup naming the poster and holding the full text, so that text
            // appears twice, in the list and in the popup. Close removes the popup.
            Phone.Run($"row {Line("list:")} 1");
            Phone.WaitFor("Posted by : Tom Mensah");
            Assert.Equal(2, Regex.Matches(Phone.Screen, "Please confirm or cancel pending requests before the event starts.").Count);
            Phone.Tap("Close");
            Assert.DoesNotContain("Posted by", Phone.Screen);
        }

        // ---- rules and error paths ----

        [Fact]
        public void RequestFormRelocksOnANewDateAndStaysOpenWhenTheServerRefuses()
        {
            SignInAsAsha();
            Phone.Tap("DELEGATES");
            Phone.WaitFor("Ben Okafor");
            // Mail1.png in the list does nothing, as on the profile, while Mail2.png on row 2
            // opens the form directly.
            TapIn(0, "Mail1.png");
            Assert.Contains("[DelegatesPage]", Phone.Screen);
            TapIn(2, "Mail2.png");
            Phone.WaitFor("Request to Dana Fischer");

            Pick("Date", MeetingDay(0));
            Pick("Time", "11:00 to 11:30");
            Pick("Venue", "Table 1");
            // Appending a newline lets the check tell an enabled "SEND" line from "SEND
            // (disabled)".
            Assert.Contains("button: SEND\n", Phone.Screen + "\n");
            // A new date reloads that day's slots and clears the chosen slot, so the Venue picker
            // and SEND lock again.
            Pick("Date", MeetingDay(1));
            Phone.WaitFor("{10:00 to 10:30 | 11:30 to 12:00 | 14:00 to 14:30 | 14:30 to 15:00}");
            Assert.Matches(@"picker: \[Venue\][^\n]*\(disabled\)", Phone.Screen);
            Assert.Contains("button: SEND (disabled)", Phone.Screen);

            Pick("Time", "11:30 to 12:00");
            Pick("Venue", "Table 2");
            Type("editor", "Hospital tenders");
            // Dana asks Asha first, so Asha's request is refused.
            var sent = Api(Dana, "B2B/SaveB2BMeeting", Request(101, 1, 12, 4, "Distribution in Germany"));
            Assert.True((bool)sent["ReturnStatus"], (string)sent["Message"]);
            // The server's refusal is shown as an alert, and the form stays open.
            Phone.Tap("SEND");
            Phone.WaitFor("A meeting request with this delegate is already open.");
            Phone.Run("answer OK");
            Assert.Contains("[SendMeetingRequestPage]", Phone.Screen);
        }

        [Fact]
        public void ConfirmIsOfferedOnlyForAFreeVenueAndFailsOnceWithdrawn()
        {
            OpenDashboard();
            OpenStatus("Awaiting your approval");
            // A request whose venue is taken shows a notice on its row instead of the accept icon;
            // FindInRow gives 0 when the text is absent.
            var imran = RowOf("Imran Khan");
            Assert.Equal(0, FindInRow(imran, "acceptTick.png"));
            Assert.True(FindInRow(imran, "The selected venue is no longer available for this slot. Please reschedule.") > 0);
            // Its detail page shows the same notice and no CONFIRM.
            Phone.Run($"row {Line("list:")} {imran}");
            Phone.WaitFor("[ReceivedRequestDetailPage]");
            Assert.Contains("The selected venue is no longer available for this slot. Please reschedule.", Phone.Screen);
            Assert.DoesNotContain("CONFIRM", Phone.Screen);
            Phone.Run("back");

            // Chen withdraws while Asha looks at his request.
            var request = Assert.Single(Meetings(Chen, "SentRequest"));
            Assert.True((bool)Api(Chen, "B2B/SaveMeetingStatus", new { EventId = 1, MeetingReqId = (int)request["Meeting_req_id"], Status = "Cancel", Reason = "Plans changed" }));
            // The phone still lists the withdrawn request. Confirming it fails with an alert and
            // leaves the confirm page open.
            TapIn(RowOf("Chen Wei"), "acceptTick.png");
            Phone.WaitFor("[CancelMeetingRequestPage]");
            Phone.Tap("SEND");
            Phone.WaitFor("Somthing went wrong.");
            Phone.Run("answer OK");
            Assert.Contains("[CancelMeetingRequestPage]", Phone.Screen);
        }

        [Fact]
        public void BookmarkedModeRefreshesBackToBookmarksAndUnavailableDelegatesOfferNoSend()
        {
            // Delegate 103 turns unavailable, so his row offers no send icon.
            Api(Chen, "B2B/ChangeVisibilitySettings", new { EventId = 1, Visibility = false });
            OpenDashboard();
            Phone.Tap("Bookmarked");
            Phone.WaitFor("list: (2 rows)");
            // A second tap on Bookmarked turns the filter off and shows the full first page.
            Phone.Tap("Bookmarked");
            Phone.WaitFor("list: (10 rows)");
            var chen = RowOf("Chen Wei");
            Assert.Equal(0, FindInRow(chen, "Mail"));
            Assert.True(FindInRow(RowOf("Ben Okafor"), "Mail") > 0);

            // Refresh here returns to the bookmarked list with the tick set, not to the unfiltered
            // page.
            Phone.Run($"refresh {Line("list:")}");
            Phone.WaitFor("list: (2 rows)");
            Assert.Contains("label: ✓", Phone.Screen);
            AssertNames("Elena Souza", "Imran Khan");
        }

        // ---- helpers ----

        private void SignInAsAsha() => SignIn("asha@garviro.example", "Asha@123");

        /// <summary>
        /// Signs in and opens the B2B dashboard, waiting for its status header so callers can read
        /// the counts at once.
        /// </summary>
        private void OpenDashboard()
        {
            SignInAsAsha();
            Phone.Tap("B2B MEETINGS");
            Phone.WaitFor("Meeting Status");
        }

        /// <summary>
        /// Waits for the status title together with the page marker, which tells the list page
        /// apart from the dashboard tile of the same text.
        /// </summary>
        private void OpenStatus(string status)
        {
            Phone.Tap(status);
            Phone.WaitFor($"{status} [ReceivedRequestPage]");
        }

        /// <summary>Opens the request form from the profile of the delegate in row <paramref name="row"/>.</summary>
        private void OpenRequestTo(int row, string name)
        {
            // Waits for the name so the list has loaded before its row is opened; the profile's
            // Mail2.png then opens the form.
            Phone.Tap("DELEGATES");
            Phone.WaitFor(name);
            Phone.Run($"row {Line("list:")} {row}");
            Phone.WaitFor("[DelegateProfilePage]");
            Phone.Tap("asset/Mail2.png");
            Phone.WaitFor($"Request to {name}");
        }

        /// <summary>
        /// Finds the picker by its bracketed name and chooses the item by text. For example,
        /// Pick("Time", "11:00 to 11:30") runs "pick" with the line Line finds for "[Time]" and
        /// then "11:00 to 11:30".
        /// </summary>
        private void Pick(string picker, string item) => Phone.Run($"pick {Line("[" + picker + "]")} {item}");

        private void TapIn(int row, string text)
        {
            var line = FindInRow(row, text);
            Assert.True(line > 0, $"row {row} shows no '{text}':\n{Phone.Screen}");
            Phone.Run($"tap {line}");
        }

        /// <summary>Number of the first line of list row <paramref name="row"/> showing <paramref name="text"/>, 0 if none.</summary>
        private int FindInRow(int row, string text) => Lines().FirstOrDefault(l => l.Text.Contains(text) && l.Row == row).Number;

        /// <summary>
        /// Skips lines outside list rows (Row &lt; 0) so a header with the same text cannot match.
        /// The Number check also catches FirstOrDefault's default entry, whose number is 0.
        /// </summary>
        private int RowOf(string text)
        {
            var line = Lines().FirstOrDefault(l => l.Text.Contains(text) && l.Row >= 0);
            Assert.True(line.Number > 0, $"no row shows '{text}':\n{Phone.Screen}");
            return line.Row;
        }

        /// <summary>The dashboard's count shown above a meeting status.</summary>
        private string Count(string status)
        {
            // The count is the label line just above the status label. i > 0 makes sure such a
            // line exists, so a status on the first line fails the assert instead of reading index
            // -1.
            var lines = Lines();
            var i = lines.FindIndex(l => l.Text == "label: " + status);
            Assert.True(i > 0, $"no status '{status}':\n{Phone.Screen}");
            // For example, "label: 2" above "label: Awaiting your approval" yields "2".
            return lines[i - 1].Text.Replace("label: ", "");
        }

        /// <summary>
        /// Each text must equal a whole line once its lowercase prefix, such as "label: " or
        /// "button: ", is stripped. Each search starts after the previous match, so a repeated text
        /// needs a repeated line.
        /// </summary>
        private void AssertInOrder(params string[] texts)
        {
            var lines = Lines();
            var at = 0;
            foreach (var text in texts)
            {
                var i = lines.FindIndex(at, l => Regex.Replace(l.Text, "^[a-z]+: ", "") == text);
                Assert.True(i >= 0, $"'{text}' not shown (in order):\n{Phone.Screen}");
                at = i + 1;
            }
        }

        /// <summary>The rows of the list show exactly these delegates, in this order.</summary>
        private void AssertNames(params string[] names)
        {
            // Only lines equal to "label: " plus a known name count, so names inside other text,
            // such as a company or an objective, are ignored.
            var known = new[] { "Ben Okafor", "Chen Wei", "Dana Fischer", "Elena Souza", "Femi Adeyemi", "Grace Wanjiru", "Hans Becker", "Imran Khan", "Julia Meyer", "Kofi Boateng", "Lin Zhao", "Maria Costa" };
            // Substring(7) drops the seven-character "label: " prefix, and Assert.Equal then
            // checks both order and count.
            var shown = Lines().Where(l => l.Row >= 0 && known.Any(k => l.Text == "label: " + k)).Select(l => l.Text.Substring(7)).ToArray();
            Assert.Equal(names, shown);
        }

        /// <summary>A meeting day as the date picker shows it.</summary>
        private string MeetingDay(int i) => DayDate(i).ToString("dd MMMM yyyy", CultureInfo.InvariantCulture);

        /// <summary>
        /// Reads the i-th meeting date from the server's request model on each call, so the tests
        /// follow whatever dates the server offers.
        /// </summary>
        private DateTime DayDate(int i) => (DateTime)Api(Asha, "B2B/GetMeetingRequestModel?EventId=1")["MeetingRequestDates"][i]["Date"];

        /// <summary>
        /// Builds the SaveB2BMeeting body for a new, non-reschedule request to regId. Slot and
        /// venue are given as the server's ids, and the date is taken from meeting day "day".
        /// </summary>
        private object Request(int regId, int day, long slotId, long venueId, string agenda) => new
        {
            IsReschedule = false, EventId = 1, UserName = "", RegId = regId, MeetingDate = DayDate(day), MeetingAgenda = agenda,
            SlotId = slotId, VenueId = venueId, RequestDate = DateTime.Today, MeetingId = 0,
        };

        /// <summary>
        /// Meetings of the given status as the token's delegate sees them; the tests use Pending,
        /// Accepted, Rejected and SentRequest.
        /// </summary>
        private JArray Meetings(string token, string status) => (JArray)Api(token, $"B2B/GetMeetingList?EventId=1&StatusType={status}")["BaseDelegateModel"];

        /// <summary>
        /// The profile of regId as the token's delegate sees it, including that viewer's bookmark
        /// flag.
        /// </summary>
        private JToken Profile(string token, int regId) => Api(token, $"Delegate/GetDelegateProfile?EventId=1&RegId={regId}");
    }
}
