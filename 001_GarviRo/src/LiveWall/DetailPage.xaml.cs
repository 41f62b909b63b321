/*
 * Shows one wall post with its likes and comments, and lets the user like it, add, edit and delete
 * comments, and edit the post. The constructor wires the commands and starts LoadData, which
 * fetches the post and rebuilds the comment list, the like strip and the counts. Later actions
 * call the server first and then either reload everything (likes) or patch the local comment list
 * and rebind it (comments). Editing a comment is a mode held in EditSelectedComment and
 * EditSelectedCommentView: EditCommentCommand enters it and CommentEditCancel leaves it. Every
 * rebind raises the static LikeAndCommetChanged event so other pages can show the new counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarviRo.Helpers;
using GarviRo.LiveWall.BusinessLogic;
using GarviRo.LiveWall.Model;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.LiveWall
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : ContentPage
    {
        /// <summary>
        /// Static, so subscribers outlive any one page; the sender is the boxed IsLiked flag and
        /// the tuple holds (like count, comment count).
        /// </summary>
        public static event EventHandler<Tuple<int, int>> LikeAndCommetChanged;

        /// <summary>
        /// Null when no one is logged in, since LogInModel is read with a null-conditional.
        /// </summary>
        public string ProfileImageLink => Helpers.LoginHelper.LogInModel?.UserPhoto;

        public Command EditCommentCommand { get; }
        public Command DeleteCommand { get; }
        public Command EditCommand { get; }
        /// <summary>
        /// Post whose details LoadData fetches; set once in the constructor.
        /// </summary>
        int WallId;
        /// <summary>
        /// Non-null only while a comment is being edited; SendComment and SaveChangeComment use it
        /// to choose update over insert.
        /// </summary>
        Comments EditSelectedComment;
        View EditSelectedCommentView;
        StackLayout SelctedItemView;
        DetailsPageModel detailsPageModel;


        public Command<VisualElement> ChangeMenuFrameVisibility { get; }

        /// <summary>
        /// The one view that OpenMenu hid most recently, so it can be shown again when another is
        /// opened.
        /// </summary>
        View LastOpend;

        /// <summary>
        /// CommentId of -1 means no comment to scroll to; any other value scrolls to that comment
        /// once loading ends.
        /// </summary>
        public DetailPage(int WallId, int CommentId = -1)
        {
            this.WallId = WallId;
            EditCommand = new Command(async (item) =>
            {
                SelctedItemView = item as StackLayout;
                var data = SelctedItemView?.BindingContext as PostDataModel;
                // Where this page is the root (opened from a notification), the saved editor returns here, so
                // the post is loaded again, once, as the server now holds it.
                EventHandler reload = null;
                reload = async (s, e) =>
                {
                    Appearing -= reload;
                    await LoadData();
                };
                Appearing += reload;
                await Navigation.PushAsync(new EditPostPage(data));
            });

            // Toggles the given element, so one command serves both opening and closing a menu
            // frame.
            ChangeMenuFrameVisibility = new Command<VisualElement>((visualelement) =>
            {
                visualelement.IsVisible = !visualelement.IsVisible;
            });
            InitializeComponent();
            MainListView.ItemTemplate = new DataTemplate(CreateCommentCell);
            KeyBoardHelper.SetKeyBoardHelper(this, EditorGird);
            // Clearing the selection raises ItemSelected again with null, which the first check
            // ignores; rows therefore never stay highlighted.
            MainListView.ItemSelected += (s, e) =>
            {
                if (e.SelectedItem == null)
                    return;

                MainListView.SelectedItem = null;
            };
            // Enters edit mode: dims the row, hides its menu and the send button, copies the text
            // into the entry, and starts tracking changes to enable saving.
            EditCommentCommand = new Command((item) =>
             {
                 // An edit already open is cancelled first, so its row is restored and its handler
                 // removed before this one is added.
                 if (EditSelectedCommentView != null)
                     CommentEditCancel(null, null);
                 EditSelectedCommentView = item as View;
                 EditSelectedCommentView.Opacity = 0.4;
                 var outerFrame = EditSelectedCommentView.FindByName<Frame>("frameMenu");
                 outerFrame.IsVisible = SendButton.IsVisible = false;
                 LastOpend = null;
                 EditSelectedComment = outerFrame.BindingContext as Comments;
                 CommentEditOptions.IsVisible = true;
                 msgEntry.Text = EditSelectedComment.CommentText;
                 msgEntry.TextChanged += Editor_TextChanged;
                 msgEntry.Focus();

             });
            // Hides the tapped menu and clears LastOpend before asking for confirmation, so no
            // menu stays open either way.
            DeleteCommand = new Command((item) =>
            {

                var SelectedFrameItem = item as View;
                SelectedFrameItem.IsVisible = false;
                LastOpend = null;
                DeleteComment(SelectedFrameItem.BindingContext as Comments);

            });
            // LoadData runs unawaited so the constructor can finish; the scroll below waits on its
            // task instead.
            var ParentTask = LoadData();
            if (CommentId != -1)
            {
                ParentTask.ContinueWith((t) =>
                {
                    // ContinueWith may run off the UI thread, so the list is touched only on the
                    // main thread. A failed load leaves the model null or without the comment, and
                    // nothing scrolls.
                    Device.BeginInvokeOnMainThread(() =>
                        {
                            if (detailsPageModel?.UserComments == null)
                                return;
                            var SelectedComment = detailsPageModel.UserComments.FirstOrDefault(x => x.CommentId == CommentId);
                            if (SelectedComment == null)
                                return;
                            MainListView.ScrollTo(SelectedComment, ScrollToPosition.Start, true);
                        });

                });
            }

        }
        /// <summary>
        /// Reloads the whole post; on any failure the error is tracked, a generic alert shows, and
        /// the previous model stays in place if it was already loaded.
        /// </summary>
        async Task LoadData()
        {
            try
            {
                Indicator.IsVisible = true;
                detailsPageModel = await ApiCalls.GetWallDetails(WallId);
                // Stored on the static Comments field so each comment can compare itself with the
                // logged-in person.
                Comments.LoginPeronId = detailsPageModel.PostDetails.LoginPersonContatId;
                // The server data gives the liked state only through the like list, so it is
                // derived here.
                detailsPageModel.PostDetails.IsLiked = detailsPageModel.LikeList.Any(x => x.PersonId == Comments.LoginPeronId);
                MainListView.BindingContext = detailsPageModel.PostDetails;
                RefreshListItemSource();
                GetHorizontalLikes(likesView, detailsPageModel.LikeList.Select(x => x.ImageSource).ToList());

                int Index = 0;
                // Numbers the comments 0, 1, 2 in list order after they are bound.
                detailsPageModel.UserComments.ForEach(x => x.Index = Index++);
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
                AlertMessages.ShowAlert(CommonUtilities.CommonData.commonData.CustomError);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        /// <summary>
        /// ItemsSource is cleared first because the list is the same object each time; assigning
        /// that same reference again would not rebuild the rows.
        /// </summary>
        private void RefreshListItemSource()
        {
            MainListView.ItemsSource = null;
            MainListView.ItemsSource = detailsPageModel.UserComments;
            detailsPageModel.PostDetails.CommentCount = detailsPageModel.UserComments.Count;
            LikeAndCommetChanged?.Invoke(detailsPageModel.PostDetails.IsLiked, new Tuple<int, int>(detailsPageModel.LikeList.Count, detailsPageModel.UserComments.Count));

        }

        /// <summary>
        /// Builds a strip of at most six round avatars. Three likes give three columns and no extra
        /// image; with six or more, the loop stops after the sixth column, Index ends at 6, and a
        /// dots image in column 6 opens the full like list.
        /// </summary>
        public void GetHorizontalLikes(ContentView contentView, List<string> list)
        {
            if (list == null || !list.Any())
            {
                contentView.IsVisible = false;
                return;
            }

            var grid = new Grid { HorizontalOptions = LayoutOptions.Start, BackgroundColor = Color.White };

            int Index = 0;
            foreach (var item in list)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                if (Index == 5)
                    break;
                else
                    Index++;
            }

            Index = 0;
            var Transformations = new List<FFImageLoading.Work.ITransformation> { new FFImageLoading.Transformations.CircleTransformation() };
            // Index is reset so each column gets the image at the same position in the list.
            grid.ColumnDefinitions.ToList().ForEach(x =>
            {
                grid.Children.Add(new CachedImage { Source = list[Index], Aspect = Aspect.AspectFit, WidthRequest = 40, HeightRequest = 40, HorizontalOptions = LayoutOptions.Start, Transformations = Transformations, ErrorPlaceholder = "Group9.png", LoadingPlaceholder = "Group9.png" }, Index++, 0);
            });
            if (Index == 6)
            {
                grid.HorizontalOptions = LayoutOptions.FillAndExpand;
                var DotImage = new CachedImage { Source = "dotCircle.png", Aspect = Aspect.AspectFit, WidthRequest = 40, HeightRequest = 40, Transformations = Transformations };
                
                var dotsTap = new TapGestureRecognizer();
                dotsTap.Tapped += async (s, e) =>
                {
                        await Navigation.PushAsync(new WallLike(detailsPageModel.LikeList));
                };
                DotImage.GestureRecognizers.Add(dotsTap);
                grid.Children.Add(DotImage, Index, 0);
            }
            contentView.Content = grid;
            contentView.IsVisible = true;
        }

        /// <summary>
        /// Hides the tapped view and shows again the one hidden before, so at most one row has its
        /// menu open.
        /// </summary>
        void OpenMenu(object sender, EventArgs e)
        {
            var SelectedFrame = sender as View;
            SelectedFrame.IsVisible = false;
            if (LastOpend != null)
                LastOpend.IsVisible = true;
            LastOpend = sender as View;
        }
        /// <summary>
        /// Sends the opposite of the current like state, then reloads the post to get the new like
        /// list and counts.
        /// </summary>
        async void LikeClicked(PostDataModel Post)
        {
            if (Post == null)
                return;
            GeneralMethods.PlayLikeSound();
            await ApiCalls.LikeClicked(Post.PostId, !Post.IsLiked);
            await LoadData();
        }
        void LikeClick(object sender, EventArgs e)
        {
            LikeClicked(detailsPageModel?.PostDetails);
        }

        void FocusEntry(object sender, EventArgs e)
        {
            msgEntry.Focus();
        }
        /// <summary>
        /// With an edit open the entry text updates that comment; otherwise CommentId 0 asks for a
        /// new one.
        /// </summary>
        void SendComment(object sender, EventArgs e)
        {
            if (EditSelectedComment == null)
            {
                CommentApiCall();
            }
            else
            {
                CommentApiCall(EditSelectedComment.CommentId);
            }
        }
        /// <summary>
        /// Empty text sends nothing. The text is read before the first await, so a caller may clear
        /// the entry right after starting this.
        /// </summary>
        async void CommentApiCall(int CommentId = 0)
        {
            try
            {
                if (string.IsNullOrEmpty(msgEntry.Text))
                    return;
                Indicator.IsVisible = true;
                var comment = await ApiCalls.CommentInsertOrUpdate(detailsPageModel.PostDetails.PostId, CommentId, msgEntry.Text);
                // A failed call gives null: the user is told, and the list keeps what the server holds.
                if (comment == null)
                {
                    AlertMessages.ShowAlert(CommonUtilities.CommonData.commonData.CustomError);
                    return;
                }
                UpdateOrInsertComment(comment);
                msgEntry.Text = string.Empty;
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
        /// <summary>
        /// A comment not yet in the list goes to the top; a known one replaces the old entry in its
        /// place. The list is then rebound and scrolled to it.
        /// </summary>
        private void UpdateOrInsertComment(Comments comment)
        {
            var pos = detailsPageModel.UserComments.FindIndex(x => x.CommentId == comment.CommentId);
            if (pos < 0)
                detailsPageModel.UserComments.Insert(0, comment);
            else
            {
                detailsPageModel.UserComments.RemoveAt(pos);
                detailsPageModel.UserComments.Insert(pos, comment);
            }
            RefreshListItemSource();
            MainListView.ScrollTo(comment, ScrollToPosition.Start, true);

        }
        async void DeleteComment(Comments comment)
        {
            if (comment == null)
                return;
            // The server is asked only after the user confirms; the local list changes only if the
            // server reports success.
            if (await DisplayAlert("", "Do you want to delete the comment?", "Yes", "Cancel"))
            {
                var result = await ApiCalls.DeleteComment(detailsPageModel.PostDetails.PostId, comment.CommentId, comment.CommentText, comment.CommentedBy);
                if (result)
                {
                    detailsPageModel.UserComments.Remove(comment);
                    RefreshListItemSource();
                }
                else
                    AlertMessages.ShowAlert("Unable to delete comment." + Environment.NewLine +" Please try again after some time");
            }
        }
        /// <summary>
        /// Leaves edit mode. It reads EditSelectedCommentView, so it must only be called while an
        /// edit is open.
        /// </summary>
        void CommentEditCancel(object sender, EventArgs e)
        {
            msgEntry.Unfocus();
            msgEntry.TextChanged -= Editor_TextChanged;
            msgEntry.Text = string.Empty;
            CommentEditOptions.IsVisible = false;
            EditSelectedComment = null;
            EditSelectedCommentView.Opacity = 1.0;
            EditSelectedCommentView = null;
            SaveChangeLabel.Opacity = 0.4;
            SendButton.IsVisible = true;
        }
        /// <summary>
        /// Full opacity is the enabled state set by Editor_TextChanged. The call starts the update
        /// with the current text, and edit mode then ends at once without waiting for it.
        /// </summary>
        void SaveChangeComment(object sender, EventArgs e)
        {
            if ((sender as View).Opacity == 1.0)
            {
                if (EditSelectedComment != null)
                    CommentApiCall(EditSelectedComment.CommentId);
                CommentEditCancel(null, null);
            }
        }
        /// <summary>
        /// Saving stays dimmed while the text matches the original, so an unchanged comment cannot
        /// be re-sent.
        /// </summary>
        void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EditSelectedComment.CommentText == e.NewTextValue)
                SaveChangeLabel.Opacity = 0.4;
            else
                SaveChangeLabel.Opacity = 1.0;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Caps the entry at its laid-out width so long text wraps rather than widening it.
            msgEntry.MaxWidth = msgEntry.Width;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Drops every subscriber of the static event, so a page that wants later counts has to
            // subscribe again.
            LikeAndCommetChanged = null;
        }
        double _EditorSize;
        /// <summary>
        /// Setting this also applies the value as the entry's maximum width.
        /// </summary>
        public double EditorSize
        {
            get
            {
                return _EditorSize;
            }
            set
            {
                _EditorSize = value;
                msgEntry.MaxWidth = _EditorSize;
            }
        }
    }
}
