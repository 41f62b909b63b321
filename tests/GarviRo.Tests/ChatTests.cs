using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarviRo.Tests
{
    /// <summary>
    /// Chat (issue 9), signed in as Asha Rao (101). Ben Okafor (102) and Chen Wei (103) act through the server's API.
    /// </summary>
    public sealed class ChatTests : PhoneTest
    {
        /// <summary>
        /// Tokens the server's API takes for persons 102, 103 and 101, so those people can act or
        /// be read without going through the phone.
        /// </summary>
        private const string Ben = "tok-102-ben", Chen = "tok-103-chen", Asha = "tok-101-asha";

        // A 1x1 PNG, what the gallery or the camera returns.
        private static readonly byte[] Picture = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        // ------------------------------------------------------------------ helpers (reading the screen, waiting)

        /// <summary>The rows of the first list on the screen, each as its printed lines.</summary>
        private static List<string> Rows(string screen)
        {
            // Takes everything from the first "list: (" header to the end of the screen; with no
            // list on screen IndexOf gives -1 and Substring throws, so callers must wait for a
            // list first.
            var list = screen.Substring(screen.IndexOf("list: (", StringComparison.Ordinal));
            // Splitting on each "row N:" header line leaves the list header as piece 0, which
            // Skip(1) drops; each row keeps its lines up to the next header, and the last row runs
            // to the end of the screen, so text printed after the list counts as part of it.
            return Regex.Split(list, @"^ +row \d+:$", RegexOptions.Multiline).Skip(1).ToList();
        }

        /// <summary>The first label of each row: the name on a conversation or contact row.</summary>
        private static List<string> RowNames(string screen) =>
            Rows(screen).Select(r => Regex.Match(r, @"label: (.*)$", RegexOptions.Multiline).Groups[1].Value).ToList();

        /// <summary>
        /// The newline after the name makes the label match exactly, so a name does not also match
        /// a longer label that starts with it; First throws when no row carries that label.
        /// </summary>
        private static string RowOf(string screen, string name) => Rows(screen).First(r => r.Contains("label: " + name + "\n"));

        /// <summary>
        /// Overwrites site.png under Home with the picture on every call and gives its path for the
        /// "file" phone command, which is run before each gallery, camera or file pick.
        /// </summary>
        private string PictureFile()
        {
            var path = Path.Combine(Home, "site.png");
            File.WriteAllBytes(path, Picture);
            return path;
        }

        /// <summary>Signs in as Asha on the LogIn page and opens Messages from the menu.</summary>
        private string OpenMessages()
        {
            SignIn("asha@garviro.example", "Asha@123", "label: Welcome Asha Rao");
            Phone.Run("menu");
            Phone.Tap("Messages");
            // The group's row appears only once the conversation list has loaded, so callers get a
            // screen with the list on it.
            return Phone.WaitFor("label: Buyers Circle");
        }

        /// <summary>
        /// Reads page 1 of one conversation as the token's owner; key is the other person's id as a
        /// string, or a group id with group set.
        /// </summary>
        private JToken Messages(string token, string key, bool group = false) =>
            Api(token, "Chat/GetChatDetailData", new { PageIndex = 1, ToContactId = key, IsGroup = group })["ChatDetail"];

        /// <summary>
        /// Sends text as the token's owner to a person id or, with group set, to a group id.
        /// </summary>
        private JToken Say(string token, string to, string text, bool group = false) =>
            Api(token, "Chat/InsertUpdateChatDetails", new { ContactId = to, Message = text, IsGroup = group });

        /// <summary>
        /// The token owner's conversation row whose ChatFromPerson equals name, searched on page 1
        /// only; First throws if it is not there.
        /// </summary>
        private JToken Conversation(string token, string name) =>
            Api(token, "Chat/GetChatData", new { PageIndex = 1 }).First(c => (string)c["ChatFromPerson"] == name);

        /// <summary>
        /// The server's stored state for one person's conversation, keyed like Messages: a person
        /// id such as "102" or a group id such as "G1"; the tests read its Unread and MuteUntil.
        /// </summary>
        private GarviRo.Server.ChatState State(int person, string key) => Server.Store.Peek(person, key);

        // ------------------------------------------------------------------ the jobs

        [Fact]
        public void TheConversationListShowsPinnedFirstUnreadCountsAndLastMessagesAndFollowsAnArrivingMessage()
        {
            var screen = OpenMessages();
            // The pinned conversation leads; the reordering after the next message shows that the
            // unpinned rows follow by their latest message.
            Assert.Equal(new[] { "Ben Okafor", "Buyers Circle", "Chen Wei" }, RowNames(screen));
            var ben = RowOf(screen, "Ben Okafor");
            Assert.Contains("image: asset/Pinned.png", ben);
            Assert.Contains("label: Shall we have dinner?", ben);
            // The newline after the digit keeps a count such as 20 from matching, so this row's
            // unread count is exactly 2.
            Assert.Contains("label: 2\n", ben);
            // soundUnmute.png marks a muted conversation, as the mute steps of the pin test
            // confirm; this group starts muted.
            Assert.Contains("image: asset/soundUnmute.png", RowOf(screen, "Buyers Circle"));
            Assert.DoesNotContain("Pinned.png", RowOf(screen, "Chen Wei"));

            // Chen writes while the list is open: his row shows it, with one unread, above the older group.
            Say(Chen, "101", "Are you at the stand?");
            // Waited for rather than asserted at once, since the list changes only when the
            // message reaches the phone.
            screen = Phone.WaitFor("label: Are you at the stand?");
            Assert.Equal(new[] { "Ben Okafor", "Chen Wei", "Buyers Circle" }, RowNames(screen));
            Assert.Contains("label: 1\n", RowOf(screen, "Chen Wei"));
            // The message also lands in the phone's tray, as its first entry, while the list is
            // open.
            Phone.WaitFor("tray 1: Chen Wei: Are you at the stand?");
        }

        [Fact]
        public void OpeningAConversationLoadsItsPagesAndSentTextReachesThePeerWithAPush()
        {
            OpenMessages();
            Phone.Tap("Ben Okafor");
            // Both pages: the newest twenty, then the older ones above them.
            var screen = Phone.WaitFor("label: Hello Ben, Asha here from Rao Agro Exports.");
            // Counts the one-to-one messages between 101 and 102 in the server store, in both
            // directions, leaving out every group message.
            int total = Server.Store.Messages.Count(m => m.Group == null && (m.From == 101 && m.To == 102 || m.From == 102 && m.To == 101));
            // More than twenty means the conversation spans two pages, so the list's row count
            // equal to the total proves the older page was loaded too.
            Assert.True(total > 20);
            Assert.Contains($"list: ({total} rows)", screen);
            Assert.Contains("label: BEN OKAFOR", screen);
            // Rows run oldest first: the pair's first message at the top and the latest at the
            // bottom.
            Assert.Equal("Hello Ben, Asha here from Rao Agro Exports.", RowNames(screen).First());
            Assert.Equal("Shall we have dinner?", RowNames(screen).Last());
            // Opening the conversation clears 101's unread count for 102 on the server; Eventually
            // waits for that instead of checking once.
            Eventually(() => State(101, "102").Unread == 0, "Asha's unread count for Ben cleared");

            // The peer's unread count before sending, so the check for one more below holds
            // whatever the starting count was.
            int unread = (int)Conversation(Ben, "Asha Rao")["TotalUnRead"];
            Type("editor: [Type Message]", "Eight o'clock at the hotel?");
            screen = Phone.Tap("SEND");
            Assert.Equal("Eight o'clock at the hotel?", RowNames(screen).Last());
            // The editor line ends right after its placeholder, so the text was emptied once sent.
            Assert.Contains("editor: [Type Message]\n", screen);

            // Waits until the server holds the message for 102 before the last one is read.
            Eventually(() => Messages(Ben, "101").Any(m => (string)m["Message"] == "Eight o'clock at the hotel?"), "the message");
            var received = Messages(Ben, "101").Last();
            Assert.Equal("Eight o'clock at the hotel?", (string)received["Message"]);
            Assert.Equal("Receive", (string)received["MessageType"]);
            Assert.Equal(unread + 1, (int)Conversation(Ben, "Asha Rao")["TotalUnRead"]);
            // Single requires exactly one push addressed to 102 among those the server returns.
            var push = Api(null, "_standin/pushes?after=0").Single(p => (int?)p["ToPersonId"] == 102);
            Assert.Equal("chat", (string)push["Data"]["Type"]);
            // For a one-to-one chat the push's GroupId carries the sender's id, 101.
            Assert.Equal("101", (string)push["Data"]["GroupId"]);
            Assert.Equal("Asha Rao", (string)push["Notification"]["Title"]);
            Assert.Equal("Eight o'clock at the hotel?", (string)push["Notification"]["Body"]);

            Phone.Run("back");
            // Back on the list, the row shows the sent text as its last message and, below, no
            // longer the unread count of 2 cleared by opening it.
            var ben = RowOf(Phone.WaitFor("label: Eight o'clock at the hotel?"), "Ben Okafor");
            Assert.Contains("label: Eight o'clock at the hotel?", ben);
            Assert.DoesNotContain("label: 2\n", ben);
        }

        [Fact]
        public void APhotoFromTheGalleryOrCameraAndADocumentAreSentShownAndOpened()
        {
            OpenMessages();
            Phone.Tap("Chen Wei");
            Phone.WaitFor("editor: [Type Message]");
            // Row count before sending, the base for the rows + 1 and rows + 2 checks that follow.
            int rows = Rows(Phone.Screen).Count;

            // A cancelled pick sends nothing.
            Phone.Run("file");
            // Running file with no path is what makes the next pick come back empty, so the tap
            // leaves the conversation as it was.
            Assert.Equal(rows, Rows(Phone.Tap("asset/Gallery.png")).Count);

            // With the picture set up, the gallery pick opens the caption page before anything is
            // sent.
            Phone.Run("file " + PictureFile());
            Phone.Tap("asset/Gallery.png");
            Phone.WaitFor("[MediaDetailPage]");
            Type("editor", "Our stand");
            Phone.Tap("SEND");
            // The bubble shows the picture with the loading image until the upload ends.
            var screen = Phone.WaitFor(s => s.Contains("[ConversationPage]") && Rows(s).Count == rows + 1 && !Rows(s).Last().Contains("loadingnew.gif"), "the sent photo");
            // The new bubble carries both the picture and its caption.
            Assert.Contains("image: (picture)", Rows(screen).Last());
            Assert.Contains("label: Our stand", Rows(screen).Last());

            // 103 receives it with type ReceiveMedia; the wait comes before the last message is
            // read.
            Eventually(() => Messages(Chen, "101").Any(m => (string)m["MessageType"] == "ReceiveMedia"), "the photo");
            var photo = Messages(Chen, "101").Last();
            Assert.Equal("Our stand", (string)photo["Message"]);
            // Downloads the stored file from MediaSourceLink and compares it byte for byte with
            // the picked picture, so the upload kept it intact.
            using (var http = new HttpClient())
                Assert.Equal(Picture, http.GetByteArrayAsync((string)photo["MediaSourceLink"]).Result);

            // Tapping the bubble opens the media page read-only: the caption shows, but there is
            // no SEND button.
            screen = Phone.Tap("(picture)");
            Assert.Contains("[MediaDetailPage]", screen);
            Assert.Contains("label: Our stand", screen);
            Assert.DoesNotContain("button: SEND", screen);
            Phone.Run("back");

            Phone.Run("file " + PictureFile());
            Phone.Tap("asset/camera.png");
            Phone.WaitFor("[MediaDetailPage]");
            Phone.Tap("SEND");
            // Both photos look alike, so a predicate is waited on: a second new row whose loading
            // image has gone.
            Phone.WaitFor(s => Rows(s).Count == rows + 2 && !Rows(s).Last().Contains("loadingnew.gif"), "the camera's photo");
            // Exactly two media messages reached 103, which also shows the cancelled pick sent
            // nothing.
            Assert.Equal(2, Messages(Chen, "101").Count(m => (string)m["MessageType"] == "ReceiveMedia"));

            var document = Path.Combine(Home, "price-list.pdf");
            // A bare PDF header is enough content for a document pick.
            File.WriteAllText(document, "%PDF-1.1\n");
            Phone.Run("file " + document);
            Phone.Tap("asset/attachment.png");
            // A document goes out at once, with no caption page, and shows as a doc.png row named
            // after the file.
            screen = Phone.WaitFor("image: doc.png");
            Assert.Contains("label: price-list.pdf", Rows(screen).Last());
            var sent = Messages(Chen, "101").Last();
            Assert.Equal("ReceivceAttachment", (string)sent["MessageType"]);
            Assert.Equal("price-list.pdf", (string)sent["AttachmentName"]);
            // Tapping the document row hands its AttachmentLink to the phone's browser.
            Assert.Contains("phone: [browser] " + (string)sent["AttachmentLink"], Phone.Tap("price-list.pdf"));
        }

        [Fact]
        public void AMessageForTheOpenConversationAppearsAtOnceAndOthersGoToTheTray()
        {
            OpenMessages();
            Phone.Tap("Chen Wei");
            // Waiting for the editor makes sure the conversation is open before 103 writes.
            Phone.WaitFor("editor: [Type Message]");

            Say(Chen, "101", "Are you at the stand?");
            var screen = Phone.WaitFor("label: Are you at the stand?");
            // A message for the open conversation shows in it at once and raises no tray entry.
            Assert.DoesNotContain("tray", screen);
            Eventually(() => State(101, "103").Unread == 0, "the unread count of the open conversation cleared");

            Say(Ben, "101", "Dinner at eight?");
            // A message for another conversation goes to the tray instead and is not added to the
            // open list.
            screen = Phone.WaitFor("tray 1: Ben Okafor: Dinner at eight?");
            Assert.DoesNotContain("Dinner at eight?", RowNames(screen));

            // open 1 acts on the first tray entry, which switches to the sender's conversation.
            screen = Phone.Run("open 1");
            Assert.Contains("label: BEN OKAFOR", screen);
            Assert.Equal("Dinner at eight?", RowNames(Phone.WaitFor("label: Dinner at eight?")).Last());
        }

        [Fact]
        public void LongPressSelectsConversationsToPinUpToThreeMuteForAPeriodUnmuteAndUnpin()
        {
            var screen = OpenMessages();
            // Line locates the printed line of the label, which longpress takes; the long press
            // starts selection mode, shown by the back arrow and a tick on the row.
            screen = Phone.Run("longpress " + Line("label: Chen Wei"));
            Assert.Contains("image: asset/BackArrow.png", screen);
            Assert.Contains("image: asset/OutTick.png", RowOf(screen, "Chen Wei"));
            Phone.Tap("asset/Pin.png");
            screen = Phone.WaitFor(s => !s.Contains("asset/BackArrow.png") && RowOf(s, "Chen Wei").Contains("Pinned.png"), "Chen pinned");
            // Two rows are pinned now; the test does not fix their order between themselves, hence
            // the sort before comparing.
            Assert.Equal(new[] { "Ben Okafor", "Chen Wei" }, RowNames(screen).Take(2).OrderBy(n => n));
            Assert.True((bool)Conversation(Asha, "Chen Wei")["IsPinned"]);

            // A fourth conversation: Ben starts a group with Asha and Chen.
            Api(Ben, "Chat/CreateGroupChat", new { GroupName = "Solar Team", GroupMembers = new[] { "101", "103" } });
            // refresh on the list's line reloads it so the group made through the API appears.
            Phone.Run("refresh " + Line("list: ("));
            Phone.WaitFor("label: Solar Team");
            Phone.Run("longpress " + Line("label: Solar Team"));
            // A tap in selection mode adds that row too; the header then counts 2 selected.
            screen = Phone.Tap("Buyers Circle");
            Assert.Contains("label: 2\n", screen);
            Phone.Tap("asset/Pin.png");
            // Two rows are already pinned, so two more would make four, over the limit of three;
            // the whole pin is refused and the new group stays unpinned.
            Phone.WaitFor("Maximum 3 pins are allowed.");
            Phone.Run("answer OK");
            Assert.False((bool)Conversation(Asha, "Solar Team")["IsPinned"]);
            // The back arrow leaves selection mode without acting.
            Assert.DoesNotContain("asset/BackArrow.png", Phone.Tap("asset/BackArrow.png"));

            // Mute for a chosen period.
            Phone.Run("longpress " + Line("label: Solar Team"));
            // The white sound icon of the selection bar asks for a mute period, with Always among
            // the choices.
            screen = Phone.Tap("asset/soundUnmuteWhite.png");
            Assert.Contains("label: Mute notifications for...", screen);
            Assert.Contains("label: Always", screen);
            Phone.Tap("1 Week");
            screen = Phone.Tap("OK");
            Assert.DoesNotContain("Mute notifications for...", screen);
            var group = Server.Store.Groups.Single(g => g.Name == "Solar Team").Id;
            // A tolerance of 0.1 day, about 2.4 hours, either side of seven days from now.
            Eventually(() => State(101, group).MuteUntil > DateTime.Now.AddDays(6.9) && State(101, group).MuteUntil < DateTime.Now.AddDays(7.1), "a mute of one week");
            Phone.WaitFor(s => RowOf(s, "Solar Team").Contains("soundUnmute.png") && !s.Contains("asset/BackArrow.png"), "Solar Team muted");

            // Unmute, at once.
            Phone.Run("longpress " + Line("label: Buyers Circle"));
            // Buyers Circle starts muted, so the bar offers soundWhite.png, which unmutes at once
            // without asking for a period.
            Phone.Tap("asset/soundWhite.png");
            // Holds as soon as MuteUntil is not later than now.
            Eventually(() => !(State(101, "G1").MuteUntil > DateTime.Now), "Buyers Circle unmuted");
            Phone.WaitFor(s => !RowOf(s, "Buyers Circle").Contains("soundUnmute.png") && !s.Contains("asset/BackArrow.png"), "Buyers Circle unmuted");

            // Unpin both pinned conversations.
            Phone.Run("longpress " + Line("label: Ben Okafor"));
            // 102 and 103 are the two pinned rows; selecting both offers Unpin.
            Phone.Tap("Chen Wei");
            Phone.Tap("asset/Unpin.png");
            Phone.WaitFor(s => !s.Contains("Pinned.png") && !s.Contains("asset/BackArrow.png"), "no pinned conversation");
            // 101's server list has no pinned conversation left.
            Assert.DoesNotContain(Api(Asha, "Chat/GetChatData", new { PageIndex = 1 }), c => (bool)c["IsPinned"]);
        }

        [Fact]
        public void LongPressSelectsMessagesAndDeleteHidesThemForTheUserOnly()
        {
            OpenMessages();
            Phone.Tap("Ben Okafor");
            Phone.WaitFor("label: Hello Ben, Asha here from Rao Agro Exports.");
            // The first long press starts selection and shows Delete in the toolbar.
            var screen = Phone.Run("longpress " + Line("label: Shall we have dinner?"));
            Assert.Contains("toolbar: Delete", screen);
            Phone.Run("longpress " + Line("label: See you there."));
            // Three messages are picked here; the next press takes the third off again, leaving
            // two.
            Phone.Run("longpress " + Line("label: Yes, landing the evening before."));
            // A second long press clears that message's selection.
            Phone.Run("longpress " + Line("label: Yes, landing the evening before."));

            // Delete asks for confirmation first, and answering No keeps every message.
            Assert.Contains("** choose: Are you sure ?", Phone.Tap("Delete"));
            Assert.Contains("label: Shall we have dinner?", Phone.Run("answer No"));
            Phone.Tap("Delete");
            // Yes removes the two still selected, keeps the unselected one and ends selection
            // mode.
            screen = Phone.Run("answer Yes");
            Assert.DoesNotContain("label: Shall we have dinner?", screen);
            Assert.DoesNotContain("label: See you there.", screen);
            Assert.Contains("label: Yes, landing the evening before.", screen);
            Assert.DoesNotContain("toolbar: Delete", screen);

            // The server hides the deleted messages from 101's reads once the delete has been
            // sent.
            Eventually(() => Messages(Asha, "102").All(m => (string)m["Message"] != "See you there."), "the messages hidden for Asha");
            Phone.Run("back");
            Phone.Tap("Ben Okafor");
            // Reopening loads from the server again, so the deletion outlived the open page.
            screen = Phone.WaitFor("label: Yes, landing the evening before.");
            Assert.DoesNotContain("label: Shall we have dinner?", screen);
            // 102 still has the message: a delete hides it only for the one who deleted it.
            Assert.Contains(Messages(Ben, "101"), m => (string)m["Message"] == "Shall we have dinner?");

            // In a group: a message deleted, then a rename whose reading for the header fails leaves the header as it was.
            Phone.Run("back");
            Phone.Tap("Buyers Circle");
            Phone.WaitFor("label: Thanks for adding me.");
            Phone.Run("longpress " + Line("label: Thanks for adding me."));
            Phone.Tap("Delete");
            Phone.Run("answer Yes");
            // Tapping the upper-case header opens the group's info page.
            Phone.Tap("BUYERS CIRCLE");
            Phone.WaitFor("label: 3 Participants");
            Phone.Tap("asset/BlueEdit.png");
            Type("entry: [subject..]", "Solar Buyers");
            // Only the group detail read after the save fails; the header must keep the old name.
            Server.Drop = path => path.StartsWith("Chat/GetGroupDeatil");
            Phone.Tap("SAVE");
            Server.Drop = null;
            Assert.Contains("label: BUYERS CIRCLE", Phone.Run("back"));
        }

        [Fact]
        public void ContactsAreBrowsedAndSearchedByNameSectorAndOrganisationAndAContactsCardWorks()
        {
            OpenMessages();
            var screen = Phone.Tap("asset/NewConversation.gif");
            Assert.Contains("tab: Contacts *", screen);
            // Everyone but 101, in ordinal name order, is what the Contacts tab should list.
            var everyone = Server.Store.People.Where(p => p.Id != 101).Select(p => p.Name).OrderBy(n => n, StringComparer.Ordinal).ToList();
            // Waiting for the last name means the whole list has loaded before it is compared.
            Assert.Equal(everyone, RowNames(Phone.WaitFor("label: " + everyone.Last())));

            Phone.Tap("Search");
            Type("entry: [Search]", "be");
            var found = everyone.Where(n => n.IndexOf("be", StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            // The term must match more than one name but not all of them, so the filter is really
            // exercised.
            Assert.True(found.Count > 1 && found.Count < everyone.Count);
            // Expected: a case-insensitive substring match on the name, in the same order as the
            // full list.
            Phone.WaitFor(s => RowNames(s).SequenceEqual(found), string.Join(", ", found));
            Phone.Run("back");

            // Search results past one page: scrolling to their end loads their next page.
            for (int i = 1; i <= 25; i++)
                Server.Store.People.Add(new GarviRo.Server.Person { Id = 900 + i, Name = $"Visitor {i:00}" });
            Phone.Tap("Search");
            Type("entry: [Search]", "visitor");
            Phone.WaitFor("label: Visitor 20");
            // The first page reaches Visitor 20; more on the list's line loads the next page,
            // which brings Visitor 25.
            Phone.Run("more " + Line("list: ("));
            Phone.WaitFor("label: Visitor 25");
            // The extra people are removed so the later steps of this test see the store as it
            // was.
            Server.Store.People.RemoveAll(p => p.Id > 900);
            Phone.Run("back");

            Phone.Tap("Sectors");
            Phone.WaitFor("label: Healthcare");
            Assert.Contains("== Healthcare [ContactListPage]", Phone.Tap("Healthcare"));
            // Expected rows: people whose Sectors include the tapped sector's id, minus 101, in
            // ordinal order.
            var health = Server.Store.People.Where(p => p.Id != 101 && p.Sectors.Contains(5)).Select(p => p.Name).OrderBy(n => n, StringComparer.Ordinal);
            Assert.Equal(health, RowNames(Phone.WaitFor("label: " + health.Last())));
            Phone.Run("back");

            Phone.Tap("Organisations");
            Phone.WaitFor("label: Okafor Solar Ltd");
            screen = Phone.Tap("Okafor Solar Ltd");
            var okafor = Server.Store.People.Where(p => p.Id != 101 && p.OrgId == "O2").Select(p => p.Name).OrderBy(n => n, StringComparer.Ordinal);
            Assert.Equal(okafor, RowNames(Phone.WaitFor("label: " + okafor.Last())));
            Phone.Run("back");

            Phone.Tap("Favourites");
            // At the start 102 is 101's only favourite.
            Assert.Equal(new[] { "Ben Okafor" }, RowNames(Phone.WaitFor("label: Ben Okafor")));

            // A contact who is not available for chat: the editor is replaced by the notice.
            Phone.Tap("Contacts");
            screen = Phone.Tap("Hans Becker");
            Assert.Contains("label: HANS BECKER", screen);
            screen = Phone.WaitFor("label: Hans Becker is not available for chat.");
            Assert.DoesNotContain("editor: [Type Message]", screen);
            Phone.Run("back");

            // A contact starts a conversation; its header opens the card.
            Phone.Tap("Chen Wei");
            Phone.WaitFor("editor: [Type Message]");
            Phone.Tap("CHEN WEI");
            screen = Phone.WaitFor("[ProfilePage]");
            var chen = Server.Store.People.Single(p => p.Id == 103);
            Assert.Contains("label: " + chen.Designation, screen);
            // The phone icon hands the stored mobile number to the dialer, and the mail icon hands
            // the stored email to the mail app.
            Assert.Contains("phone: [dialer] " + chen.Mobile, Phone.Tap("PhnLogo.PNG"));
            Assert.Contains("phone: [mail] to " + chen.Email, Phone.Tap("MailLogo.PNG"));
            Phone.Tap("favorite.png");
            // The favourite icon toggles: the first tap adds 103 to 101's favourites on the
            // server, the second removes it.
            Eventually(() => Server.Store.People.Single(p => p.Id == 101).Favourites.Contains(103), "Chen as Asha's favourite");
            // While 103 is a favourite, the favourites API lists both names in this order.
            Assert.Equal(new[] { "Ben Okafor", "Chen Wei" }, Api(Asha, "Chat/GetFavouriteForChat?PageIndex=1").Select(c => (string)c["ContactName"]));
            Phone.Tap("favorite.png");
            Eventually(() => !Server.Store.People.Single(p => p.Id == 101).Favourites.Contains(103), "Chen no longer a favourite");
            // The message icon on the card opens the conversation with 103.
            screen = Phone.Tap("msgLogo.PNG");
            Assert.Contains("label: CHEN WEI", screen);
            Assert.Contains("[ConversationPage]", screen);
        }

        [Fact]
        public void TheGroupCommandCreatesAGroupFromPickedMembersWithSubjectAndPictureThatItsMembersSee()
        {
            OpenMessages();
            var screen = Phone.Tap("New Group");
            Assert.Contains("== New Group [ContactTabbedPage/ContactListPage]", screen);
            Phone.WaitFor("label: Ben Okafor");
            screen = Phone.Tap("Ben Okafor");
            Assert.Contains("image: asset/OutTick.png", RowOf(screen, "Ben Okafor"));
            // The forward arrow appears once at least one contact is picked.
            Assert.Contains("image: asset/RightArrow.png", screen);

            // The same contact on another tab shows ticked, and a tap there unpicks it.
            Phone.Tap("Favourites");
            screen = Phone.WaitFor("image: asset/OutTick.png");
            // row with a list's line and index 0 acts on that list's first row; on Favourites that
            // is the contact already picked, so the tap unpicks it and the arrow goes.
            screen = Phone.Run($"row {Line("list: (")} 0");
            Assert.DoesNotContain("image: asset/RightArrow.png", screen);
            Assert.DoesNotContain("OutTick.png", screen);
            // A second tap picks it again.
            Assert.Contains("image: asset/OutTick.png", RowOf(Phone.Run($"row {Line("list: (")} 0"), "Ben Okafor"));

            Phone.Tap("Contacts");
            screen = Phone.Tap("Chen Wei");
            Assert.Contains("image: asset/OutTick.png", RowOf(screen, "Chen Wei"));
            screen = Phone.Tap("asset/RightArrow.png");
            Assert.Contains("[NewGroupPage]", screen);
            // The count is of picked contacts, two, leaving out the creator.
            Assert.Contains("label: Participants: 2", screen);

            // Going on without a subject shows a warning and creates nothing.
            Assert.Contains("Please provide group subject.", Phone.Tap("asset/RightBlue.png"));
            Phone.Run("answer OK");
            Type("[Type group subject here...]", "Solar Buyers");
            Phone.Run("file " + PictureFile());
            Phone.Tap("asset/circlecamera.png");
            // The camera icon offers a choice; Gallery takes the file set up just before.
            screen = Phone.Run("answer Gallery");
            Assert.Contains("image: (picture)", screen);

            Phone.Tap("asset/RightBlue.png");
            screen = Phone.WaitFor("label: SOLAR BUYERS");
            Assert.Contains("[ConversationPage]", screen);
            Assert.Contains("label: Send a message to start a conversation.", screen);
            var group = Server.Store.Groups.Single(g => g.Name == "Solar Buyers");
            // The creator joins as a member and is the only admin.
            Assert.Equal(new[] { 101, 102, 103 }, group.Members.OrderBy(m => m));
            Assert.Equal(new[] { 101 }, group.Admins);
            Assert.Contains("image: " + group.Picture, screen);

            Type("editor: [Type Message]", "Welcome, both of you.");
            Phone.Tap("SEND");
            // The first group message shows in 102's list with one unread.
            Eventually(() => Api(Ben, "Chat/GetChatData", new { PageIndex = 1 }).Any(c => (string)c["ChatFromPerson"] == "Solar Buyers" && (int)c["TotalUnRead"] == 1), "the group in Ben's list");
            // Single: the group holds just this message for 103, sent under 101's name.
            var seen = Messages(Chen, group.Id, true).Single();
            Assert.Equal("Welcome, both of you.", (string)seen["Message"]);
            Assert.Equal("Asha Rao", (string)seen["SenderName"]);

            // Back goes to the conversation list, not to the picking pages.
            Assert.Contains("[ConversationMaster]", Phone.Run("back"));
            // Skipping 102's pinned row, which stays first, the new group is the first row.
            Assert.Equal("Solar Buyers", RowNames(Phone.WaitFor("label: Solar Buyers")).First(n => n != "Ben Okafor"));
        }

        [Fact]
        public void GroupInfoRenamesChangesAndRemovesThePictureMutesShowsMediaAndLeaves()
        {
            OpenMessages();
            Phone.Tap("Buyers Circle");
            Phone.WaitFor("label: BUYERS CIRCLE");
            // The group fails to load: the page says so and goes back.
            Server.Drop = path => path == "Chat/GetGroupDeatil";
            Phone.Tap("BUYERS CIRCLE");
            Phone.WaitFor("Something went wrong");
            // OK on the error returns to the conversation page.
            Assert.Contains("[ConversationPage]", Phone.Run("answer OK"));
            // The mute periods fail to load and the picture is a bare file name: mute still turns on.
            Server.Drop = path => path == "Chat/GetMuteForNotification";
            // A picture that is a bare file name instead of a URL makes the info page show the
            // groupimage.png placeholder.
            Server.Store.Groups.Single(g => g.Id == "G1").Picture = "circle.png";
            Phone.Tap("BUYERS CIRCLE");
            Assert.Contains("image: groupimage.png", Phone.WaitFor("label: 3 Participants"));
            // Switching mute off and then on opens the period dialog even with the periods
            // missing; OK closes it.
            Phone.Run("toggle " + Line("switch: on"));
            Phone.Run("toggle " + Line("switch: off"));
            Assert.DoesNotContain("Mute notifications for...", Phone.Tap("OK"));
            Server.Drop = null;
            // The store's picture is put back before the page opens again.
            Server.Store.Groups.Single(g => g.Id == "G1").Picture = null;
            Phone.Run("back");
            var screen = Phone.Tap("BUYERS CIRCLE");
            Assert.Contains("[GroupInfo]", screen);
            screen = Phone.WaitFor("label: 3 Participants");
            Assert.Contains("label: Created by Asha Rao", screen);
            // The creator's row is marked as the group admin.
            Assert.Contains("label: Group Admin", RowOf(screen, "Asha Rao"));
            Assert.Contains("switch: on", screen);

            // A media file of the group, shown on the info page under its URL; tapping it opens
            // the group media page.
            var media = Server.BaseUrl + "files/chat-stand.jpg";
            Assert.Contains("== [GroupMediasPage]", Phone.Tap(media));
            Assert.Contains("image: " + media, Phone.Screen);
            Phone.Run("back");

            // Rename: an empty subject is refused.
            Phone.Tap("asset/BlueEdit.png");
            Type("entry: [subject..]", "");
            // An empty subject is refused with a warning, and the edit stays open for a new name.
            Assert.Contains("Subject can't be empty", Phone.Tap("SAVE"));
            Phone.Run("answer ok");
            Type("entry: [subject..]", "Solar Buyers");
            // A rename that fails is saved when tried again.
            Server.Drop = path => path == "Chat/UpdateGroupName";
            // With the save failing, the new name is not shown.
            Assert.DoesNotContain("label: Solar Buyers", Phone.Tap("SAVE"));
            Server.Drop = null;
            // Trying again from the edit icon saves, and 102 then reads the new name from the
            // server.
            Phone.Tap("asset/BlueEdit.png");
            Phone.Tap("SAVE");
            Phone.WaitFor("label: Solar Buyers");
            Assert.Equal("Solar Buyers", (string)Api(Ben, "Chat/GetGroupDeatil", new { GroupId = "G1" })["GroupName"]);

            // A failed upload says so and shows the picture again.
            Phone.Run("file " + PictureFile());
            // With the upload failing, the page reports the error, shows the placeholder again and
            // leaves no busy indicator.
            Server.Drop = path => path == "Chat/UpdateGroupImage";
            Phone.Tap("asset/WhiteCamera.png");
            Phone.Run("answer Gallery");
            Phone.WaitFor("Something went wrong");
            screen = Phone.Run("answer OK");
            Assert.Contains("image: groupimage.png", screen);
            Assert.DoesNotContain("busy", screen);
            Server.Drop = null;

            // Picture from the gallery, then removed.
            Phone.Run("file " + PictureFile());
            // With no group picture yet, the choice offers no Remove.
            Assert.DoesNotContain("Remove", Phone.Tap("asset/WhiteCamera.png"));
            Phone.Run("answer Gallery");
            // Waits for the server to hold a picture before looking for its URL on screen.
            Eventually(() => Server.Store.Groups.Single(g => g.Id == "G1").Picture != null, "the group picture");
            Phone.WaitFor("image: " + Server.Store.Groups.Single(g => g.Id == "G1").Picture);
            Assert.Contains("Remove", Phone.Tap("asset/WhiteCamera.png"));
            screen = Phone.Run("answer Remove");
            Assert.Contains("image: groupimage.png", screen);
            // Once removed, the server reports GroupIcon.png as the group's picture.
            Eventually(() => (string)Api(Ben, "Chat/GetGroupDeatil", new { GroupId = "G1" })["GroupProfile"] == "GroupIcon.png", "the picture removed");

            // The header follows the new name.
            Phone.Run("back");
            // The conversation header shows the new name in upper case.
            Phone.WaitFor("label: SOLAR BUYERS");
            Phone.Tap("SOLAR BUYERS");
            Phone.WaitFor("label: 3 Participants");

            // Mute: off at once, on for the chosen period.
            Phone.Run("toggle " + Line("switch: on"));
            // Switching off unmutes at once, with no dialog.
            Eventually(() => !(State(101, "G1").MuteUntil > DateTime.Now), "the group unmuted");
            screen = Phone.Run("toggle " + Line("switch: off"));
            Assert.Contains("label: Mute notifications for...", screen);
            Phone.Tap("1 Day");
            Assert.DoesNotContain("Mute notifications for...", Phone.Tap("OK"));
            // A tolerance of 0.1 hour, six minutes, either side of 24 hours from now.
            Eventually(() => State(101, "G1").MuteUntil > DateTime.Now.AddHours(23.9) && State(101, "G1").MuteUntil < DateTime.Now.AddHours(24.1), "a mute of one day");

            // Leaving the group asks first.
            Assert.Contains("** choose: Do you want Exit Group", Phone.Tap("Exit group"));
            screen = Phone.Run("answer Yes");
            Assert.Contains("[ConversationMaster]", screen);
            Assert.DoesNotContain("Solar Buyers", Phone.WaitFor("label: Chen Wei"));
            // The group keeps two members, and 102 becomes its only admin once the creator has
            // left.
            Assert.Equal(2, Api(Ben, "Chat/GetGroupDeatil", new { GroupId = "G1" })["MemberDetailLists"].Count());
            Assert.Equal("Ben Okafor", (string)Api(Ben, "Chat/GetGroupDeatil", new { GroupId = "G1" })["MemberDetailLists"].Single(m => (bool)m["IsAdmin"])["MemberName"]);
        }

        [Fact]
        public void SettingsSwitchPersonalMessagingAndMediaAutoDownloadAndTheConversationsFollow()
        {
            OpenMessages();
            // The settings fail to load: a switch still saves once the network is back.
            Server.Drop = path => path == "Chat/GetAvailableForChat";
            Phone.Tap("Settings");
            Phone.WaitFor("label: Enable personal messaging");
            Server.Drop = null;
            // With the read failing, the first switch printed off is toggled, and the save still
            // succeeds once Drop is cleared.
            Assert.Contains("Your settings has been updated successfully.", Phone.Run("toggle " + Line("switch: off")));
            Phone.Run("answer OK");
            Phone.Run("back");
            Phone.Tap("Settings");
            Phone.WaitFor("label: Enable personal messaging");
            // The printed line numbers of the switches that show on, kept so each can be toggled
            // by number; they stay valid only while the page keeps its layout.
            var switches = Regex.Matches(Phone.Screen, @"^ *(\d+)  switch: on$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(2, switches.Count);
            // Two switches on means the one toggle above saved personal messaging, and
            // auto-download was already on in the store.
            Assert.True(Server.Store.People.Single(p => p.Id == 101).IsMediaAutoDownload);

            Assert.Contains("Your settings has been updated successfully.", Phone.Run("toggle " + switches[0]));
            Phone.Run("answer OK");
            // The first switch turns personal messaging off on the server.
            Assert.False(Server.Store.People.Single(p => p.Id == 101).IsAvailabeForChat);
            Assert.Contains("Your settings has been updated successfully.", Phone.Run("toggle " + switches[1]));
            Phone.Run("answer OK");
            // The second turns media auto-download off.
            Assert.False(Server.Store.People.Single(p => p.Id == 101).IsMediaAutoDownload);
            // A save that fails leaves the setting as saved when the page opens again.
            Server.Drop = path => path == "Chat/UpdateDownloadChatMediaSetting";
            // Switching auto-download back on fails to save, and the error comes straight back
            // from the toggle.
            Assert.Contains("Something went wrong", Phone.Run("toggle " + switches[1]));
            Phone.Run("answer OK");
            Server.Drop = null;
            Phone.Run("back");
            Phone.Tap("Settings");
            Assert.DoesNotContain("switch: on", Phone.WaitFor("label: Enable personal messaging"));
            Phone.Run("back");

            Phone.Tap("Ben Okafor");
            // With personal messaging off, a one-to-one conversation shows this notice in place of
            // the editor.
            var screen = Phone.WaitFor("label: Enable your personal messaging to chat with Ben Okafor");
            Assert.DoesNotContain("editor: [Type Message]", screen);
            Phone.Run("back");

            // A received photo waits for a tap before it loads.
            Phone.Tap("Buyers Circle");
            // With auto-download off, the group's photo shows a tap prompt, and its URL is not on
            // screen until tapped.
            screen = Phone.WaitFor("label: Tap to download");
            var media = Server.BaseUrl + "files/chat-stand.jpg";
            Assert.DoesNotContain(media, screen);
            Assert.Contains("image: " + media, Phone.Tap("Tap to download"));
            Assert.Contains("== [MediaDetailPage]", Phone.Tap(media));
            Phone.Run("back");
            Phone.Run("back");

            Phone.Tap("Settings");
            Phone.WaitFor("label: Enable personal messaging");
            Phone.Run("toggle " + Line("switch: off"));
            Phone.Run("answer OK");
            // Turning personal messaging on again brings back the editor in the conversation.
            Assert.True(Server.Store.People.Single(p => p.Id == 101).IsAvailabeForChat);
            Phone.Run("back");
            Phone.Tap("Ben Okafor");
            Phone.WaitFor("editor: [Type Message]");
        }

        [Fact]
        public void FontSizesAndTheWallpaperFromTheGalleryOrTheDefaultAreKeptAfterARestart()
        {
            OpenMessages();
            // The wallpaper expected while none is set: the server's default image.
            var fallback = "image: " + Server.BaseUrl + "files/default-wallpaper.png";
            Phone.Tap("Chen Wei");
            Assert.Contains(fallback, Phone.WaitFor("label: CHEN WEI"));
            Phone.Run("back");

            Phone.Tap("Settings");
            Phone.WaitFor("label: Font Size");
            var screen = Phone.Tap("Font Size");
            // The font size starts at 14, in a range of 10 to 25.
            Assert.Contains("slider: 14 (10..25)", screen);
            // pick sets the slider on that line to 20.
            Phone.Run($"pick {Line("slider:")} 20");
            Phone.Tap("Close");

            Phone.Tap("Wallpaper");
            Phone.Run("file " + PictureFile());
            Assert.Contains("Wallpaper set.", Phone.Tap("Open Gallery"));
            Phone.Run("answer OK");
            var wallpaper = Server.Store.People.Single(p => p.Id == 101).Wallpaper;
            // The gallery picture is uploaded, and the server stores its URL under
            // files/wallpaper-.
            Assert.StartsWith(Server.BaseUrl + "files/wallpaper-", wallpaper);

            Restart();
            // After Restart the app comes back already signed in, at the welcome label, with no
            // new sign-in.
            Phone.WaitFor("label: Welcome Asha Rao");
            Phone.Run("menu");
            Phone.Tap("Messages");
            Phone.WaitFor("label: Chen Wei");
            Phone.Tap("Chen Wei");
            Assert.Contains("image: " + wallpaper, Phone.WaitFor("label: CHEN WEI"));
            Phone.Run("back");
            Phone.Tap("Settings");
            Phone.WaitFor("label: Font Size");
            // The font size chosen before the restart is still 20.
            Assert.Contains("slider: 20 (10..25)", Phone.Tap("Font Size"));
            Phone.Tap("Close");

            Phone.Tap("Wallpaper");
            Assert.Contains("Wallpaper set.", Phone.Tap("Select Default"));
            Phone.Run("answer OK");
            // Select Default clears the wallpaper on the server, and the conversation falls back
            // to the default image.
            Assert.Null(Server.Store.People.Single(p => p.Id == 101).Wallpaper);
            Phone.Run("back");
            Phone.Tap("Chen Wei");
            Assert.Contains(fallback, Phone.WaitFor("label: CHEN WEI"));
        }
    }
}
