/*
 * Shows a paged, pull-to-refresh list of wall posts loaded from the API, with edit and delete
 * commands on each item. The public constructor starts with an empty list and adds a toolbar
 * search button. That button pushes a second instance through the private constructor, handing
 * over the loaded items and the current page index. In that search instance a custom search bar
 * switches the list to a separate result collection. The SearchText field, which the shared loader
 * function reads, filters each API page request.
 */
using GarviRo.Helpers;
using GarviRo.LiveWall.BusinessLogic;
using GarviRo.LiveWall.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.LiveWall
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostList : ContentPage
    {
        /// <summary>
        /// Called with the post's WallId after a successful delete; the search instance gets the
        /// same callback, so deletions made there also reach the caller.
        /// </summary>
        private Action<int> AnyAction;
        private readonly int PageIndex;
        private string SearchText;
        /// <summary>
        /// Remembers the last view hidden by a tap, so that tapping another one makes this one
        /// visible again.
        /// </summary>
        private View LastOpend;
        public Command EditCommand { get; set; }
        public Command DeleteCommand { get; set; }
        public ObservableCollection<PagingList.IIndexedItemsSource> Postlist { get; set; }
        public ObservableCollection<PagingList.IIndexedItemsSource> SearchPostlist { get; set; }
        /// <summary>
        /// OnAppearing starts a full load only while this is true; in the search instance it stays
        /// true only if the handed-over list was empty.
        /// </summary>
        private bool FirstTime = true;
        public PostList(Action<int> ActionOnDeletePost)
        {
            InitializeComponent();

            AnyAction = ActionOnDeletePost;
            // One collection serves both roles, so the pages the list loads end up in Postlist,
            // which the search button hands on.
            Postlist = listview.IndexedItemsSource = new ObservableCollection<PagingList.IIndexedItemsSource>();
            StartUp();
            
            ToolbarItems.Add(new ToolbarItem("Search", "search.png" ,async()=> 
            {
                // The current PageIndex goes along so the search page can keep paging from the
                // same position.
                await Navigation.PushAsync(new PostList(Postlist, listview.PageIndex, ActionOnDeletePost));
            }));

        }
        private PostList(ObservableCollection<PagingList.IIndexedItemsSource> Postlist, int PageIndex, Action<int> ActionOnDeletePost)
        {
            {
                InitializeComponent();
                if (Device.RuntimePlatform == Device.iOS)
                    MainGrid.Margin = new Thickness(0, 20, 0, 0);
                AnyAction = ActionOnDeletePost;
                StartUp();
                // The items are copied into a new collection, so later changes on this page leave
                // the caller's collection as it was.
                this.Postlist = listview.IndexedItemsSource = new ObservableCollection<PagingList.IIndexedItemsSource>(Postlist);
                SearchPostlist = new ObservableCollection<PagingList.IIndexedItemsSource>();
                NavigationPage.SetHasNavigationBar(this, false);
                CustomRenderers.SearchBar bar = new CustomRenderers.SearchBar(Postlist, SearchPostlist, listview,
                   (searchText, ResetData) =>
                   {
                       // searchText and ResetData are ignored here; the filter comes from
                       // SearchText, which TextChanged keeps updated. The list then resets and
                       // reloads from the result collection.
                       listview.IndexedItemsSource = SearchPostlist;
                       listview.ResetList();
                       listview.StartLoadingData();

                       return Task.CompletedTask;
                   },
                   () =>
                   {
                       Navigation.PopAsync();
                   });
                bar.SwitchToOriginalList += () =>
                  {

                      // Brings back the copied list and the page index saved when this page was
                      // built.
                      listview.RelaodList(this.Postlist, this.PageIndex);
                  };
                bar.SearchEntryView.TextChanged += (s, e) =>
                {
                    SearchText = e.NewTextValue;
                };
                Appearing += (s, e) =>
                 {
                     bar.SearchEntryView.Focus();
                 };
                MainGrid.Children.Add(bar.Content, 0, 0);
            }
            // Set after the block, so the list keeps paging from where the original page stopped.
            this.PageIndex = PageIndex;
            listview.PageIndex = this.PageIndex;
            FirstTime = this.Postlist.Count == 0;
        }
        private void StartUp()
        {
            listview.Refreshing += (s, e) =>
               {
                   listview.ResetList();
                   listview.StartLoadingData();

               };
            EditCommand = new Command(EditPost);
            DeleteCommand = new Command(DeletePost);
            // Each page request sends the current SearchText; on the main page nothing assigns it.
            listview.ItemSourceFunc = (pageIndex, token) => ApiCalls.GetPostList(pageIndex, SearchText).Result.PostLst;
            listview.LoadingChanged += (s, e) =>
            {
                listview.IsRefreshing = e;
                // Runs each time loading ends, against whichever collection is the current source.
                if (e == false)
                {
                    GeneralMethods.ApplyNoRecord(listview.IndexedItemsSource, listview);
                }
            };
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (FirstTime)
            {
                listview.ResetList();
                listview.StartLoadingData();
            }
            FirstTime = false;
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var view = sender as View;
            // Hides the tapped view and makes the previously hidden one visible again.
            view.IsVisible = false;
            if (LastOpend != null)
                LastOpend.IsVisible = true;
            LastOpend = view;
        }
        private async void DeletePost(object view)
        {
            try
            {
                if (!(view is View v))
                    return;
                // The view is hidden before the confirmation dialog, whether or not the user
                // confirms.
                v.IsVisible = false;
                if (!(v.BindingContext is PostListModel post))
                    return;
                if (await DisplayAlert("Delete Post", "Are you sure.", "Yes", "No"))
                {
                    listview.IsRefreshing = true;
                    if (await ApiCalls.DeletePost(post.WallId))
                    {
                        // Removes the post from the current source, which on the search page is
                        // the result collection.
                        listview.IndexedItemsSource.Remove(post);
                        AnyAction?.Invoke(post.WallId);
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // Clears the refresh indicator on every path: declined, failed or succeeded.
                listview.IsRefreshing = false;
            }
        }

        private void EditPost(object view)
        {
            var v = view as View;
            if (v == null)
                return;
            v.IsVisible = false;
            PostListModel post = v.BindingContext as PostListModel;
            if (post == null)
                return;
            // Copies the list item's fields into the model used by the edit page.
            PostDataModel dataModel = new PostDataModel
            {
                PostId = post.WallId,
                Attachment = post.Attachment,
                AttachmentName = post.AttachmentName,
                ImageName = post.ImageName,
                ImageSource = post.Image,
                PostTitle = post.Title,
                PostedBy = post.PostedBy,
                PostText = post.Post,
                Reason = post.Reason,
                Status = post.Status
            };
            // The push is not awaited, so this method returns before the edit page is shown.
            Navigation.PushAsync(new EditPostPage(dataModel));
        }
    }
}
