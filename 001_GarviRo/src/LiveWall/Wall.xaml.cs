/*
 * Shows a paged wall of posts with search, likes, comment and edit navigation, and a banner that
 * announces new posts arriving by push notification. Two collections back the list: Posts for the
 * normal feed and SearchResultPosts whenever SearchEntry has text, and each load picks between
 * them by that text at call time. LoadData fetches a page through ApiCalls.GetWallPost and hands
 * it to AddOrInsertInCollection, which appends or inserts and renumbers every item's Index, which
 * MainList_ItemAppearing then uses to request the next page. Busy drives the loading indicator and
 * is shared by page loads and like calls. Push notifications reach the page through the static
 * WallPage and collect posts in TempPostsForNotification until the banner tap inserts them at the
 * top.
 */
using Microsoft.AppCenter.Analytics;
using GarviRo.LiveWall.BusinessLogic;
using GarviRo.LiveWall.Model;
using PagingList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using FFImageLoading.Forms;
using FFImageLoading.Cache;
using GarviRo.Helpers;
using GarviRo;
using GarviRo.LiveCast.Views;
namespace GarviRo.LiveWall
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wall : BaseContentPage
    {
        /// <summary>
        /// Set to the most recently constructed page, so PushNotificationRecieved acts on whichever
        /// Wall was built last.
        /// </summary>
        public static Wall WallPage;
        /// <summary>
        /// Tasks registered through TaskAdder that are still running; Busy stays true while any
        /// remain.
        /// </summary>
        readonly List<Task> CurrentTask;
        public Wall()
        {
            InitializeComponent();
            CurrentTask = new List<Task>();
            // The page is its own binding context, so XAML bindings resolve against the properties
            // and commands declared here.
            BindingContext = this;
            Posts = new ObservableCollection<PostDataModel>();
            SearchResultPosts = new ObservableCollection<PostDataModel>();
            // On Android the list is bound to Posts from the start; on iOS ItemsSource is set only
            // when the first items reach an empty collection in AddOrInsertInCollection.
            if (Device.RuntimePlatform == Device.Android)
                MainList.ItemsSource = Posts;
            LikeClickedCommand = new Command(item =>
            {
                var post = item as PostDataModel;
                LikeClicked(post);
            });
            // Opens the detail page and, through DetailPage's static LikeAndCommetChanged event,
            // copies back the like state (the sender, cast to bool) and the like and comment
            // counts from the tuple onto this post.
            CommentClicked = new Command(async item =>
            {
                var data = item as PostDataModel;
                await Navigation.PushAsync(new DetailPage(data.PostId));
                DetailPage.LikeAndCommetChanged += (s, e) =>
                 {
                     data.IsLiked = (bool)s;
                     data.LikeCount = e.Item1;
                     data.CommentCount = e.Item2;
                 };
            });
            // The parameter is the row's Grid, not the post; it is kept in SelctedItemView so
            // UpdateCollection can later clear that row's cached image, and the post is read from
            // the grid's BindingContext.
            EditCommand = new Command(async item =>
            {
                SelctedItemView = item as Grid;
                var data = SelctedItemView?.BindingContext as PostDataModel;
                await Navigation.PushAsync(new EditPostPage(data));
            });

            ChangeMenuFrameVisibility = new Command<VisualElement>((VisualElement visualelement) =>
            {
                visualelement.IsVisible = !visualelement.IsVisible;
            });

            MainList.IsPullToRefreshEnabled = true;
            // iOS overlays a custom indicator spanning five rows of MainGrid and bound to Busy;
            // other platforms bind the list's own refreshing spinner to Busy instead.
            if (Device.RuntimePlatform == Device.iOS)
            {
                var act_indicator = new Views.CustomActivityIndicator();
                act_indicator.SetBinding(IsVisibleProperty, "Busy");
                MainGrid.Children.Add(act_indicator);
                Grid.SetRowSpan(act_indicator, 5);
                SearchEntry.TextColor = Color.Black;
            }
            else
            {
                MainList.SetBinding(ListView.IsRefreshingProperty, "Busy");
            }
            WallPage = this;
        }
        /// <summary>
        /// Removes the post with the given id from Posts only; search results are untouched. When
        /// no post matches, Find yields null and the collection is left as it was.
        /// </summary>
        public void RefreshWallList(int wallId = 0)
        {
            if (Posts != null)
            {
                var item = Posts.ToList().Find(x => x.PostId == wallId);
                Posts.Remove(item);
            }
        }
        /// <summary>
        /// A new delegate is built on each read; parameters that are not a PostDataModel are
        /// ignored.
        /// </summary>
        public Action<object> AttachmentAction => new Action<object>(item =>
                                                   {
                                                       if (item is PostDataModel context)
                                                       {
                                                           Helpers.GeneralMethods.DownloadFileUsingNatve(context.Attachment, context.AttachmentName);
                                                       }
                                                   });
        /// <summary>
        /// Marks the page busy while the task runs. The continuation runs on completion, fault or
        /// cancellation, and clears Busy only when no tracked task is left: with two like calls
        /// running, the first finishing leaves a count of 1 and Busy true, and the second brings it
        /// to 0 and Busy false.
        /// </summary>
        private void TaskAdder(Task task)
        {
            if (task == null) return;
            Busy = true;
            CurrentTask.Add(task);
            task.ContinueWith(_ =>
            {
                CurrentTask.Remove(task);
                if (CurrentTask.Count > 0)
                    return;
                Busy = false;
            });
        }

        public Command<VisualElement> ChangeMenuFrameVisibility { get; }
        public Command LikeClickedCommand { get; }
        public Command AttachmentCommand { get; }
        public Command CommentClicked { get; }

        public ObservableCollection<PostDataModel> Posts { get; set; }
        ObservableCollection<PostDataModel> SearchResultPosts { get; set; }
        bool isPostAvailable;
        public bool IsPostAvailable
        {
            get => isPostAvailable;
            set
            {
                isPostAvailable = value;
                OnPropertyChanged(nameof(IsPostAvailable));
            }
        }
        int unReadPostCount = 0;
        /// <summary>
        /// Zero hides the banner; 1 gives singular text and 3 gives "3 New posts are available.",
        /// both showing it. The setter raises change notifications only for BannerText and
        /// IsPostAvailable, not for this property.
        /// </summary>
        public int UnReadPostCount
        {
            get => unReadPostCount;
            set
            {
                unReadPostCount = value;
                if (value == 0)
                {
                    IsPostAvailable = false;
                }
                else
                {
                    if (value == 1)
                        BannerText = $"{value} New post is available.";
                    else
                        BannerText = $"{value} New posts are available.";
                    IsPostAvailable = true;
                }
            }
        }

        string bannerText;
        public string BannerText
        {
            get => bannerText;
            set
            {
                bannerText = value;
                OnPropertyChanged(nameof(BannerText));
            }
        }

        bool _Busy;
        /// <summary>
        /// The field is set at once, but the change notification is posted to the main thread
        /// because TaskAdder's continuation may set this off the UI thread.
        /// </summary>
        public bool Busy
        {
            get => _Busy;
            set
            {
                _Busy = value;
                Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(Busy)));
            }
        }

        Command refreshCommand;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public Command RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new Command(() =>
                    {
                        RefreshData();
                    });
                }

                return refreshCommand;
            }
        }

        /// <summary>
        /// Starts the active list over: clears the unread count and pending notification posts,
        /// empties the collection in use (search results while the entry has text) and requests the
        /// first page. LoadData is not awaited, so this returns before the page arrives.
        /// </summary>
        private void RefreshData()
        {
            UnReadPostCount = 0;
            TempPostsForNotification = null;
            ObservableCollection<PostDataModel> TempPosts = string.IsNullOrEmpty(SearchEntry.Text) ? Posts : SearchResultPosts;
            if (TempPosts is null) { }
            else TempPosts.Clear();
            LoadData(WallSearch.DirectionEnum.Top, SearchEntry.Text);
            if (Device.RuntimePlatform == Device.iOS)
            {
                MainList.IsRefreshing = false;
            }
        }

        /// <summary>
        /// Bottom continues from the last loaded post; any other direction starts from cursor 0
        /// with 2 comments per post instead of 5. Pages hold 10 posts. Errors are logged to App
        /// Center Analytics and swallowed, and Busy is cleared in every case.
        /// </summary>
        async Task LoadData(WallSearch.DirectionEnum Direction = WallSearch.DirectionEnum.Bottom, string SearchText = null)
        {
            try
            {
                Busy = true;
                ObservableCollection<PostDataModel> TempPosts = string.IsNullOrEmpty(SearchEntry.Text) ? Posts : SearchResultPosts;
                int CommentCount = 5;
                int PostId = -1;
                // For Bottom, the last post's id is sent as the paging cursor, so the next older
                // page is fetched. An empty collection keeps -1.
                if (Direction == WallSearch.DirectionEnum.Bottom)
                {
                    if (TempPosts != null && TempPosts.Count != 0)
                    {
                        PostId = TempPosts[TempPosts.Count - 1].PostId;
                    }
                }
                else
                {
                    PostId = 0;
                    CommentCount = 2;
                }
                WallSearch filter = new WallSearch()
                {
                    PostId = PostId,
                    Direction = Direction,
                    PageSize = 10,
                    CommCount = CommentCount,
                    SearchText = SearchText
                };

                // On iOS the native spinner is switched off at once, since the custom indicator
                // bound to Busy shows the loading.
                if (Device.RuntimePlatform == Device.iOS)
                    MainList.IsRefreshing = false;

                // The paging result is passed on as a List<PostDataModel>, which it derives from.
                BasePagingList<PostDataModel> pageResult = await ApiCalls.GetWallPost(filter);

                if (pageResult != null)
                {
                    // Both are appended: Bottom results are the older posts below the last one, and
                    // Top results fill the collection that RefreshData has just emptied.
                    this.AddOrInsertInCollection(TempPosts, pageResult, false);
                }
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent($"Get Wall Post API threw error. \n{ex.Message}{ex.StackTrace}");
            }
            finally
            {
                if (Device.RuntimePlatform == Device.iOS)
                    Busy = false;
                else
                    Busy = false;
            }
        }

        /// <summary>
        /// With IsInsert and a non-empty target, the result goes on top in its own order: inserting
        /// A,B into [C] gives [A,B,C]. Otherwise it is appended, which also covers an insert into
        /// an empty collection. Either way every Index is rewritten to its position afterwards.
        /// Exceptions are swallowed.
        /// </summary>
        public void AddOrInsertInCollection(ObservableCollection<PostDataModel> TempPosts, List<PostDataModel> result, bool IsInsert, bool FromPostAdd = false)
        {
            try
            {
                if (IsInsert && TempPosts.Any())
                {
                    var index = 0;
                    foreach (var item in result)
                    {
                        TempPosts.Insert(index++, item);
                    }
                    // FromPostAdd scrolls the list back to the new first post without animation.
                    if (FromPostAdd && TempPosts.Any())
                        MainList.ScrollTo(TempPosts.FirstOrDefault(), ScrollToPosition.Start, false);
                }
                else
                {
                    var isNewAdded = !TempPosts.Any();
                    foreach (var item in result)
                    {
                        TempPosts.Add(item);
                    }
                    // On iOS the list gets its ItemsSource only when the first items land in a
                    // collection that was empty.
                    if (Device.RuntimePlatform == Device.iOS && isNewAdded)
                    {
                        MainList.ItemsSource = TempPosts;
                    }
                }
                for (int i = 0; i < TempPosts.Count; i++)
                {
                    TempPosts[i].Index = i;
                }
                GeneralMethods.ApplyNoRecord(TempPosts, MainList);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Replaces the post with the same PostId at the same position. The image cache of the row
        /// remembered by EditCommand is cleared first, even when no post matches. Null inputs or no
        /// match leave the collection unchanged.
        /// </summary>
        public void UpdateCollection(ObservableCollection<PostDataModel> TempPosts, PostDataModel result)
        {
            if (TempPosts is null || result is null)
                return;

            var child = SelctedItemView?.Children?.FirstOrDefault(x => x is CachedImage);
            if (child is CachedImage img)
            {
                CachedImage.InvalidateCache(img.Source, CacheType.All, true);
            }

            PostDataModel post = null;
            int indexPost = -1;
            var count = TempPosts.Count;
            for (int i = 0; i < count; i++)
            {
                if (TempPosts[i].PostId == result.PostId)
                {
                    post = TempPosts[i];
                    indexPost = i;
                    break;
                }
            }
            if (post is null || indexPost < 0)
                return;

            // Removing then inserting at the same index makes the collection raise remove and add
            // notifications, so the list rebuilds that row with the new object.
            TempPosts.RemoveAt(indexPost);
            TempPosts.Insert(indexPost, result);
        }

        /// <summary>
        /// Expands the floating menu: the edit button hides and three icons fade in from 0 to 1
        /// over 300 ms. FadeTo is not awaited, so all three animate together.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            EditButton.IsVisible = false;
            ImgAddPost.IsVisible = true;
            ImgPostList.IsVisible = true;
            ImgClose.IsVisible = true;

            ImgPostList.Opacity = 0;
            ImgAddPost.Opacity = 0;
            ImgClose.Opacity = 0;

            ImgPostList.FadeTo(1, 300);
            ImgAddPost.FadeTo(1, 300);
            ImgClose.FadeTo(1, 300);
        }

        /// <summary>
        /// Loads the next older page when the item at the last position appears and nothing is
        /// busy: with 10 posts the count is 9, so the item with Index 9 triggers it. Busy is also
        /// true while like calls run, so paging waits for them.
        /// </summary>
        private void MainList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var count = (string.IsNullOrEmpty(SearchEntry.Text) ? Posts.Count : SearchResultPosts.Count) - 1;
            if ((e.Item as PostDataModel).Index == count && Busy == false)
            {
                LoadData(WallSearch.DirectionEnum.Bottom, SearchEntry.Text);
            }
        }

        /// <summary>
        /// Clearing the text switches the list back to Posts; search results stay in their
        /// collection until the next search.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                MainList.ItemsSource = Posts;
                GeneralMethods.ApplyNoRecord<PostDataModel>(Posts, MainList);
            }
        }
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            SearchEntry.Text = string.Empty;
        }

        /// <summary>
        /// An empty submission is ignored. Previous results are cleared, the search is started
        /// without awaiting, and the list switches to SearchResultPosts at once so results appear
        /// as they arrive.
        /// </summary>
        private void SearchEntry_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(SearchEntry.Text))
                return;
            SearchResultPosts.Clear();
            LoadData(WallSearch.DirectionEnum.Top, SearchEntry.Text);
            MainList.ItemsSource = SearchResultPosts;
        }

        private void SearchEntry_Focused(object sender, FocusEventArgs e)
        {
        }

        private void SearchEntry_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(SearchEntry.Text))
                return;
        }
        /// <summary>
        /// Opens the side menu of the app's main MasterDetailPage.
        /// </summary>
        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            (Application.Current.MainPage as MasterDetailPage).IsPresented = true;
        }
        /// <summary>
        /// Posts fetched after push notifications, newest first, waiting for the banner tap;
        /// RefreshData resets it to null.
        /// </summary>
        List<PostDataModel> TempPostsForNotification;
        /// <summary>
        /// Banner tap inserts the waiting posts at the top of Posts and hides the banner.
        /// </summary>
        private void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            if (TempPostsForNotification != null)
                AddOrInsertInCollection(Posts, TempPostsForNotification, true);
            UnReadPostCount = 0;
        }

        /// <summary>
        /// Static entry point for notification handling; the load is started without awaiting.
        /// </summary>
        public static void PushNotificationRecieved()
        {
            WallPage.LoadDataForPushNotification();
        }

        /// <summary>
        /// With nothing waiting, requests from cursor 0 with 2 comments per post; otherwise passes
        /// the newest waiting post's id as cursor with direction Bottom. Errors are swallowed and
        /// Busy is cleared in every case.
        /// </summary>
        async Task LoadDataForPushNotification()
        {
            try
            {
                Busy = true;
                ObservableCollection<PostDataModel> TempPosts = string.IsNullOrEmpty(SearchEntry.Text) ? Posts : SearchResultPosts;
                int PostId = -1;

                int CommentCount = 5;
                if (TempPostsForNotification == null || TempPostsForNotification.Count == 0)
                {
                    TempPostsForNotification = new List<PostDataModel>();
                    CommentCount = 2;
                    PostId = 0;
                }
                else
                {
                    // The first item is the newest, since results are inserted at the front.
                    PostId = TempPostsForNotification.FirstOrDefault().PostId;
                }

                WallSearch filter = new WallSearch()
                {
                    PostId = PostId,
                    Direction = WallSearch.DirectionEnum.Bottom,
                    PageSize = 10,
                    CommCount = CommentCount
                };
                var result = await ApiCalls.GetWallPost(filter);
                // The fetched posts are kept, newest first, for the banner tap to insert, and the
                // banner shows how many are waiting.
                if (result != null && result.Count > 0)
                {
                    // New results go in front, so with 3 waiting and 2 fetched the banner shows 5.
                    TempPostsForNotification.InsertRange(0, result);
                    UnReadPostCount = TempPostsForNotification.Count;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Selection is cleared right away so the same row can be tapped again; clearing raises
        /// this handler again with null, which the guard returns on.
        /// </summary>
        private void MainList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is null)
                return;
            MainList.SelectedItem = null;
        }

        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The like state flips at once so the UI reacts before the server replies. The count shown
        /// is then taken from the server's result, or the flip is undone when the call fails.
        /// </summary>
        private async void LikeClicked(PostDataModel Post)
        {
            GeneralMethods.PlayLikeSound();
            Post.IsLiked = !Post.IsLiked;
            var task = ApiCalls.LikeClicked(Post.PostId, Post.IsLiked);
            // Keeps Busy true until the server replies, which also holds back paging in
            // MainList_ItemAppearing.
            TaskAdder(task);
            var result = await task;
            // A failed call gives null: the like is undone and the user is told.
            if (result == null)
            {
                Post.IsLiked = !Post.IsLiked;
                AlertMessages.ShowAlert(CommonUtilities.CommonData.commonData.CustomError);
                return;
            }

            Post.LikeCount = result.LikeCount;
        }
        Grid SelctedItemView;

        /// <summary>
        /// Each appearance collapses the menu, resumes the chat banner and reloads from the top;
        /// with search text present it reloads the search results instead of Posts.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CloseIcons();
            ChatUnReadBanner.OnAppearing();
            RefreshData();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ChatUnReadBanner.OnDisappearing();
        }
        public Command EditCommand { get; }

        private void TapGestureRecognizer_Tapped_5(object sender, EventArgs e)
        {
            // The callback removes a post from Posts by id when PostList reports it.
            Navigation.PushAsync(new PostList((int wallId) =>
            {
                RefreshWallList(wallId);
            }));
        }
        private void TapGestureRecognizer_Tapped_6(object sender, EventArgs e)
        {
            Navigation.PushAsync(new EditPostPage(null));

        }
        private void TapGestureRecognizer_Tapped_7(object sender, EventArgs e)
        {
            CloseIcons();
        }

        /// <summary>
        /// Collapses the floating menu back to the single edit button.
        /// </summary>
        public void CloseIcons() {
            ImgAddPost.IsVisible = false;
            ImgPostList.IsVisible = false;
            ImgClose.IsVisible = false;
            EditButton.IsVisible = true;
        }
        #region UnImplemented
        /// <summary>
        /// Returns at once; loading goes through RefreshData from OnAppearing instead.
        /// </summary>
        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }
        #endregion
    }
}
