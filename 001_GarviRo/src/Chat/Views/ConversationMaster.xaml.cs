/*
 * Shows a paged list of chat conversations, with pull-to-refresh, loading of the next page at the
 * end of the list, search, and a long-press selection mode for pinning and muting conversations.
 * Page data comes from ApiCalls into the Items collection, and each item's Index is rewritten
 * after every batch so the scroll handler can tell when the last row appears. TaskAdder tracks
 * running tasks and keeps Busy true until the last one ends, which drives the refresh indicator.
 * Selection mode is marked by the hidden navigation bar; four lists record the selected items by
 * their pin and mute state, and the current pin and mute actions are derived from those lists.
 * Incoming message notifications update or reorder a row, or reload the page when no loaded row
 * matches.
 */
using GarviRo.Chat.Models;
using GarviRo.CustomRenderers;
using GarviRo.Helpers;
using GarviRo.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationMaster : BaseContentPage
    {
        /// <summary>
        /// Backing collection for the list in normal mode, filled page by page by LoadData and
        /// reordered by ReplaceMessageWithNewOne.
        /// </summary>
        private readonly ObservableCollection<ConversationMasterModel> Items;
        /// <summary>
        /// Receives LoadData batches when a search text is given, kept apart from Items.
        /// </summary>
        private ObservableCollection<ConversationMasterModel> SearchResultPosts { get; }
        /// <summary>
        /// Top makes a batch go in front of the existing rows; Bottom appends it.
        /// </summary>
        public enum DirectionEnum
        {
            Top, 
            Bottom
        };
        public Command ItemSelectedCommand { get; }
        public Command HoldSelectedCommand { get; }
        /// <summary>
        /// Tasks still running, as registered by TaskAdder; Busy clears only once this is empty.
        /// </summary>
        private readonly List<Task> CurrentTask;
        /// <summary>
        /// Next page number to request; LoadData post-increments it and RefreshData resets it to 1.
        /// </summary>
        private int PageIndex = 1;
        private bool _Busy;
        /// <summary>
        /// Gates end-of-list paging: set by RefreshData, cleared when long-press selection starts.
        /// </summary>
        private bool LoadingRequired;
        public ConversationMaster()
        {

            InitializeComponent();
            CurrentTask = new List<Task>();
            Items = new ObservableCollection<ConversationMasterModel>();
            SearchResultPosts = new ObservableCollection<ConversationMasterModel>();
            MainList.RefreshCommand = new Command(() => RefreshData());
            ItemSelectedCommand = new Command(ItemSelectedAction);
            HoldSelectedCommand = new Command(HoldSelectedAction);
            SelectedPinConverastions = new List<ConversationMasterModel>();
            SelectedUnPinConversations = new List<ConversationMasterModel>();
            SelectedMuteConverastions = new List<ConversationMasterModel>();
            SelectedUnMuteConversations = new List<ConversationMasterModel>();
            Command SettingsCommand = new Command(() => Navigation.PushAsync(new ChatSettings()));
            var CreateGroupCommand = new Command(() => CreateGroup());
            

            // On iOS the list's ItemsSource is left unset here and assigned in
            // AddOrInsertInCollection once the first batch arrives, and a separate indicator bound
            // to Busy spans the grid; elsewhere IsRefreshing is bound to Busy.
            if (Device.RuntimePlatform == "iOS")
            {
                var indicator = new CustomActivityIndicator();
                indicator.SetBinding(CustomActivityIndicator.IsVisibleProperty, nameof(Busy));

                MainGrid.Children.Add(indicator);
                Grid.SetRowSpan(indicator, 3);
            }                
            else
            {
                MainList.SetBinding(ListView.IsRefreshingProperty, nameof(Busy));
                MainList.ItemsSource = Items;
            }

            this.ToolbarItems.Add(new ToolbarItem
            {
                Text = "Settings",
                Order = ToolbarItemOrder.Secondary,
                Command = SettingsCommand,
                Icon = "SettingsWhite.png"
            });
            this.ToolbarItems.Add(new ToolbarItem
            {
                Text = "New Group",
                Order = ToolbarItemOrder.Secondary,
                Command = CreateGroupCommand
            });
            BindingContext = this;
        }
        /// <summary>
        /// Ignores null tasks; with two tasks added, Busy stays true after the first finishes and
        /// turns false only when the second finishes. The continuation runs on the captured UI
        /// context, so the list and Busy are touched on the thread that called this.
        /// </summary>
        void TaskAdder(Task task)
        {
            if (task == null) return;
            Busy = true;
            CurrentTask.Add(task);
            task.ContinueWith(_ =>
            {
                CurrentTask.Remove(task);
                if (CurrentTask.Count > 0) return;
                Busy = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// Shows or toggles the mute-duration popup. The option list is fetched once and cached in
        /// MuteForDetail.MuteForDetailList; on that first fetch the first option is preselected,
        /// and a null or empty result leaves the popup hidden.
        /// </summary>
        void FillMutePopVisible()
        {
            if (MuteList.ItemsSource == null)
            {
                if (MuteForDetail.MuteForDetailList == null)
                {
                    var gettask = ApiCalls.MuteForDetail();
                    TaskAdder(gettask);
                    gettask.ContinueWith(t =>
                    {
                        if (t.Result == null || t.Result.MuteForDetail.Count < 1) return;
                        MuteForDetail.MuteForDetailList = t.Result.MuteForDetail;
                        t.Result.MuteForDetail[0].IsSelected = true;
                        MuteList.ItemsSource = t.Result.MuteForDetail;
                        GeneralMethods.HideOrShowTheView(MutePopup);
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                    return;
                }
                MuteList.ItemsSource = MuteForDetail.MuteForDetailList;
                GeneralMethods.HideOrShowTheView(MutePopup);
            }
            else
            {
                GeneralMethods.HideOrShowTheView(MutePopup);
            }  
        }
        /// <summary>
        /// Opens the conversation for the tapped row, then clears the list selection after
        /// navigation so the same row can be tapped again.
        /// </summary>
        private async void MainList_ItemSelected(ListView sender, object SelectedItem)
        {
            if (!(SelectedItem is ConversationMasterModel res)) return;
            await Navigation.PushAsync(new ConversationPage(res.ContactName, res.Profile, res.ContactId, res.IsGroup, res.IsMute));
            sender.SelectedItem = null;
        }

        /// <summary>
        /// On Android the setter also writes MainList.IsRefreshing directly, alongside the binding
        /// set in the constructor.
        /// </summary>
        public bool Busy
        {
            get { return _Busy; }
            set
            {
                _Busy = value;
                if (Device.RuntimePlatform == "Android") MainList.IsRefreshing = value;
                OnPropertyChanged(nameof(Busy));
            }
        }
        /// <summary>
        /// Reloads from page 1: empties Items, re-enables paging and inserts the first page through
        /// TaskAdder so Busy follows the request.
        /// </summary>
        private void RefreshData()
        {
            LoadingRequired = true;
            PageIndex = 1;
            Items.Clear();
            TaskAdder(LoadData(DirectionEnum.Top));
            if (Device.RuntimePlatform == "iOS") MainList.IsRefreshing = false;
        }

        /// <summary>
        /// Fetches page PageIndex and increments it, so after a refresh the first call asks for
        /// page 1 and the next scroll load for page 2. A non-empty SearchText sends the batch to
        /// SearchResultPosts instead of Items. Exceptions are reported to AppCenterMethods and not
        /// rethrown, so the returned task completes normally.
        /// </summary>
        public async Task LoadData(DirectionEnum Direction = DirectionEnum.Bottom, string SearchText = null)
        {
            try
            {
                ObservableCollection<ConversationMasterModel> TempPosts;
                List<ConversationMasterModel> result;
                TempPosts = string.IsNullOrEmpty(SearchText) ? Items : SearchResultPosts;
                var receiveChatTask = ApiCalls.GetConversationMasterModels(PageIndex++);
                Busy = true;
                result = await receiveChatTask;
                Busy = false;
                if (Direction == DirectionEnum.Top)
                    AddOrInsertInCollection(TempPosts, result, true);
                else
                    AddOrInsertInCollection(TempPosts, result, false);

                // The no-record state is applied from Items, not from the collection just filled.
                GeneralMethods.ApplyNoRecord(Items, MainList, "NoRecord.png", "Chat not started yet.");
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        /// <summary>
        /// Inserting into a non-empty collection keeps the batch order at the front: batch [a, b]
        /// into [x, y] gives [a, b, x, y]. An empty collection always takes the append path. A null
        /// or empty batch changes nothing, not even the indexes.
        /// </summary>
        void AddOrInsertInCollection(ObservableCollection<ConversationMasterModel> TempPosts,
            List<ConversationMasterModel> result, bool IsInsert, bool FromPostAdd = false)
        {
            try
            {
                if (result == null || result.Count < 1) return;
                if (IsInsert && TempPosts.Any())
                {
                    var index = 0;
                    foreach (var Post in result)
                        TempPosts.Insert(index++, Post);
                    if (FromPostAdd && TempPosts.Any())
                        MainList.ScrollTo(TempPosts.FirstOrDefault(), ScrollToPosition.Center, false);
                }
                else
                {
                    // On iOS the list gets its ItemsSource (always Items) only when the first
                    // batch lands in an empty collection.
                    var setItemSource = !TempPosts.Any();
                    foreach (var Post in result)
                        TempPosts.Add(Post);
                    if (Device.RuntimePlatform == "iOS" && setItemSource)
                        MainList.ItemsSource = Items;
                }
                // Renumbers every row 0..n-1 after each change; MainList_ItemAppearing compares
                // against these numbers.
                for (var i = 0; i < TempPosts.Count; i++)
                    TempPosts[i].Index = i;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        /// <summary>
        /// Loads the next page when the row whose Index equals Items.Count - 1 appears; with 20
        /// rows, the row with Index 19 triggers it. Skipped while Busy, or while LoadingRequired is
        /// false after a long-press.
        /// </summary>
        void MainList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (Busy || !LoadingRequired) return;
            var thresholdIndex = Items.Count - 1;
            if ((e.Item as ConversationMasterModel).Index == thresholdIndex)
                LoadData();
        }
        private async void GoToContatList(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ContactTabbedPage(false));

        }


        #region Message Receiver

        /// <summary>
        /// Subscriptions here are paired with removals in OnDisappearing, so returning to the page
        /// does not register the handlers twice.
        /// </summary>
        protected override void OnAppearing()
        {
            IsFirstTime = true;
            base.OnAppearing();
            MessagingCenter.Subscribe<MessageNotificationArgs>(this
                , "MessageReceived", item => App_NotificationReceived(null, item));
            MainList.ItemAppearing += MainList_ItemAppearing;
            NotificationHandler.ClearAllNotiication();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<MessageNotificationArgs>(this, "MessageReceived");
            MainList.ItemAppearing -= MainList_ItemAppearing;
        }
        /// <summary>
        /// A null argument means a full reload, posted to the main thread; otherwise the matching
        /// row is updated.
        /// </summary>
        void App_NotificationReceived(object sender, MessageNotificationArgs e)
        {
            try
            {
                if (e is null)
                    Device.BeginInvokeOnMainThread(() => RefreshData());
                else ReplaceMessageWithNewOne(e);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }

        }

        /// <summary>
        /// Finds the first row with the message's ContactId. If none is loaded, the whole list
        /// reloads. Otherwise the row gets the new text and one more pending message, and is moved:
        /// pinned rows go to index 0, unpinned rows go before the first unpinned row, or to the end
        /// if every remaining row is pinned. Example: [P1, P2, A, B, C] with a message for C
        /// becomes [P1, P2, C, A, B].
        /// </summary>
        void ReplaceMessageWithNewOne(MessageNotificationArgs args)
        {
            var oldItemIndex = -1;
            ConversationMasterModel oldItem = null;
            for (var i = 0; i < Items.Count; i++)
            {
                if (Items[i].ContactId != args.ContactID) continue;
                oldItem = Items[i];
                oldItemIndex = i;
                break;
            }
            if (oldItem == null)
            {
                RefreshData();
                return;
            }
            oldItem.LastMessage = args.Message.Message;
            oldItem.PendingMessage++;
            oldItem.OnPropertyChanged(nameof(ConversationMasterModel.LastMessage));
            oldItem.OnPropertyChanged(nameof(ConversationMasterModel.PendingMessage));
            OnPropertyChanged(nameof(ConversationMasterModel.PendingMessage));
            OnPropertyChanged(nameof(ConversationMasterModel.GetFontAttributes));
            OnPropertyChanged(nameof(ConversationMasterModel.PendingMessageVisible));
            OnPropertyChanged(nameof(ConversationMasterModel.BadgeWidth));
            // The row is removed before the target index is computed, so the search for the first
            // unpinned row does not find the row itself.
            Items.RemoveAt(oldItemIndex);
            var index = oldItem.IsPin ? 0 : Items.Count;
            if (!oldItem.IsPin)
            {
                for (var i = 0; i < Items.Count; i++)
                {
                    if (Items[i].IsPin) continue;
                    index = i;
                    break;
                }
            }
            Items.Insert(index, oldItem);
        }
        #endregion        

        #region Select Item
        /// <summary>
        /// Each selected item sits in exactly one of the pin lists and one of the mute lists,
        /// chosen by its IsPin and IsMute when it was selected.
        /// </summary>
        private List<ConversationMasterModel> SelectedUnMuteConversations;
        private List<ConversationMasterModel> SelectedMuteConverastions;
        private List<ConversationMasterModel> SelectedUnPinConversations;
        private List<ConversationMasterModel> SelectedPinConverastions;
        private enum MuteStatus
        {
            Mute, UnMute, NoAction
        }
        private enum PinStatus
        {
            Pin, Unpin, NoAction
        }
        /// <summary>
        /// Image name for the mute toolbar button, from CurrentMuteStatus; null when the selection
        /// mixes muted and unmuted rows.
        /// </summary>
        public string MuteText
        {
            get
            {
                switch (CurrentMuteStatus)
                {
                    case MuteStatus.Mute:
                        return "soundUnmuteWhite.png";
                    case MuteStatus.UnMute:
                        return "soundWhite.png";
                    default:
                        return null;
                }
            }
        }
        /// <summary>
        /// Image name for the pin button; null when the selection mixes pinned and unpinned rows.
        /// </summary>
        public string PinText
        {
            get
            {
                switch (CurrentPinStatus)
                {
                    case PinStatus.Pin:
                        return "Pin.png";
                    case PinStatus.Unpin:
                        return "Unpin.png";
                    default:
                        return null;
                }
            }
        }
        /// <summary>
        /// Only MuteText is re-raised here; the pin setter below also raises its own name and
        /// AlternateNavigationVisible.
        /// </summary>
        private MuteStatus CurrentMuteStatus
        {
            set
            {
                _MuteStatus = value;
                OnPropertyChanged(nameof(MuteText));
            }
            get { return _MuteStatus; }
        }
        private PinStatus CurrentPinStatus
        {
            set
            {
                _GetPinStatus = value;
                OnPropertyChanged(nameof(CurrentPinStatus));
                OnPropertyChanged(nameof(PinText));
                OnPropertyChanged(nameof(AlternateNavigationVisible));
            }
            get { return _GetPinStatus; }
        }

        PinStatus _GetPinStatus;
        MuteStatus _MuteStatus;
        public bool AlternateNavigationVisible
        {
            get
            {
                return SelectedCount > 0;
            }
        }
        /// <summary>
        /// Counts each selected item once, because every selected item is in exactly one of the two
        /// pin lists.
        /// </summary>
        public int SelectedCount
        {
            get
            {
                return SelectedUnPinConversations.Count + SelectedPinConverastions.Count;
            }
        }
        /// <summary>
        /// Toggles one item in selection mode, which hides the navigation bar and turns off
        /// pull-to-refresh. The item is added to or removed from the list matching its current pin
        /// and mute state. The action is then derived: all selected pinned gives Unpin, none pinned
        /// gives Pin, a mix gives NoAction, and the mute action follows the same rule. Deselecting
        /// the last item leaves selection mode.
        /// </summary>
        void OnHoldItemSelected(ConversationMasterModel item)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            MainList.IsPullToRefreshEnabled = false;
            List<ConversationMasterModel> PinConversations;
            List<ConversationMasterModel> MuteConversations;
            if (item.IsPin)
                PinConversations = SelectedPinConverastions;
            else
                PinConversations = SelectedUnPinConversations;
            if (item.IsMute)
                MuteConversations = SelectedMuteConverastions;
            else
                MuteConversations = SelectedUnMuteConversations;
            if (item.IsSelected)
            {
                PinConversations.Remove(item);
                MuteConversations.Remove(item);
            }
            else
            {
                PinConversations.Add(item);
                MuteConversations.Add(item);
            }

            item.IsSelected = !item.IsSelected;

            var anyPin = SelectedPinConverastions.Any();
            var anyUnpin = SelectedUnPinConversations.Any();
            var anyMute = SelectedMuteConverastions.Any();
            var anyUnmute = SelectedUnMuteConversations.Any();
            if (!anyPin && !anyUnpin && !anyMute && !anyUnmute)
            {
                ClearSelection();
                return;
            }
            else
            {
                if (anyPin && anyUnpin)
                    CurrentPinStatus = PinStatus.NoAction;
                else if (anyPin)
                    CurrentPinStatus = PinStatus.Unpin;
                else
                    CurrentPinStatus = PinStatus.Pin;
                if (anyMute && anyUnmute)
                    CurrentMuteStatus = MuteStatus.NoAction;
                else if (anyMute)
                    CurrentMuteStatus = MuteStatus.UnMute;
                else
                    CurrentMuteStatus = MuteStatus.Mute;
            }
            OnPropertyChanged(nameof(SelectedCount));
        }
        /// <summary>
        /// In selection mode back clears the selection and consumes the press instead of leaving
        /// the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (NavigationPage.GetHasNavigationBar(this))
                return base.OnBackButtonPressed();
            return ClearSelection();
        }
        /// <summary>
        /// Returns true at once when the navigation bar is already shown, as there is then no
        /// selection. Otherwise it unmarks every listed item, empties the four lists, resets both
        /// actions to NoAction and restores the bar, pull-to-refresh and, on iOS, the margin.
        /// </summary>
        private bool ClearSelection()
        {
            if (NavigationPage.GetHasNavigationBar(this)) return true;
            SelectedPinConverastions.ForEach(x => x.IsSelected = false);
            SelectedPinConverastions.Clear();
            SelectedUnPinConversations.ForEach(x => x.IsSelected = false);
            SelectedUnPinConversations.Clear();
            CurrentPinStatus = PinStatus.NoAction;
            SelectedMuteConverastions.ForEach(x => x.IsSelected = false);
            SelectedMuteConverastions.Clear();
            SelectedUnMuteConversations.ForEach(x => x.IsSelected = false);
            SelectedUnMuteConversations.Clear();
            CurrentMuteStatus = MuteStatus.NoAction;
            if (Device.RuntimePlatform == "iOS")
                MainGrid.Margin = new Thickness();
            NavigationPage.SetHasNavigationBar(this, true);
            MainList.IsPullToRefreshEnabled = true;
            return true;
        }
        /// <summary>
        /// A tap opens the conversation in normal mode and toggles the row in selection mode; the
        /// shown navigation bar is what tells the two apart.
        /// </summary>
        Action<object> ItemSelectedAction
        {
            get
            {
                return item =>
                {
                    if (NavigationPage.GetHasNavigationBar(this))
                        MainList_ItemSelected(MainList, item);
                    else
                    {
                        if (!(item is ConversationMasterModel res)) return;
                        OnHoldItemSelected(res);
                    }
                };
            }
        }
        /// <summary>
        /// A long-press enters selection mode with the held row. On iOS the grid gets a 20-unit top
        /// margin, which ClearSelection removes. Paging stays off until the next RefreshData.
        /// </summary>
        Action<object> HoldSelectedAction
        {
            get
            {
                return item =>
                {

                    if (!(item is ConversationMasterModel res)) return;
                    if (Device.RuntimePlatform == "iOS")
                        MainGrid.Margin = new Thickness(0, 20, 0, 0);
                    OnHoldItemSelected(res);
                    LoadingRequired = false;
                };

            }
        }
        void BackArrowClicked(object sender, EventArgs e)
        {
            ClearSelection();
        }
        /// <summary>
        /// Runs on a background task tracked by TaskAdder. The request lists the selected rows plus
        /// every loaded row already in the target state, so pinning 2 rows while 2 are pinned sends
        /// 4 ids. More than 3 shows an alert and sends nothing, leaving the selection in place. The
        /// lists are copied with ToList before ClearSelection empties them, and Wait blocks this
        /// background task until the call ends, before the selection is cleared and the list is
        /// reloaded.
        /// </summary>
        void PinClicked(object sender, EventArgs e)
        {


            TaskAdder(Task.Run(() =>
            {
                List<ConversationMasterModel> conversations;
                var IsPin = CurrentPinStatus == PinStatus.Pin;
                if (IsPin) conversations = SelectedUnPinConversations.ToList();
                else conversations = SelectedPinConverastions.ToList();
                Items.Where(x => x.IsPin == IsPin).ToList().ForEach(x =>
               {
                   if (conversations.IndexOf(x) < 0) conversations.Add(x);
               });
                if (IsPin && conversations.Count > 3)
                {
                    AlertMessages.ShowAlertFromTask("Maximum 3 pins are allowed.");
                    return;
                }
                ApiCalls.PinOrUnpinChat(new ChatPinSend()
                {
                    IsPinned = IsPin,
                    ToId = conversations.Select(x => x.ContactId).ToList()
                }).Wait();
                Device.BeginInvokeOnMainThread(() =>
                {
                    ClearSelection();
                    RefreshData();
                });

            }));


        }
        /// <summary>
        /// Muting first asks for a duration through the popup, and a second press hides it; unmute
        /// or a mixed selection runs MuteAction at once, which then unmutes the muted rows.
        /// </summary>
        void MuteClicked(object sender, EventArgs e)
        {
            if (CurrentMuteStatus == MuteStatus.Mute)
            {
                if (!MutePopup.IsVisible)
                    FillMutePopVisible();
                else
                    GeneralMethods.HideOrShowTheView(MutePopup);
            }
            else
                Task.Run(MuteAction);
        }
        /// <summary>
        /// The duration chosen in the popup is read by GetMuteTime inside MuteAction.
        /// </summary>
        void OkMuteClicked(object sender, EventArgs e)
        {
            GeneralMethods.HideOrShowTheView(MutePopup);
            Task.Run(MuteAction);
        }
        void CancelMuteClicked(object sender, EventArgs e)
        {
            GeneralMethods.HideOrShowTheView(MutePopup);
        }
        /// <summary>
        /// Picks the unmuted rows to mute or the muted rows to unmute, updates their flags on the
        /// main thread and sends their ids. The id list is built here before ClearSelection is
        /// queued, so clearing the selection list does not empty the request. An unmute sends the
        /// current time as MuteFor. The API task is not awaited.
        /// </summary>
        Action MuteAction
        {
            get
            {
                return () =>
                {
                    try
                    {
                        List<ConversationMasterModel> conversations;
                        var IsMute = CurrentMuteStatus == MuteStatus.Mute;
                        if (IsMute) conversations = SelectedUnMuteConversations;
                        else conversations = SelectedMuteConverastions;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            conversations.ForEach(x =>
                           {
                               x.IsMute = IsMute;
                               x.IsSelected = false;
                           });
                        });
                        var MuteToList = new List<string>();
                        conversations.ForEach(x => MuteToList.Add(x.ContactId));
                        ApiCalls.MuteOrUnmuteChat(new ChatMuteSend()
                        {
                            IsMuted = IsMute,
                            MuteTo = MuteToList,
                            MuteFor = IsMute ? GetMuteTime() : DateTime.Now
                        });
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ClearSelection();
                        });
                    }
                    catch(Exception ex)
                    {
                        AppCenterMethods.TrackError(ex);
                    }
                    
                };
            }
        }
        /// <summary>
        /// Maps the selected option id to an end time: 1 is one hour, 2 eight hours, 3 one day, 4
        /// seven days, 5 thirty days, 6 365 days; id 2 at 10:00 gives 18:00. Id 7 returns
        /// DateTime.MaxValue, because adding TimeSpan.MaxValue to now would overflow. Any other id
        /// leaves a zero span and returns now. With no option selected the lookup throws, and
        /// MuteAction reports the exception.
        /// </summary>
        DateTime GetMuteTime()
        {
            var id = MuteForDetail.MuteForDetailList.FirstOrDefault(x => x.IsSelected).Id;
            TimeSpan span = new TimeSpan();
            switch (id)
            {
                case 1:
                    span = TimeSpan.FromHours(1);
                    break;
                case 2:
                    span = TimeSpan.FromHours(8);
                    break;
                case 3:
                    span = TimeSpan.FromDays(1);
                    break;
                case 4:
                    span = TimeSpan.FromDays(7);
                    break;
                case 5:
                    span = TimeSpan.FromDays(30);
                    break;
                case 6:
                    span = TimeSpan.FromDays(365);
                    break;
                case 7:
                    span = TimeSpan.MaxValue;
                    break;
            }
            if (span == TimeSpan.MaxValue) return DateTime.MaxValue;
            return DateTime.Now.Add(span);
        }
        void CreateGroup()
        {
            Navigation.PushAsync(new ContactTabbedPage(true));

        }
        /// <summary>
        /// Only a change to checked is handled. The tapped option is matched by Id so exactly one
        /// option stays selected.
        /// </summary>
        void CustomRadio_CheckedChanged(object sender, bool e)
        {
            if (!e) return;
            if (!(sender is CustomRadio rb)) return;
            if (!(rb.BindingContext is MuteForDetail MuteFor)) return;
            // The radio raises CheckedChanged before it stores its value, so the tapped option
            // is selected here as well.
            MuteForDetail.MuteForDetailList.ForEach(x =>
            {
                x.IsSelected = MuteFor.Id == x.Id;
            });
            // Setting ItemsSource to null and back rebinds the list to the same list object, so
            // the rows show the new IsSelected values.
            MuteList.ItemsSource = null;
            MuteList.ItemsSource = MuteForDetail.MuteForDetailList;
        }
        #endregion

        /// <summary>
        /// Clearing the search text puts the list back on Items; a non-empty text leaves the source
        /// as it is.
        /// </summary>
        private void MainSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(e.NewTextValue))
                MainList.ItemsSource = Items;
        }

        /// <summary>
        /// Not awaited; results are appended to SearchResultPosts by LoadData.
        /// </summary>
        private void MainSearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            LoadData(DirectionEnum.Bottom, MainSearchBar.Text);

        }

        /// <summary>
        /// Returns at once while the refresh keeps running under TaskAdder, so Busy, not this task,
        /// reports when loading ends.
        /// </summary>
        protected override Task LoadDataAsync()
        {
            RefreshData();
            return Task.CompletedTask;
        }

        private void DeleteChatClicked(object sender, EventArgs e)
        {

        }
    }
}
