/*
 * Walks a guest through the event's information pages, opened from landing tiles or from the
 * drawer. It checks the server's content, search, paging, refresh, and the phone actions each page
 * triggers: dialer, mail, browser, map and opening a downloaded file. Tile and Menu open a page
 * and return the screen only once a given marker appears, so later asserts run against a loaded
 * page. Many steps tap by screen line, computed with Line on the current screen, because the
 * target is an image, a row or a line next to a label. Server.Drop is set to a path predicate to
 * keep the contact data from loading for one visit.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GarviRo.Tests
{
    /// <summary>The event's information pages (issue 7), opened as a guest from the landing tiles or the drawer.</summary>
    public sealed class InfoPagesTests : PhoneTest
    {
        /// <summary>Opens a landing tile (signed out) and waits for what the page shows once loaded.</summary>
        private string Tile(string tile, string loaded)
        {
            Phone.Tap(tile);
            return Phone.WaitFor(loaded);
        }

        /// <summary>
        /// Same as Tile but through the drawer: menu opens it, the item is tapped, then the marker
        /// is awaited.
        /// </summary>
        private string Menu(string item, string loaded)
        {
            Phone.Run("menu");
            Phone.Tap(item);
            return Phone.WaitFor(loaded);
        }

        [Fact]
        public void NotificationsLoadPageByPageSearchClearRefreshAndShowTheFullText()
        {
            Guest();

            // Twelve notifications, newest first: the list fetches ten a page until the screen is full.
            var screen = Tile("NOTIFICATIONS", "list: (12 rows)");
            // Twelve rows mean more than one page of ten was fetched; the first row holds the
            // newest notice and the last row the oldest.
            Assert.Matches(@"row 0:\n +\d+ +label: Please carry a photo ID to the venue.\n", screen);
            Assert.Matches(@"row 11:\n +\d+ +label: Welcome to the GarviRo Global Business Summit app.\n", screen);

            // Search ignores case: "venue" matches a notice containing "Venue".
            Type("search: [Search]", "venue");
            screen = Phone.WaitFor("list: (2 rows)");
            Assert.Contains("label: Please carry a photo ID to the venue.", screen);
            Assert.Contains("label: Hotel shuttle timings are on the Venue page.", screen);

            // Taps the second row of the list whose line Line finds; the message popup repeats the
            // text, so it appears twice, once in the list and once in the popup.
            screen = Phone.Run($"row {Line("list:")} 1");
            Assert.Contains("label: Message", screen);
            Assert.Equal(2, Regex.Matches(screen, "label: Hotel shuttle timings are on the Venue page.").Count);
            screen = Phone.Tap("OK");
            Assert.DoesNotContain("label: Message", screen);

            Type("search: [Search]", "no such notice");
            screen = Phone.WaitFor("label: No Records Found");
            // No match leaves zero rows and shows the empty label.
            Assert.Contains("list: (0 rows)", screen);

            // Clearing the search restores the list; pulling it down reloads it whatever the search bar holds.
            Type("search: [Search]", "");
            screen = Phone.WaitFor("list: (12 rows)");
            Assert.DoesNotContain("No Records Found", screen);
            Type("search: [Search]", "shuttle");
            Phone.WaitFor("list: (1 row)");
            // The refresh runs with "shuttle" still in the search bar, yet brings back all twelve
            // rows.
            Phone.Run($"refresh {Line("list:")}");
            Phone.WaitFor("list: (12 rows)");
        }

        [Fact]
        public void ContactUsShowsTheOrganiserAndMembersAndOpensDialerMailBrowserAndTheMemberPopup()
        {
            Guest();
            // With the details not loaded, their places open nothing; the next visit loads them.
            Server.Drop = path => path.StartsWith("Common/GetContactData");
            Phone.Tap("CONTACT US");
            // Taps the line right after each icon, where the number or address would be, and
            // expects no phone action.
            Assert.DoesNotContain("phone: [", Phone.Run($"tap {Line("image: asset/Redmobile.png") + 1}"));
            Assert.DoesNotContain("phone: [", Phone.Run($"tap {Line("image: asset/Mobile.png") + 1}"));
            Assert.DoesNotContain("phone: [", Phone.Run($"tap {Line("image: asset/Email.png") + 1}"));
            // Dropping is switched off and the page is left through the home icon, so the next
            // visit fetches the details again.
            Server.Drop = null;
            Phone.Tap("Home1.png");
            var screen = Tile("CONTACT US", "label: GarviRo Summit Secretariat");
            Assert.Contains("label: Garvi Convention Centre, Sector 17, Gandhinagar 382017, India", screen);
            Assert.Contains("label: Priya Shah", screen);
            Assert.Contains("label: Rahul Desai", screen);

            Assert.Contains("phone: [dialer] +91 79 2325 0000", Phone.Tap("+91 79 2325 0000"));
            Assert.Contains("phone: [dialer] +91 98250 00000", Phone.Tap("+91 98250 00000"));
            Assert.Contains("phone: [mail] to info@garviro.example", Phone.Tap("info@garviro.example"));
            // The social link has no label of its own, so it is tapped on the line that holds its
            // URL.
            Assert.Contains($"phone: [browser] {Server.BaseUrl}files/linkedin.html", Phone.Run($"tap {Line("/files/linkedin.html")}"));

            // A member's card opens the popup with that member's mobile and e-mail.
            screen = Phone.Tap("Priya Shah");
            // Tapping a member's card opens a popup with a Close label; dialing from it also
            // closes the popup.
            Assert.Contains("label: Close", screen);
            Assert.Contains("phone: [dialer] +91 98250 11111", Phone.Tap("+91 98250 11111"));
            Assert.DoesNotContain("label: Close", Phone.Screen);
            Phone.Tap("Rahul Desai");
            Assert.Contains("phone: [mail] to media@garviro.example", Phone.Run($"tap {Line("label: media@garviro.example", -1)}"));
            // Tapping the member again reopens the popup, which Close then dismisses.
            Phone.Tap("Rahul Desai");
            Assert.DoesNotContain("label: Close", Phone.Tap("Close"));
        }

        [Fact]
        public void FeedbackSignedOutChecksTheAddressKnowsEarlierFeedbackAndAsksNewVisitorsWhoTheyAre()
        {
            Guest();
            var screen = Menu("Feedback", "entry: [Type your Email]");
            // The SUBMIT line is found once and reused, because the form keeps its layout through
            // both validation failures.
            int submit = Line("label: SUBMIT");
            Assert.Contains("Please enter email.", Phone.Run($"tap {submit}"));
            Phone.Run("answer OK");
            Type("entry: [Type your Email]", "dana@garviro");
            // An address without a top-level domain is invalid; each alert needs OK before the
            // next step.
            Assert.Contains("Email is invalid.", Phone.Run($"tap {submit}"));
            Phone.Run("answer OK");

            // A known e-mail: no identity fields, the earlier feedback to edit.
            Type("entry: [Type your Email]", "dana@garviro.in");
            Phone.Run($"tap {submit}");
            // A known address skips the identity fields and loads its earlier feedback into the
            // editor.
            screen = Phone.WaitFor("editor: [Write your review.] Please add a map of the halls.");
            Assert.DoesNotContain("entry: [Name]", screen);
            Assert.DoesNotContain("entry: [Type your Email]", screen);

            // The popup's Back goes home.
            Phone.Tap("Home1.png");
            screen = Menu("Feedback", "entry: [Type your Email]");
            Phone.Tap("Back");
            Phone.WaitFor("[LandingPage]");

            // A new e-mail: who they are is asked for, and feedback is required.
            Menu("Feedback", "entry: [Type your Email]");
            Type("entry: [Type your Email]", "nia@mail.com");
            Phone.Run($"tap {Line("label: SUBMIT")}");
            // A new address reopens the form with it filled into Email and the review editor
            // empty; the appended newline shows nothing follows the placeholder.
            screen = Phone.WaitFor("entry: [Email] nia@mail.com");
            Assert.Contains("entry: [Name]", screen);
            Assert.Contains("editor: [Write your review.]\n", screen + "\n");
            Type("entry: [Name]", "Nia Kim");
            // An address whose top-level domain has four letters is valid too.
            Type("entry: [Email]", "nia@mail.info");
            // All missing fields come in one alert, in this order; no message about the
            // four-letter domain appears.
            Assert.Contains("Please enter designation. Please enter company. Please enter feedback.", Phone.Tap("SUBMIT"));
            Phone.Run("answer OK");
            // The address is set back, so the feedback is stored under the address looked up at
            // the end.
            Type("entry: [Email]", "nia@mail.com");
            Type("entry: [Designation]", "Buyer");
            Type("entry: [Company]", "Kim Foods");
            // With the identity fields filled, only the feedback is still required.
            Assert.Contains("Please enter feedback.", Phone.Tap("SUBMIT"));
            Phone.Run("answer OK");
            Type("editor: [Write your review.]", "More coffee breaks please.");
            Phone.Tap("SUBMIT");
            Phone.WaitFor("Thanks for your feedback.");
            Phone.Run("answer OK");
            Phone.WaitFor("[LandingPage]");

            // The address is known now, with its feedback.
            Menu("Feedback", "entry: [Type your Email]");
            Type("entry: [Type your Email]", "nia@mail.com");
            Phone.Run($"tap {Line("label: SUBMIT")}");
            screen = Phone.WaitFor("editor: [Write your review.] More coffee breaks please.");
            Assert.DoesNotContain("entry: [Name]", screen);
        }

        [Fact]
        public void FeedbackSignedInUsesThePersonsOwnEmail()
        {
            SignIn("ben@garviro.example", "Ben@123", "label: Welcome Ben Okafor");

            // Signed in, the form skips the email step and shows the person's earlier review in
            // the editor straight away.
            var screen = Menu("Feedback", "editor: [Write your review.] Great app, the B2B scheduler saved me hours.");
            Assert.DoesNotContain("entry: [Type your Email]", screen);
            Assert.DoesNotContain("entry: [Name]", screen);
            Type("editor: [Write your review.]", "The scheduler is great.");
            Phone.Tap("SUBMIT");
            Phone.WaitFor("Thanks for your feedback.");
            Phone.Run("answer OK");
            Phone.WaitFor("[LandingPage]");
            // Reopening shows the submitted text in place of the earlier review.
            Menu("Feedback", "editor: [Write your review.] The scheduler is great.");
        }

        [Fact]
        public void AboutVenueAndSponsorsShowTheServersContentAndTheVenueOpensMapAndDialer()
        {
            Guest();
            var screen = Tile("ABOUT THE EVENT", "label: GarviRo Global Business Summit");
            Assert.Contains("/files/about-banner.jpg", screen);
            Assert.Contains("label: Garvi Convention Centre, Gandhinagar", screen);
            Assert.Contains("label: The GarviRo Global Business Summit brings together governments, investors and companies from sixty countries.", screen);

            Phone.Tap("Home1.png");
            screen = Tile("VENUE", "label: +91 79 2325 0000");
            Assert.Contains("/files/venue.jpg", screen);
            Assert.Contains("/files/venue-map.png", screen);
            // The address line and the map image both open the same coordinates.
            Assert.Contains("phone: [map] 23.2156, 72.6369", Phone.Tap("Garvi Convention Centre Sector 17"));
            Assert.Contains("phone: [dialer] +91 79 2325 0000", Phone.Tap("+91 79 2325 0000"));
            Assert.Contains("phone: [map] 23.2156, 72.6369", Phone.Run($"tap {Line("/files/venue-map.png")}"));

            Phone.Tap("Home1.png");
            screen = Tile("SPONSORS", "label: Gold Partners");
            Assert.Contains("label: Platinum Partners", screen);
            Assert.Contains("/files/sponsor-bg-1.jpg", screen);
            Assert.Contains("/files/sponsor-p1.png", screen);
            // The wait for the second gold logo allows 20 seconds for the slide to change.
            Assert.Contains("/files/sponsor-g1.png", screen);
            // Each category shows its next logo every SlidTime seconds.
            Phone.WaitFor("/files/sponsor-g2.png", 20);
        }

        [Fact]
        public void ExhibitorsListTheHallsAndARowOpensItsCornerPage()
        {
            Guest();
            var screen = Tile("EXHIBITORS", "label: Hall 3 - Textiles and Healthcare");
            Assert.Contains("list: (3 rows)", screen);
            Assert.Contains("image: asset/Exhibitor.png", screen);

            // Taps the second hall (index 1), which opens that hall's corner page as a web page;
            // Back returns to the exhibitor list.
            screen = Phone.Run($"row {Line("list:")} 1");
            Assert.Contains("== Hall 2 - Energy [ExhibitorCornerPage]", screen);
            Assert.Contains("/files/exhibitor-2.html]", screen);
            Assert.Contains("[ExhibitPage]", Phone.Run("back"));
        }

        [Fact]
        public void FocusSectorCardsShowTheServersTitlesAndOnlyClickableOnesOpenTheirLink()
        {
            Guest();
            var screen = Tile("FOCUS SECTORS", "label: Healthcare");
            Assert.Contains("label: Agriculture", screen);
            Assert.Contains("label: Renewable Energy", screen);
            Assert.Contains("label: Textiles", screen);
            Assert.Contains("/files/focus-1.jpg", screen);

            Assert.Contains("/files/focus-agriculture.html", Phone.Tap("Agriculture"));
            // Only cards with a link open the browser; Textiles has none, so tapping it does
            // nothing.
            Assert.DoesNotContain("phone: [browser]", Phone.Tap("Textiles"));
            Assert.Contains("/files/focus-healthcare.html", Phone.Tap("Healthcare"));
        }

        [Fact]
        public void DownloadsListThePdfsAndARowDownloadsItsFile()
        {
            Guest();
            var screen = Menu("Downloads", "label: Delegate Guide");
            Assert.Contains("label: Summit Brochure", screen);

            Phone.Tap("Summit Brochure");
            Phone.WaitFor("File is downloaded.");
            screen = Phone.Run("answer Open");
            // Opening reports a file URI that ends in the saved file's name.
            Assert.Contains("phone: [open] file://", screen);
            Assert.Contains("/Summit-Brochure.pdf", screen);
        }

        [Fact]
        public void PhotoGalleryAndSocialMediaPageAsTheyScrollAndAPostOpensItsLink()
        {
            Guest();
            var screen = Tile("PHOTO GALLERY", "list: (10 rows)");
            Assert.Contains("/files/photo-01-thumb.jpg", screen);
            Assert.DoesNotContain("/files/photo-11-thumb.jpg", screen);
            // The first load holds ten rows; more fetches the next page, which holds the last two.
            Phone.Run($"more {Line("list:")}");
            Assert.Contains("/files/photo-12-thumb.jpg", Phone.WaitFor("list: (12 rows)"));

            Phone.Tap("Home1.png");
            screen = Tile("SOCIAL MEDIA", "list: (10 rows)");
            Assert.Contains("label: Countdown begins", screen);
            Assert.Contains("label: One week to the summit!", screen);
            Phone.Run($"more {Line("list:")}");
            Phone.WaitFor("list: (12 rows)");
            Assert.Contains("/files/social-7.html", Phone.Tap("Exhibitor list"));
            // Refresh drops the extra page and reloads only the first ten rows.
            Phone.Run($"refresh {Line("list:")}");
            Phone.WaitFor("list: (10 rows)");
        }

        [Fact]
        public void SpeakersGroupBySessionPageSearchAndOpenTheProfilePopup()
        {
            Guest();
            var screen = Tile("SPEAKERS", "list: (10 rows)");
            // The session heads its first speaker's row only.
            Assert.Matches(@"row 0:\n +\d+ +label: Opening Plenary\n", screen);
            Assert.Matches(@"row 4:\n +\d+ +label: Renewable Energy Forum\n", screen);
            Assert.Single(Regex.Matches(screen, "label: Opening Plenary"));
            Phone.Run($"more {Line("list:")}");
            screen = Phone.WaitFor("list: (12 rows)");
            Assert.Contains("label: Paulo Lima", screen);
            Assert.Single(Regex.Matches(screen, "label: Textiles and Apparel Session"));

            // A search by speaker name still shows the session heading on the one remaining row.
            Type("search: [Search]", "Chen");
            screen = Phone.WaitFor("list: (1 row)");
            Assert.Contains("label: Textiles and Apparel Session", screen);
            Assert.Contains("label: Chen Wei", screen);

            screen = Phone.Tap("Chen Wei");
            Assert.Contains("== popup: SpeakerProfilePopUp", screen);
            Assert.Contains("label: Company Name : Wei Textiles Co.", screen);
            // The profile's description is shown as HTML in a web view.
            Assert.Contains("web: (html) Technical fabrics exporter.", screen);
            Assert.DoesNotContain("SpeakerProfilePopUp", Phone.Tap("Close"));

            Type("search: [Search]", "nobody");
            Phone.WaitFor("label: No Records Found");
            Type("search: [Search]", "");
            // Clearing the search returns to the first page of ten, not the twelve rows loaded
            // before.
            screen = Phone.WaitFor("list: (10 rows)");
            Assert.Contains("label: David Adebayo", screen);
        }

        [Fact]
        public void LayoutMediaRegistrationAndComingSoonPagesShowTheirImageOrWebPage()
        {
            Guest();
            // Each drawer item opens its own page: an inline image in a web view, two fixed web
            // addresses, and a static image.
            Assert.Contains("web: (html)  [image data:image/png]", Menu("Venue Layout", "[LayoutPage]"));
            Assert.Contains("web: https://www.socialwall.example/app-social-wall/", Menu("Media", "[MediaPage]"));
            Assert.Contains("web: http://staging.eventhost.example/visitor-registration-2019.php", Menu("Visitor Registration", "[VisitorRegistrationPage]"));
            Assert.Contains("image: http://api.example/Documents/CommingSoon.jpg", Menu("Partners", "[CommingSoonPage]"));
        }

        [Fact]
        public void LogInsSignUpOpensTheRegisterPageWhoseButtonsComeFromTheServer()
        {
            OpenLogIn();
            Phone.WaitFor("button: REGISTER");
            Phone.Tap("REGISTER");
            var screen = Phone.WaitFor("button: REGISTER AS VISITOR");
            Assert.Contains("== Register Now [RegisterPage]", screen);
            Assert.Contains("button: REGISTER AS DELEGATE", screen);

            // One button only redirects, the other only tells.
            Assert.Contains("/files/delegate-registration.html", Phone.Tap("REGISTER AS DELEGATE"));
            screen = Phone.Tap("REGISTER AS VISITOR");
            Assert.Contains("Visitor registration opens at the venue counters.", screen);
            Assert.DoesNotContain("phone: [browser]", Phone.Run("answer OK"));
            Assert.Contains("[LogIn]", Phone.Run("back"));
        }
    }
}
