using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GarviRo.Server;
using Xunit;

namespace GarviRo.Tests
{
    /// <summary>
    /// Issue 11: the programme (menu), the project proposals (B2B dashboard tile) and the project opportunities (menu).
    /// </summary>
    public sealed class ProgrammeAndProjectsTests : PhoneTest
    {
        [Fact]
        public void ProgrammeShowsTheDaysTheirSessionsAndDescriptionsAndRefreshesADay()
        {
            OpenProgramme();
            Assert.DoesNotContain("Renewable Energy Forum", Phone.Screen);

            // Tapping row 0 of the four-row programme list shows its description; the second
            // identical command hides it again.
            Phone.Run($"row {Line("list: (4 rows)")} 0");
            Assert.Contains("label: Welcome address and keynote on global trade.", Phone.Screen);
            Phone.Run($"row {Line("list: (4 rows)")} 0");
            Assert.DoesNotContain("Welcome address and keynote", Phone.Screen);

            // The strip reads weekday, date for each day: the third label is the second day.
            var secondDay = Lines().Where(l => l.Text.StartsWith("label: ")).ElementAt(2).Number;
            // The second day is found by position among label lines, not by its date text, so the
            // seed's dates can change without breaking the test.
            Phone.Run($"tap {secondDay}");
            Phone.WaitFor("label: Renewable Energy Forum");
            Assert.DoesNotContain("Opening Plenary", Phone.Screen);

            // The organisers move a session of the second day; pulling that day's list down shows it.
            var programme = (JsonArray)Store.GetType().GetField("Programme").GetValue(Store);
            // The node is edited in place in the server's JsonArray, so the server's next answer
            // carries the new title; seeing it after the refresh proves that the day's sessions
            // are fetched again rather than kept.
            programme.Single(d => (int)d["Day"] == 1)["Sessions"][0]["Title"] = "Renewable Energy Forum (Hall 5)";
            Phone.Run($"refresh {Line("list: (4 rows)")}");
            Phone.WaitFor("label: Renewable Energy Forum (Hall 5)");
            Assert.Contains("label: Textiles and Apparel Session", Phone.Screen);
        }

        [Fact]
        public void DetailedProgrammeDownloads()
        {
            OpenProgramme();

            // The tap matches the button's text exactly as the app prints it.
            Phone.Tap("DOWNLAOD DETAILED PROGRAMME");
            Phone.WaitFor("File is downloaded.");
            // The path comes from the alert's Open answer and must exist on disk.
            Assert.EndsWith("Programme.pdf", OpenDownloadedFile());
        }

        [Fact]
        public void FinalScheduleLinkOpensInTheBrowserInsteadOfTheProgramme()
        {
            Guest();
            Phone.WaitFor("PROGRAMME");

            // A link that is no URL is reported, and the programme opens as usual.
            SetStore("FinalScheduleLink", "coming soon");
            // Three link values are tried: plain text and a relative path both bring up the alert,
            // and the programme still opens; only an absolute URL opens the browser.
            Phone.Tap("PROGRAMME");
            Phone.WaitFor("Link is not valid.");
            Phone.Run("answer OK");
            Phone.WaitFor("Opening Plenary");
            SetStore("FinalScheduleLink", "/files/final-schedule.pdf");
            // Going back to the landing page makes the next PROGRAMME tap read the link that was
            // just set.
            Phone.Run("back");
            Phone.WaitFor("[LandingPage]");
            Phone.Tap("PROGRAMME");
            Phone.WaitFor("Link is not valid.");
            Phone.Run("answer OK");

            // BaseUrl is joined directly with "files/…", so it must end with a slash, as Api's URL
            // joining also needs.
            SetStore("FinalScheduleLink", Server.BaseUrl + "files/final-schedule.pdf");
            Phone.Run("back");
            Phone.WaitFor("[LandingPage]");
            Phone.Tap("PROGRAMME");
            Phone.WaitFor("[browser] " + Server.BaseUrl + "files/final-schedule.pdf");
            // With a valid link, the programme page must not open as well.
            Assert.DoesNotContain("[ProgramScheduleListPage]", Phone.Screen);
        }

        [Fact]
        public void ProjectProposalsListDetailsAndAttachmentDownload()
        {
            SignInAsAsha();
            Phone.Tap("B2B MEETINGS");
            Phone.WaitFor("Project Proposals");
            Phone.Tap("Project Proposals");
            Phone.WaitFor("label: Rural telemedicine hubs");
            // Three proposals are listed.
            Assert.Contains("list: (3 rows)", Phone.Screen);

            // Row 1 opens the details of the second proposal, whose sectors and attachments are
            // checked below.
            Phone.Run($"row {Line("list: (3 rows)")} 1");
            Phone.WaitFor("label: A common effluent treatment plant for a textile park.");
            Assert.Contains("label: Textiles & Apparel, Infrastructure", Phone.Screen);
            Assert.Contains("label: site-plan.png", Phone.Screen);

            // Tapping an attachment's file name downloads that file.
            Phone.Tap("effluent-plant.pdf");
            Phone.WaitFor("File is downloaded.");
            Assert.EndsWith("effluent-plant.pdf", OpenDownloadedFile());
        }

        [Fact]
        public void SectorSummaryCountsExpandAndOpenTheProjectsOfASector()
        {
            OpenProjectOpportunities();
            Assert.Contains("tab: Sector Summary *", Phone.Screen);
            // The project count is printed on the line just above the sector name in the same row,
            // so row 1 reads 2 above Healthcare.
            Assert.Equal("label: 2", TextAt(InRow(1, "label: Healthcare") - 1));

            // The Add image expands the row with its details and the Minus image collapses it.
            Phone.Run($"tap {InRow(1, "image: asset/Add.png")}");
            Assert.Contains("label: No. of Projects 2", Phone.Screen);
            Assert.Contains("label: Country Germany", Phone.Screen);
            Phone.Run($"tap {InRow(1, "image: asset/Minus.png")}");
            Assert.DoesNotContain("No. of Projects", Phone.Screen);

            // Tapping a sector name switches to the Projects tab, filtered to that sector.
            Phone.Tap("Healthcare");
            Phone.WaitFor("Total Projects (2)");
            Assert.Contains("tab: Projects *", Phone.Screen);
            // The chosen sector is shown two lines below the country filter's label.
            Assert.Equal("label: Healthcare", TextAt(Line("label: Select country") + 2));
            Assert.Contains("label: Diagnostic imaging centre network.", Phone.Screen);

            // Once the project list has shown, a second sector still reloads it.
            Phone.Tap("Sector Summary");
            Phone.WaitFor("tab: Sector Summary *");
            Phone.Tap("Infrastructure");
            Phone.WaitFor("Total Projects (4)");
            Assert.Equal("label: Infrastructure", TextAt(Line("label: Select country") + 2));

            // When the tabs cannot be had, the page stops its spinner and says so.
            Restart();
            Phone.WaitFor("label: Welcome Asha Rao");
            Server.Drop = path => path.StartsWith("ProjectOpportunity/GetProjectOpportunitieData");
            Phone.Tap("PROJECT OPPORTUNITIES");
            // The message must show with no busy indicator left on the screen.
            Assert.DoesNotContain("busy", Phone.WaitFor("Something went wrong."));
        }

        [Fact]
        public void ProjectListPagesAndFiltersByCountryAndSector()
        {
            OpenProjectList();
            // The list shows 10 rows at first; "more" loads the remaining 6.
            Assert.Contains("list: (10 rows)", Phone.Screen);
            Phone.Run($"more {Line("list: (10 rows)")}");
            Phone.WaitFor("list: (16 rows)");
            // Grace Wanjiru (Kenya) is not available for meetings: her projects offer no request.
            Assert.Contains("label: Eco-lodge circuit in the Rift Valley.", Phone.Screen);
            // FindInRow returns 0 when the row has no Mail image, so row 11 offers no request.
            Assert.Equal(0, FindInRow(11, "image: asset/Mail"));

            Phone.Tap("Select country");
            // The popup's lines come after the DOWNLOAD button, so the lookups below search only
            // past that line and do not hit the page behind it.
            var popup = Line("button: DOWNLOAD");
            Phone.Run($"tap {LineOf("label: Search", popup)}");
            var search = LineOf("entry: [Search]", popup);
            // A search that matches nothing shows the empty message; "CHI" narrows the countries
            // to one row.
            Phone.Run($"type {search} xyz");
            Assert.Contains("label: No record found.", Phone.Screen);
            Phone.Run($"type {search} CHI");
            Assert.Contains("list: (1 row)", Phone.Screen);
            Phone.Run($"row {LineOf("list: (1 row)", popup)} 0");
            Phone.WaitFor("Total Projects (2)");
            Assert.Contains("label: Factory automation software rollout.", Phone.Screen);

            Phone.Tap("Select sector");
            // The sector popup's check box sits on the line just before its label.
            Phone.Run($"toggle {BoxBefore("label: Information Technology", Line("button: DOWNLOAD"))}");
            Phone.Tap("OK");
            Phone.WaitFor("Total Projects (1)");
            Assert.Contains("label: Factory automation software rollout.", Phone.Screen);
            Assert.DoesNotContain("Technical textiles weaving line.", Phone.Screen);

            // The country's cross clears that filter and keeps the sector.
            Phone.Run($"tap {Line("image: asset/BlackCross.png")}");
            Phone.WaitFor("Total Projects (3)");
            Assert.Contains("label: Select country", Phone.Screen);
            Assert.Contains("label: Cloud platform for clinic chains.", Phone.Screen);

            // Pulling the list down clears every filter.
            Phone.Run($"refresh {Line("list: (3 rows)")}");
            Phone.WaitFor("Total Projects (16)");
            Assert.Contains("label: Select sector", Phone.Screen);

            // With the network broken, pulling it down shows no projects instead of crashing.
            Server.Drop = path => path.StartsWith("ProjectOpportunity/GetProjectOpportunitieData");
            // The list is back to its first page of 10 rows after the earlier refresh.
            Phone.Run($"refresh {Line("list: (10 rows)")}");
            Phone.WaitFor("No Records Found");
        }

        [Fact]
        public void DownloadSendsTheTickedProjectsOrAllButTheUntickedOnes()
        {
            OpenProjectList();

            // With nothing ticked, DOWNLOAD only brings up the alert.
            Phone.Tap("DOWNLOAD");
            Phone.WaitFor("Please select at least 1 item");
            Phone.Run("answer ok");

            // Select all under a country filter sends that country's projects only.
            Phone.Tap("Select country");
            // Row 1 of the popup's six-country list filters the projects to two.
            Phone.Run($"row {LineOf("list: (6 rows)", Line("button: DOWNLOAD"))} 1");
            Phone.WaitFor("Total Projects (2)");
            // The first check box on the screen is taken as Select All; with a country filter it
            // must tick that country's projects only.
            Phone.Run($"toggle {Line("checkbox:")}");
            Phone.Tap("DOWNLOAD");
            Phone.WaitFor("File is downloaded.");
            // ProjectsIn sorts the IDs it finds, so the order in the file does not matter.
            Assert.Equal(new[] { "PRJ-005", "PRJ-006" }, ProjectsIn(OpenDownloadedFile()));
            Phone.Run($"tap {Line("image: asset/BlackCross.png")}");
            Phone.WaitFor("Total Projects (16)");
            Phone.WaitFor("list: (10 rows)");

            // Row 0 is PRJ-009 (Brazil), row 2 PRJ-005 (China).
            Phone.Run($"toggle {InRow(0, "checkbox:")}");
            Phone.Run($"toggle {InRow(2, "checkbox:")}");
            Phone.Tap("DOWNLOAD");
            Phone.WaitFor("File is downloaded.");
            Assert.Equal(new[] { "PRJ-005", "PRJ-009" }, ProjectsIn(OpenDownloadedFile()));

            // Both rows are unticked before Select All, so the next download starts from a clean
            // selection.
            Phone.Run($"toggle {InRow(0, "checkbox:")}");
            Phone.Run($"toggle {InRow(2, "checkbox:")}");
            Phone.Run($"toggle {Line("checkbox:")}");
            Assert.Equal("checkbox: [x]", TextAt(InRow(9, "checkbox:")));
            // Unticking one row clears the Select All box while the other rows stay ticked.
            Phone.Run($"toggle {InRow(0, "checkbox:")}");
            Assert.Equal("checkbox: [ ]", TextAt(Line("label: Select All") + 1));
            // Rows loaded after Select All arrive ticked too, so row 15 reads [x].
            Phone.Run($"more {Line("list: (10 rows)")}");
            Phone.WaitFor("list: (16 rows)");
            Assert.Equal("checkbox: [x]", TextAt(InRow(15, "checkbox:")));
            Phone.Tap("DOWNLOAD");
            Phone.WaitFor("File is downloaded.");
            var all = ProjectsIn(OpenDownloadedFile());
            // All 16 projects less the one unticked row gives 15, and the unticked PRJ-009 is left
            // out.
            Assert.Equal(15, all.Length);
            Assert.DoesNotContain("PRJ-009", all);
        }

        [Fact]
        public void ProjectDetailsShowTheContactWhomOneBookmarksAndAsksForAMeeting()
        {
            OpenProjectList();

            // Row 4: PRJ-007, contact Hans Becker (Germany), not bookmarked, open to a request.
            Phone.Run($"tap {InRow(4, "label: Read More")}");
            Phone.WaitFor("[ProjectsDetailsPage]");
            Assert.Contains("label: Diagnostic imaging centre network.", Phone.Screen);
            Assert.Contains("label: Hans Becker", Phone.Screen);
            Assert.Contains("label: Becker MedTech GmbH", Phone.Screen);
            Assert.Contains("label: +49 151 1010 8108", Phone.Screen);
            Phone.Run("back");
            // Row 8: PRJ-002, contact Imran Khan, whose mobile is hidden.
            Phone.Run($"tap {InRow(8, "label: Read More")}");
            Phone.WaitFor("label: Imran Khan");
            // The contact's mobile number must not be printed when it is hidden.
            Assert.DoesNotContain("+91 98220 10109", Phone.Screen);
            Phone.Run("back");

            // Bookmark Hans Becker, drop Elena Souza (row 0), and see the server's answer after a refresh.
            Phone.Run($"tap {InRow(4, "image: asset/bookmark2.png")}");
            Phone.WaitFor(_ => FindInRow(4, "image: asset/bookmark3.png") > 0, "row 4 bookmarked");
            Phone.Run($"tap {InRow(0, "image: asset/bookmark3.png")}");
            Phone.WaitFor(_ => FindInRow(0, "image: asset/bookmark2.png") > 0, "row 0 not bookmarked");

            // A contact with a request already open (row 0) cannot be asked again.
            Phone.Run($"tap {InRow(0, "image: asset/Mail2.png")}");
            Assert.Contains("[ProjectOpportunitiesTab/ProjectsPage]", Phone.Screen);

            Phone.Run($"tap {InRow(4, "image: asset/Mail1.png")}");
            Phone.WaitFor("label: Request to Hans Becker");
            // Each picker's choices load from the server, so PickFirst waits for them before
            // picking.
            PickFirst("[Date]");
            PickFirst("[Time]");
            PickFirst("[Venue]");
            Phone.Run($"type {Line("editor")} Imaging centre partnership");
            Phone.Tap("SEND");
            Phone.WaitFor("Meeting request sent successfully.");
            Phone.Run("answer OK");
            Phone.WaitFor("[ProjectOpportunitiesTab/ProjectsPage]");

            // The refresh reads the list from the server again, so the bookmark and request states
            // below are what the server stored.
            Phone.Run($"refresh {Line("list: (10 rows)")}");
            Phone.WaitFor(_ => FindInRow(4, "label: Request sent") > 0, "row 4 reading 'Request sent'");
            Phone.WaitFor("list: (10 rows)");
            Assert.Equal("image: asset/bookmark3.png", TextAt(InRow(4, "image: asset/bookmark")));
            Assert.Equal("image: asset/bookmark2.png", TextAt(InRow(0, "image: asset/bookmark")));
            Assert.Equal("label: Request sent", TextAt(InRow(4, "label: Request")));
            Assert.Equal("image: asset/Mail2.png", TextAt(InRow(4, "image: asset/Mail")));
        }

        private void OpenProgramme()
        {
            Guest();
            Phone.WaitFor("PROGRAMME");
            Phone.Tap("PROGRAMME");
            Phone.WaitFor("label: Opening Plenary");
        }

        /// <summary>
        /// The welcome text is awaited instead of the landing page's marker.
        /// </summary>
        private void SignInAsAsha() => SignIn("asha@garviro.example", "Asha@123", "Welcome Asha Rao");

        private void OpenProjectOpportunities()
        {
            SignInAsAsha();
            Phone.Tap("PROJECT OPPORTUNITIES");
            Phone.WaitFor("tab: Projects");
            // Waiting for a sector label as well as the tab ensures the sector summary has loaded.
            Phone.WaitFor("label: Tourism");
        }

        private void OpenProjectList()
        {
            OpenProjectOpportunities();
            Phone.Tap("Projects");
            Phone.WaitFor("Total Projects (16)");
            // The count and the first page of rows can arrive separately, so both are awaited.
            Phone.WaitFor("list: (10 rows)");
        }

        /// <summary>Opens the file the phone has just downloaded (the download's alert is open) and returns its path.</summary>
        private string OpenDownloadedFile()
        {
            Phone.Run("answer Open");
            var opened = Regex.Match(Phone.Screen, @"\[open\] file://(\S+)");
            Assert.True(opened.Success, Phone.Screen);
            Assert.True(File.Exists(opened.Groups[1].Value), opened.Groups[1].Value);
            return opened.Groups[1].Value;
        }

        /// <summary>
        /// The file is read as text and every PRJ-number in it is collected, sorted by the default
        /// string order.
        /// </summary>
        private static string[] ProjectsIn(string pdf) =>
            Regex.Matches(File.ReadAllText(pdf), @"PRJ-\d+").Select(m => m.Value).OrderBy(x => x).ToArray();

        /// <summary>Waits for the picker's choices to load, then picks the first.</summary>
        private void PickFirst(string picker)
        {
            Match options = null;
            // The picker's line lists its choices after a brace; the pattern takes the text up to
            // the first "|" or "}", e.g. "{Mon | Tue}" gives "Mon" after trimming. The lambda
            // stores the match for the pick command.
            Phone.WaitFor(_ => (options = Regex.Match(TextAt(Line("picker: " + picker)), @"\{([^|}]+)")).Success, picker + " choices");
            Phone.Run($"pick {Line("picker: " + picker)} {options.Groups[1].Value.Trim()}");
        }

        /// <summary>
        /// Store is a nonpublic instance field of ServerHost, read again by reflection on each use.
        /// </summary>
        private object Store => typeof(ServerHost).GetField("Store", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Server);

        /// <summary>Sets a value of the server's seed data, as the organisers change it in their back office.</summary>
        private void SetStore(string field, object value) => Store.GetType().GetField(field).SetValue(Store, value);

        /// <summary>The number of the first screen line after line <paramref name="after"/> that contains the text.</summary>
        private int LineOf(string text, int after)
        {
            // With no match, FirstOrDefault yields a tuple whose Number is 0, which the assertion
            // rejects.
            var line = Lines().FirstOrDefault(l => l.Number > after && l.Text.Contains(text));
            Assert.True(line.Number > 0, $"no line after {after} reads '{text}':\n{Phone.Screen}");
            return line.Number;
        }

        /// <summary>The text of screen line <paramref name="number"/>.</summary>
        private string TextAt(int number) => Lines().Single(l => l.Number == number).Text;

        /// <summary>The check box just before the first line after <paramref name="after"/> reading the label.</summary>
        private int BoxBefore(string label, int after)
        {
            // The check box is taken to be the line numbered one less than the label's.
            var number = LineOf(label, after) - 1;
            Assert.StartsWith("checkbox:", TextAt(number));
            return number;
        }

        /// <summary>The number of the first line of row <paramref name="row"/> (of the first list) that contains the text.</summary>
        private int InRow(int row, string text)
        {
            // FindInRow's 0 means the row has no such line.
            var number = FindInRow(row, text);
            Assert.True(number > 0, $"row {row} has no line reading '{text}':\n{Phone.Screen}");
            return number;
        }

        /// <summary>As InRow, or 0 when the row has no such line.</summary>
        private int FindInRow(int row, string text)
        {
            // The raw screen is split here because Lines drops the "row N:" headers that bound
            // each row.
            var raw = Phone.Screen.Split('\n');
            // The first matching header is used, so a second list with the same row number is
            // never reached.
            var start = Array.FindIndex(raw, l => l.Trim() == $"row {row}:");
            Assert.True(start >= 0, $"no row {row}:\n{Phone.Screen}");
            // The row's lines run until the next row header; the slice is then parsed with Lines,
            // and Number is 0 when nothing in it matches.
            var rowLines = raw.Skip(start + 1).TakeWhile(l => !l.Trim().StartsWith("row "));
            return Lines(string.Join("\n", rowLines)).FirstOrDefault(l => l.Text.Contains(text)).Number;
        }
    }
}
