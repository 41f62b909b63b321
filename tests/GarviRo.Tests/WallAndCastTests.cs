using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GarviRo.Tests
{
    /// <summary>
    /// The live wall and live cast jobs (issue 10), as a user runs them on the phone: Asha (101, a cast editor) signs in
    /// from the Live Wall menu item; Ben (102) acts through the server's API where he takes part.
    /// </summary>
    public sealed class WallAndCastTests : PhoneTest
    {
        private const string Ben = "tok-102-ben";

        // ------------------------------------------------------------------ 1. the feed

        [Fact]
        public void FeedLoadsOlderPostsBelowSearchesAndRefreshes()
        {
            // After sign-in, the feed shows its first page of ten posts.
            SignInToWall();
            Assert.Contains("list: (10 rows)", Phone.Screen);
            Assert.Contains("Thank you, partners", RowText(0));

            // The end of the list loads the next older ten below the last one (the seed holds 14 approved posts).
            Phone.Run("more " + Line("list:"));
            Phone.WaitFor("list: (14 rows)");
            Assert.Contains("Thank you, partners", RowText(0));
            Assert.Contains("Logistics park tender", RowText(10));
            Assert.Contains("Solar irrigation pilot results", RowText(13));
            // A further "more" with nothing left keeps the 14 rows.
            Phone.Run("more " + Line("list:"));
            Assert.Contains("list: (14 rows)", Phone.Screen);

            // Typing into the search box filters the loaded posts to the two that mention solar;
            // the cross icon clears the search and brings back all 14.
            Phone.Run($"type {Line("entry: [Search]")} solar");
            Phone.WaitFor("list: (2 rows)");
            Assert.Contains("Solar for cold rooms", RowText(0));
            Assert.Contains("Solar irrigation pilot results", RowText(1));
            Phone.Tap("asset/Cross.png");
            Phone.WaitFor("list: (14 rows)");

            // Pulling down shows what others posted meanwhile, and starts again from the first page.
            Api(Ben, "Wall/InsertWallData", new { WallId = 0, Title = "Fresh from the hall", Post = "Doors open at nine." });
            Phone.Run("refresh " + Line("list:"));
            Phone.WaitFor("Fresh from the hall");
            // A refresh reloads only the first page, so the list drops back from 14 to 10 rows
            // with the new post on top.
            Phone.WaitFor("list: (10 rows)");
            Assert.Contains("Fresh from the hall", RowText(0));
        }

        // ------------------------------------------------------------------ 2. a new post

        [Fact]
        public void NewPostWithPictureAndDocumentIsSentForApproval()
        {
            // The files sit in the phone's home folder. A "file" command names the file that the
            // next camera, gallery or attachment tap picks.
            var picture = Path.Combine(Home, "stand.png");
            File.WriteAllBytes(picture, Png);
            var document = Path.Combine(Home, "brochure.pdf");
            File.WriteAllText(document, "%PDF-1.4 brochure");
            SignInToWall();
            // The edit icon opens the post options, and Add opens an empty editor.
            Phone.Tap("asset/BlueEdit.png");
            Phone.Tap("asset/Add.png");
            Phone.WaitFor("New Post [EditPostPage]");

            Phone.Tap("SEND");
            Assert.Contains("Title is required", Phone.Screen);
            Phone.Run("answer OK");
            // The title keeps at most 140 characters.
            Phone.Run($"type {Line("editor")} {new string('t', 150)}");
            Assert.Contains("editor: " + new string('t', 140) + "\n", Phone.Screen);
            Assert.Contains("0 characters left.", Phone.Screen);

            // Typing replaces the title: "Our stand at the summit" has 23 characters, and 140 - 23
            // = 117 left.
            Phone.Run($"type {Line("editor")} Our stand at the summit");
            Assert.Contains("117 characters left.", Phone.Screen);
            // The description field is found as the line right after its label.
            Phone.Run($"type {Line("label: Description") + 1} Come and see the new pumps.");
            Phone.Run("file " + picture);
            Phone.Tap("asset/camera.png");
            Phone.WaitFor("image: (picture)");
            // The camera picture is dropped for one from the gallery.
            Phone.Tap("asset/CrossCircle.png");
            Assert.DoesNotContain("image: (picture)", Phone.Screen);
            Phone.Run("file " + picture);
            Phone.Tap("asset/Gallery.png");
            Phone.WaitFor("image: (picture)");
            Phone.Run("file " + document);
            Phone.Tap("asset/attachment.png");
            Phone.WaitFor("Attachment : brochure.pdf");

            // After the approval alert, the feed shows the new post in row 0, with the gallery
            // picture and the attachment icon.
            Phone.Tap("SEND");
            Phone.WaitFor("Your post has been successfully sent for approval.");
            Phone.Run("answer OK");
            Phone.WaitFor("[Wall]");
            Phone.WaitFor("Our stand at the summit");
            var row = RowText(0);
            Assert.Contains("Our stand at the summit", row);
            Assert.Contains("Come and see the new pumps.", row);
            Assert.Matches(@"image: http://127\.0\.0\.1:\d+/files/wall-\d+-gallery-", row);
            Assert.Contains("asset/attachmentBlue.png", row);
        }

        // ------------------------------------------------------------------ 3. my posts

        [Fact]
        public void MyPostsListStatusesResubmitAndDelete()
        {
            // My posts lists the signed-in person's six seeded posts with their status labels: the
            // rejected one first, then the pending one, then the approved one.
            SignInToWall();
            OpenMyPosts();
            Assert.Contains("list: (6 rows)", Phone.Screen);
            Assert.Contains("Discount offer", RowText(0));
            Assert.Contains("label: Rejected", RowText(0));
            Assert.Contains("Draft: summit dinner", RowText(1));
            Assert.Contains("label: Pending", RowText(1));
            Assert.Contains("Thank you, partners", RowText(2));
            Assert.Contains("label: Approved", RowText(2));

            // A pending post opens for editing and goes back for approval without a warning.
            Phone.Tap("Draft: summit dinner");
            // Opening a pending post fills the editor with its title.
            Phone.WaitFor("Edit Post [EditPostPage]");
            Assert.Contains("editor: Draft: summit dinner\n", Phone.Screen + "\n");
            // The description editor is found by its current text, and typing replaces that text.
            Phone.Run($"type {Line("editor: Dinner plans")} Dinner plans for partners, at the harbour.");
            Phone.Tap("SEND");
            Phone.WaitFor("Your post has been successfully resubmitted for approval.");
            Phone.Run("answer OK");
            Phone.WaitFor("[Wall]");

            // Delete from the list: the dots open the menu, Delete asks first.
            OpenMyPosts();
            // RowIndex finds the post's row, and LineIn looks only inside that row, so the tap
            // hits that post's dots.
            var dots = LineIn(RowIndex("Spice processing tour"), "asset/dotsForMenu.png");
            Phone.Run("tap " + dots);
            Phone.Tap("Delete");
            Assert.Contains("Are you sure.", Phone.Screen);
            Phone.Run("answer Yes");
            Phone.WaitFor("list: (5 rows)");
            Assert.DoesNotContain("Spice processing tour", Phone.Screen);
            // A pull while the network is broken ends: the list stops refreshing.
            Server.Drop = path => path.StartsWith("Wall/GetPostList");
            Phone.Run($"refresh {Line("list:")}");
            Phone.WaitFor("list: (0 rows)");
            Server.Drop = null;
            // Back on the wall, the feed reloads ten rows; the deleted post stays gone because it
            // was removed on the server.
            Phone.Run("back");
            Phone.WaitFor("[Wall]");
            Phone.WaitFor("list: (10 rows)");
            Assert.DoesNotContain("Spice processing tour", Phone.Screen);
        }

        [Fact]
        public void RejectedPostIsReadOnlyApprovedWarnsAndDeleteCanBeDeclined()
        {
            SignInToWall();
            OpenMyPosts();

            Phone.Tap("Discount offer");
            // A rejected post opens with its reason and a disabled title, and it has no SEND
            // button.
            Phone.WaitFor("Reason: Advertising is not allowed on the wall.");
            Assert.Contains("editor: Discount offer (disabled)", Phone.Screen);
            Assert.DoesNotContain("SEND", Phone.Screen);
            // A rejected post's menu offers only Delete.
            Phone.Run("back");
            Phone.Run("tap " + LineIn(RowIndex("Discount offer"), "asset/dotsForMenu.png"));
            // The dots menu prints its items inside the row, so the row's text shows what the menu
            // offers.
            var menu = RowText(RowIndex("Discount offer"));
            Assert.Contains("Delete", menu);
            Assert.DoesNotContain("Edit", menu);

            Phone.Tap("Thank you, partners");
            Phone.WaitFor("Edit Post [EditPostPage]");
            Assert.DoesNotContain("Reason:", Phone.Screen);
            Phone.Tap("SEND");
            // Sending an approved post warns first; Cancel keeps the editor open and sends
            // nothing.
            Assert.Contains("Your post is already approved. If you make any changes then post status will change to pending.", Phone.Screen);
            Phone.Run("answer Cancel");
            Assert.Contains("Edit Post [EditPostPage]", Phone.Screen);
            Phone.Run("back");

            // Declining the delete with No keeps all six rows.
            Phone.Run("tap " + LineIn(RowIndex("Looking for cold-chain partners"), "asset/dotsForMenu.png"));
            Phone.Run("tap " + LineIn(RowIndex("Looking for cold-chain partners"), "Delete"));
            Phone.Run("answer No");
            Assert.Contains("list: (6 rows)", Phone.Screen);
            Assert.Contains("Looking for cold-chain partners", Phone.Screen);
        }

        // ------------------------------------------------------------------ 4. likes

        [Fact]
        public void LikeAndUnlikeFromTheFeedAndTheDetailPage()
        {
            SignInToWall();
            // Row 0 is Asha's "Thank you, partners", liked by Ben.
            Assert.Contains("label: 1 like", RowText(0));
            // Liking adds the signed-in person's like (1 to 2, red heart), and tapping again takes
            // it back.
            Phone.Run("tap " + LineIn(0, "label: Like"));
            // WaitForRow polls because the like count changes only after the server answers.
            WaitForRow(0, "label: 2 likes");
            Assert.Contains("asset/redLike.png", RowText(0));
            Phone.Run("tap " + LineIn(0, "label: Like"));
            WaitForRow(0, "label: 1 like");
            Assert.Contains("asset/redUnLike.png", RowText(0));
            // A like the server never answers is undone and reported.
            Server.Drop = path => path.StartsWith("Wall/InsertLikeData");
            Phone.Run("tap " + LineIn(0, "label: Like"));
            Phone.WaitFor("Something went wrong. Please try after sometime.");
            Phone.Run("answer OK");
            Assert.Contains("asset/redUnLike.png", RowText(0));
            Server.Drop = null;

            // The detail page shows the same like state, and its like carries back to the feed row
            // once the user returns.
            Phone.Run("tap " + LineIn(0, "label: Comment"));
            Phone.WaitFor("[DetailPage]");
            Phone.WaitFor("label: 1 like");
            Phone.Tap("Like");
            Phone.WaitFor("label: 2 likes");
            Assert.Contains("asset/redLike.png", Phone.Screen);
            Phone.Run("back");
            Phone.WaitFor("[Wall]");
            WaitForRow(0, "label: 2 likes");
            Assert.Contains("asset/redLike.png", RowText(0));
        }

        // ------------------------------------------------------------------ 5. the post's detail

        [Fact]
        public void DetailShowsAllLikersAndLetsMeCommentEditAndDelete()
        {
            // Ben comments on Femi's booth post before Asha opens it: his comment is not hers to change.
            Api(Ben, "Wall/InsertCommemtData", new { PostId = 5, CommentId = 0, Comment = "See you at B12." });
            // The second person's comment was added before the page loads, so it appears at once;
            // the comment has no dots because only the signed-in person's own comments get a menu.
            SignInToWall();
            Phone.Run("tap " + LineIn(RowIndex("Visit our booth"), "label: Comment"));
            Phone.WaitFor("[DetailPage]");
            Phone.WaitFor("label: 6 likes");
            Assert.Contains("See you at B12.", Phone.Screen);
            Assert.DoesNotContain("dotsForMenu.png", Phone.Screen);

            // Six avatars and the dots that open the full list of likers.
            Phone.Tap("dotCircle.png");
            Phone.WaitFor("Likes [WallLike]");
            Assert.Contains("list: (6 rows)", Phone.Screen);
            foreach (var name in new[] { "Asha Rao", "Ben Okafor", "Chen Wei", "Elena Souza", "Grace Wanjiru", "Hans Becker" })
                Assert.Contains("label: " + name, Phone.Screen);
            Phone.Run("back");
            Phone.WaitFor("[DetailPage]");

            // The new comment is added at row 0, and the count becomes 3: the two already there
            // plus this one.
            Phone.Run($"type {Line("editor: [Write a comment...]")} Count me in for the demo.");
            Phone.Tap("sent.png");
            Phone.WaitFor("label: 3 comments");
            Assert.Contains("Count me in for the demo.", RowText(0));
            Assert.Contains("asset/dotsForMenu.png", RowText(0));

            Phone.Run("tap " + LineIn(0, "asset/dotsForMenu.png"));
            // Edit puts the comment's text into the bottom editor and shows "Edit comment"; Save
            // replaces the comment in place, so the count stays 3.
            Phone.Run("tap " + LineIn(0, "label: Edit"));
            Phone.WaitFor("label: Edit comment");
            Assert.Contains("editor: [Write a comment...] Count me in for the demo.", Phone.Screen);
            Phone.Run($"type {Line("editor: [Write a comment...]")} Count me and Ben in.");
            Phone.Tap("Save");
            Phone.WaitFor("Count me and Ben in.");
            Assert.DoesNotContain("label: Edit comment", Phone.Screen);
            Assert.Contains("label: 3 comments", Phone.Screen);

            Phone.Run("tap " + LineIn(0, "asset/dotsForMenu.png"));
            // Delete asks first; Yes drops the count to 2 and leaves the other person's comment.
            Phone.Run("tap " + LineIn(0, "label: Delete"));
            Assert.Contains("Do you want to delete the comment?", Phone.Screen);
            Phone.Run("answer Yes");
            Phone.WaitFor("label: 2 comments");
            Assert.DoesNotContain("Count me and Ben in.", Phone.Screen);
            Assert.Contains("See you at B12.", Phone.Screen);
        }

        [Fact]
        public void LikersDotsNeedSixLikersAndUnchangedCommentEditIsNotSaved()
        {
            SignInToWall();
            Phone.Run("tap " + LineIn(RowIndex("Visit our booth"), "label: Comment"));
            // The signed-in person is one of the six likers, so tapping Like here removes that
            // like.
            Phone.WaitFor("label: 6 likes");
            Assert.Contains("dotCircle.png", Phone.Screen);
            // Asha's unlike leaves five likers: their avatars stay, the dots go.
            Phone.Tap("Like");
            Phone.WaitFor("label: 5 likes");
            Assert.DoesNotContain("dotCircle.png", Phone.Screen);

            Phone.Run($"type {Line("editor: [Write a comment...]")} Booth noted.");
            Phone.Tap("sent.png");
            Phone.WaitFor("Booth noted.");
            Phone.Run("tap " + LineIn(0, "asset/dotsForMenu.png"));
            Phone.Run("tap " + LineIn(0, "label: Edit"));
            Phone.WaitFor("label: Edit comment");
            // Save does nothing until the text changes; Cancel leaves the comment as it was.
            Phone.Tap("Save");
            Assert.Contains("label: Edit comment", Phone.Screen);
            Phone.Tap("Cancel");
            Assert.DoesNotContain("label: Edit comment", Phone.Screen);
            // Cancel empties the entry and leaves the comment and the count as they were.
            Assert.Contains("editor: [Write a comment...]\n", Phone.Screen + "\n");
            Assert.Contains("Booth noted.", RowText(0));
            Assert.Contains("label: 2 comments", Phone.Screen);

            // Editing a second comment while one is open, then cancelling, leaves the entry free for typing.
            Type("editor: [Write a comment...]", "Booth noted twice.");
            Phone.Tap("sent.png");
            Phone.WaitFor("Booth noted twice.");
            // Opens Edit on row 0 and then on row 1 without closing the first; the entry ends up
            // holding row 1's text, "Booth noted.".
            foreach (var row in new[] { 0, 1 })
            {
                Phone.Run("tap " + LineIn(row, "asset/dotsForMenu.png"));
                Phone.Run("tap " + LineIn(row, "label: Edit"));
            }
            Assert.Contains("editor: [Write a comment...] Booth noted.\n", Phone.Screen + "\n");
            Phone.Tap("Cancel");
            // Typing into the entry after Cancel shows that it is free again.
            Type("editor: [Write a comment...]", "Booth");

            // A changed comment the server never saves is reported, and the comment stays as it was.
            Phone.Run("tap " + LineIn(0, "asset/dotsForMenu.png"));
            Phone.Run("tap " + LineIn(0, "label: Edit"));
            Type("editor: [Write a comment...]", "Booth noted thrice.");
            Server.Drop = path => path.StartsWith("Wall/InsertCommemtData");
            Phone.Tap("Save");
            Phone.WaitFor("Something went wrong. Please try after sometime.");
            Phone.Run("answer OK");
            Assert.Contains("Booth noted twice.", RowText(0));
        }

        [Fact]
        public void OwnPostsDotsOnTheDetailPageOpenTheEditorAndTheEditShows()
        {
            SignInToWall();
            // Row 0 is the signed-in person's own post, so its detail page has dots; each tap
            // shows or hides the Edit Post item, and the third tap leaves it shown.
            Phone.Run("tap " + LineIn(0, "label: Comment"));
            Phone.WaitFor("[DetailPage]");
            Phone.WaitFor("label: Thank you, partners");
            Assert.DoesNotContain("Edit Post", Phone.Screen);
            Assert.Contains("label: Edit Post", Phone.Tap("asset/dotMenu.png"));
            Assert.DoesNotContain("Edit Post", Phone.Tap("asset/dotMenu.png"));
            Phone.Tap("asset/dotMenu.png");

            Phone.Tap("Edit Post");
            Phone.WaitFor("Edit Post [EditPostPage]");
            Assert.Contains("editor: Thank you, partners\n", Phone.Screen);
            Phone.Run($"type {Line("editor: Thank you, partners")} Thank you, all partners");
            Phone.Tap("SEND");
            // Sending changes to an approved post asks first, and "Update post" confirms.
            Phone.Run("answer Update post");
            Phone.WaitFor("Your post has been successfully resubmitted for approval.");
            Phone.Run("answer OK");
            Phone.WaitFor("[Wall]");
            // The feed's row 0 shows the new title once the wall reloads.
            WaitForRow(0, "label: Thank you, all partners");

            // Opened from a comment's notification the page is the root: the saved edit comes back to it, reloaded.
            Api(Ben, "Wall/InsertCommemtData", new { PostId = 14, CommentId = 0, Comment = "Glad to help." });
            Phone.WaitFor("tray 1: New comment on your post: Glad to help.");
            Phone.Run("open 1");
            Phone.WaitFor("label: Glad to help.");
            Phone.Tap("asset/dotMenu.png");
            Phone.Tap("Edit Post");
            Phone.Run($"type {Line("editor: Thank you, all partners")} Thanks to all our partners");
            Phone.Tap("SEND");
            Phone.Run("answer Update post");
            Phone.WaitFor("Your post has been successfully resubmitted for approval.");
            Phone.Run("answer OK");
            // After the edit is sent, the same detail page reloads with the new title and stays
            // the current page.
            Phone.WaitFor("label: Thanks to all our partners");
            Assert.Contains("== Post [DetailPage]", Phone.Screen);
        }

        // ------------------------------------------------------------------ 6. attachments

        [Fact]
        public void PostAttachmentDownloads()
        {
            SignInToWall();
            Assert.Contains("Sustainable dyes", RowText(1));
            Phone.Run("tap " + LineIn(1, "asset/attachmentBlue.png"));
            Phone.WaitFor("File is downloaded.");
            Phone.Run("answer Open");
            Assert.Matches(@"phone: \[open\] file://\S+/dye-house\.pdf", Phone.Screen);
        }

        // ------------------------------------------------------------------ 7. the chat-unread banner

        [Fact]
        public void ChatUnreadBannerFollowsTheUnreadCount()
        {
            SignInToWall();
            // The banner shows the server's unread count. After a chat message to person 101 it
            // rises from 3 to 4, and WaitFor polls because the app updates it by itself.
            Phone.WaitFor("You have 3 unread messages.");
            Api(Ben, "Chat/InsertUpdateChatDetails", new { ContactId = "101", Message = "Are you at the wall?" });
            Phone.WaitFor("You have 4 unread messages.");
        }

        // ------------------------------------------------------------------ 8. live cast

        [Fact]
        public void CastsGroupedBySectionOpenFullScreenInLandscape()
        {
            Guest();
            Phone.Run("menu");
            Phone.Tap("Live Cast");
            Phone.WaitFor("list: (4 rows)");
            var screen = Phone.Screen;
            // The order of the texts on the screen shows that each day's header comes before its
            // casts; "Stream rehearsal" is not listed.
            Assert.True(screen.IndexOf("Day 1 - Plenary Sessions") < screen.IndexOf("Opening Plenary"));
            Assert.True(screen.IndexOf("Investor Roundtable") < screen.IndexOf("Day 2 - Sector Forums"));
            Assert.True(screen.IndexOf("Day 2 - Sector Forums") < screen.IndexOf("Renewable Energy Forum"));
            Assert.DoesNotContain("Stream rehearsal", screen);
            // Signed out, nobody may add or edit casts.
            Assert.DoesNotContain("asset/Add.png", screen);
            Assert.DoesNotContain("asset/BlueEdit.png", screen);

            // Opening a cast shows it in a full-screen web view in landscape, and Back returns to
            // portrait.
            Phone.Tap("Opening Plenary");
            Phone.WaitFor("[FullWebViewPage]");
            Assert.Matches(@"web: http://127\.0\.0\.1:\d+/files/cast-1\.html", Phone.Screen);
            Assert.Contains("phone: [orientation] Landscape", Phone.Screen);
            Phone.Run("back");
            Phone.WaitFor("[LiveCastPage]");
            Assert.Contains("phone: [orientation] Portrait", Phone.Screen);

            // The search filters to the one cast that matches "forum", and the cross icon restores
            // all four.
            Phone.Run($"type {Line("entry: [Search]")} forum");
            Phone.WaitFor("list: (1 row)");
            Assert.Contains("Renewable Energy Forum", Phone.Screen);
            Phone.Tap("asset/Cross.png");
            Phone.WaitFor("list: (4 rows)");
        }

        /// <summary>
        /// The editor accepts only links whose host (after redirects) is on youtube.com, which this machine cannot reach;
        /// links on this machine and malformed ones are refused, so what is tested here is the refusal and the other checks.
        /// </summary>
        [Fact]
        public void CastEditorChecksEveryFieldAndRefusesLinksOffYoutube()
        {
            SignInToWall();
            Phone.Run("menu");
            Phone.Tap("Live Cast");
            // Signed in as an editor, the Add and edit icons appear.
            Phone.WaitFor("asset/Add.png");
            Assert.Contains("asset/BlueEdit.png", Phone.Screen);

            Phone.Tap("asset/Add.png");
            Phone.WaitFor("Create Live Cast [CreateLiveCast]");
            // SAVE on an empty form lists all five messages in one alert.
            Phone.Tap("SAVE");
            Assert.Contains("Please enter title. Please enter a valid link. Please select cast date. Please select cast start time. Please select cast end time.", Phone.Screen);
            Phone.Run("answer Ok");

            // The first editor is the title and the second is the link.
            Phone.Run($"type {Line("editor")} Closing Ceremony");
            Phone.Run($"type {Line("editor", 2)} not a link");
            // Text that is not a link is refused right away.
            Phone.WaitFor("Link is not valid");
            // A local address is a well-formed link but not on the video site; the 1500 ms wait
            // lets the check finish, and the link is still refused.
            Phone.Run($"type {Line("editor", 2)} {Server.BaseUrl}files/cast-1.html");
            Phone.Run("wait 1500");
            Assert.DoesNotContain("Validating link", Phone.Screen);
            Assert.Contains("label: Link is not valid", Phone.Screen);
            Phone.Tap("Cast Date");
            // The date is answered as year-month-day and shown as day-month-year.
            Phone.Run("answer 2026-12-22");
            Assert.Contains("label: 22-Dec-2026", Phone.Screen);
            Phone.Tap("Cast Start Time");
            Phone.Run("answer 16:00");
            Phone.Tap("Cast End Time");
            // An end of 15:30 before a start of 16:00 means SAVE reports both the link and the
            // time, while the title and date pass.
            Phone.Run("answer 15:30");
            Assert.Contains("label: 15:30", Phone.Screen);
            Phone.Tap("SAVE");
            Assert.Contains("Please enter a valid link. Cast end time must be greater then cast start time.", Phone.Screen);
            Phone.Run("answer Ok");
            Phone.Run("back");

            // An existing cast opens with its values; its link is checked again, and refused here.
            Phone.WaitFor("[LiveCastPage]");
            Phone.Run("tap " + LineIn(RowIndex("Opening Plenary"), "asset/BlueEdit.png"));
            Phone.WaitFor("Update Live Cast [CreateLiveCast]");
            // The expected date is formatted from the stored cast with the invariant culture, so
            // it matches the label's form, as in 22-Dec-2026.
            Phone.WaitFor("label: " + Server.Store.Casts.Single(c => c.Title == "Opening Plenary").Date.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture));
            Assert.Contains("editor: Opening Plenary", Phone.Screen);
            Assert.Contains("label: 09:30", Phone.Screen);
            Assert.Contains("label: 11:00", Phone.Screen);
            // Waits for the link check; the stored link is refused here, so UPDATE reports it.
            Phone.Run("wait 1500");
            Phone.Tap("UPDATE");
            Assert.Contains("Please enter a valid link.", Phone.Screen);
            Phone.Run("answer Ok");
            Phone.Run("back");
            Phone.WaitFor("list: (4 rows)");
            // Four active casts remain on the server, so nothing was saved.
            Assert.Equal(4, Api(null, "Cast/GetCastData", new { Status = "1" })["Table"].Count());

            // A cast stored as running until midnight (24:00) has an end the time picker cannot show: the editor says so.
            Server.Store.Casts.Single(c => c.Title == "Investor Roundtable").End = "24:00";
            Phone.Run("tap " + LineIn(RowIndex("Investor Roundtable"), "asset/BlueEdit.png"));
            Phone.WaitFor("Something went wrong. Please try after sometime.");
        }

        [Fact]
        public void AnEditorAddsACastWithAYoutubeLinkAndUpdatesIt()
        {
            // The phone's proxy setting sends its web traffic to this machine, where the server answers for the
            // video site's address (this machine reaches no other).
            Restart(new Dictionary<string, string> { ["http_proxy"] = Server.BaseUrl });
            SignInToWall();
            Phone.Run("menu");
            Phone.Tap("Live Cast");
            Phone.WaitFor("list: (4 rows)");
            Phone.Tap("asset/Add.png");
            Phone.WaitFor("Create Live Cast [CreateLiveCast]");
            Phone.Run($"type {Line("editor")} Closing Ceremony");
            Phone.Run($"type {Line("editor", 2)} http://www.youtube.com/files/closing-ceremony.html");
            Phone.Run("wait 1500");
            Assert.DoesNotContain("Link is not valid", Phone.Screen);
            Phone.Tap("Cast Date");
            Phone.Run("answer 2026-12-22");
            Phone.Tap("Cast Start Time");
            Phone.Run("answer 16:00");
            Phone.Tap("Cast End Time");
            Phone.Run("answer 17:30");
            Phone.Tap("SAVE");
            Phone.WaitFor("Record has been saved successfully.");
            Phone.Run("answer Ok");
            // The saved cast adds a fifth row.
            Phone.WaitFor("list: (5 rows)");
            Assert.Contains("Closing Ceremony", Phone.Screen);

            Phone.Run("tap " + LineIn(RowIndex("Closing Ceremony"), "asset/BlueEdit.png"));
            Phone.WaitFor("Update Live Cast [CreateLiveCast]");
            Phone.WaitFor("editor: Closing Ceremony");
            // Only the title changes; the wait lets the link be checked again before UPDATE.
            Phone.Run($"type {Line("editor")} Closing Ceremony and Awards");
            Phone.Run("wait 1500");
            Phone.Tap("UPDATE");
            Phone.WaitFor("Record has been updated successfully.");
            Phone.Run("answer Ok");
            Phone.WaitFor("Closing Ceremony and Awards");
            // Five casts on the server show that the update changed the cast without adding a new
            // one.
            Assert.Equal(5, Api(null, "Cast/GetCastData", new { Status = "1" })["Table"].Count());
        }

        // ------------------------------------------------------------------ helpers

        private static readonly byte[] Png =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52, 0x00, 0x00, 0x00, 0x01,
            0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4, 0x89, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x44, 0x41,
            0x54, 0x78, 0x9C, 0x63, 0xF8, 0xCF, 0xC0, 0xF0, 0x1F, 0x00, 0x05, 0x00, 0x01, 0xFF, 0x89, 0x99, 0x3D, 0x1D, 0x00, 0x00,
            0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82,
        };

        /// <summary>Asha opens the Live Wall from the menu; it asks her to sign in first, then shows the feed.</summary>
        private void SignInToWall()
        {
            // Starts as a guest; the Live Wall item asks for a login, and after it the wall opens
            // with its first page.
            Guest();
            Phone.Run("menu");
            Phone.Tap("Live Wall");
            Phone.WaitFor("[LogIn]");
            LogIn("asha@garviro.example", "Asha@123");
            Phone.WaitFor("[Wall]");
            Phone.WaitFor("list: (10 rows)");
        }

        private void OpenMyPosts()
        {
            // The edit icon opens the options, and the document icon opens the list; waiting for
            // row 0 ensures the list has loaded.
            Phone.Tap("asset/BlueEdit.png");
            Phone.Tap("asset/docBlue.png");
            Phone.WaitFor("My posts [PostList]");
            Phone.WaitFor("row 0:");
        }

        /// <summary>The lines of list row <paramref name="row"/> as printed.</summary>
        private string RowText(int row)
        {
            // Finds the row's header line and returns the lines after it, up to the next row or
            // group header, or up to the first numbered line with no indent, which ends the list.
            var lines = Phone.Screen.Split('\n');
            var start = System.Array.FindIndex(lines, l => l.Trim() == $"row {row}:");
            Assert.True(start >= 0, $"no row {row} on the screen:\n{Phone.Screen}");
            // The second pattern matches a number, two spaces and a non-space, which is a
            // top-level line; indented lines inside the row have spaces after the two.
            var rowLines = lines.Skip(start + 1).TakeWhile(l => !Regex.IsMatch(l.Trim(), @"^(row \d+|group):") && !Regex.IsMatch(l, @"^\s*\d+  \S"));
            return string.Join("\n", rowLines);
        }

        private void WaitForRow(int row, string text)
        {
            // The header check comes first, so RowText's assertion cannot fail while the screen is
            // still loading.
            Phone.WaitFor(screen => screen.Contains($"row {row}:") && RowText(row).Contains(text), $"row {row} showing '{text}'");
        }

        private int RowIndex(string text)
        {
            // Checks rows 0, 1, 2 and so on while their headers exist, and returns the first row
            // whose text contains the given text.
            for (int row = 0; Phone.Screen.Contains($"row {row}:"); row++)
                if (RowText(row).Contains(text))
                    return row;
            Assert.Fail($"no row shows '{text}':\n{Phone.Screen}");
            return -1;
        }

        /// <summary>The number of the line in list row <paramref name="row"/> that contains <paramref name="text"/>.</summary>
        private int LineIn(int row, string text)
        {
            // Only the row's lines are searched. When nothing matches, FirstOrDefault gives a
            // tuple whose Number is 0, and the assertion treats that as not found.
            var found = Lines(RowText(row)).FirstOrDefault(l => l.Text.Contains(text));
            Assert.True(found.Number > 0, $"row {row} has no line '{text}':\n{Phone.Screen}");
            return found.Number;
        }
    }
}
