/*
 * Shows one chat conversation, with a contact or a group, and keeps its messages in an
 * ObservableCollection bound to MainList. Opening the page loads the newest page of messages from
 * ApiCalls, and scrolling to the top prepends older pages. Sent messages, picked media and
 * documents are added straight away, before the server replies; messages pushed through
 * MessagingCenter are appended while the page is visible. Every change renumbers each
 * ChatDetail.Index, because Index 0 marks the top item. The DoNotReferesh flag stops the next
 * OnAppearing from reloading after a picker or detail page returns, and long-press selection
 * drives a shared SelectedItems list and a delete toolbar item.
 */
namespace GarviRo.Chat.Views
{
    using GarviRo.Chat.Models;
    using GarviRo.CustomRenderers;
    using GarviRo.Helpers;
    using GarviRo.Helpers.Converters;
    using GarviRo.Views;
    using FFImageLoading.Forms;
    using FFImageLoading.Transformations;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Convert = System.Convert;
    using DateTime = System.DateTime;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationPage : ContentPage
    {
        /// <summary>
        /// Next page number to request: LoadData copies it into ChatModel.PageIndex and then
        /// increments it, and RefreshData resets it to 1, so the 0 set in the constructor is
        /// overwritten before any request.
        /// </summary>
        private int PageIndex = 1;
        /// <summary>
        /// A false choice gives the "not available" text, and a true one gives the "enable
        /// messaging" text; EditorEnable passes !Allowed, so a disallowed chat always gets the
        /// second text.
        /// </summary>
        private string GetChatBlockMessage(bool choice)
        {
            if (!choice)
                return $"{PersonName} is not available for chat.";
            else
                return $"Enable your personal messaging to chat with {PersonName}";
        }

        /// <summary>
        /// Group entry point: forwards with IsGroup true and IsMute false, and keeps the model as
        /// groupInfo for the group info page.
        /// </summary>
        public ConversationPage(GroupInfoModel groupInfoModel) : this(groupInfoModel.GroupName, groupInfoModel.GroupProfile, groupInfoModel.GroupId, true, false, groupInfoModel)
        {

        }
        public ConversationPage(string PersonName, string PersonImageLink, string PersonId, bool IsGroup = false, bool IsMute = false, GroupInfoModel groupInfo = null)
        {
            // Must run first, because every named element used below (MainList, msgEntry,
            // TitleGrid) is created here.
            InitializeComponent();
            PageBackgroundImage.Source = Settings.BackgroundImage;
            this.groupInfo = groupInfo;
            GroupMute = IsMute;
            MainList.ItemTemplate = new MessageTemplateSelector(IsGroup);
            this.PersonName = PersonName;
            ImageLink = PersonImageLink;
            Info = new Banner { Line1 = PersonName, ImageUrl = PersonImageLink };
            // Nothing is loaded here; OnAppearing calls RefreshData, which replaces PageIndex
            // before the first request.
            ChatModel = new GetChatModel()
            {
                PageIndex = 0,
                ToContactId = PersonId,
                IsGroup = IsGroup
            };
            Items = new ObservableCollection<ChatDetail>();

            SendMessageCommand = new Command(() => SendMessage(msgEntry));
            OpenMediaCommand = new Command(() => OpenMedia(false));
            OpenCameraCommand = new Command(() => OpenMedia(true));

            // Clearing SelectedItem lets the same row be tapped again; that reset raises the event
            // a second time with null, which the next check ignores.
            MainList.ItemSelected += async (s, e) =>
            {
                if (e.SelectedItem == null)
                    return;
                MainList.SelectedItem = null;
                var currentItem = e.SelectedItem as ChatDetail;
                if (currentItem.GetMsgType == ChatDetail.MsgType.ReceiveMedia || currentItem.GetMsgType == ChatDetail.MsgType.SendMedia)
                {

                    // The detail page opens only for a link that parses as an absolute URI and for
                    // media that is not hidden; any other tap just unhides the media.
                    if (currentItem.MediaSourceLink != null && !currentItem.HideMedia && Uri.TryCreate(currentItem.MediaSourceLink, UriKind.Absolute, out _))
                    {
                        await Navigation.PushAsync(new MediaDetailPage(currentItem));
                        // Set after the push so that returning from the detail page does not
                        // reload the conversation.
                        DoNotReferesh = true;
                    }
                    else
                    {
                        currentItem.HideMedia = false;
                    }

                }
                else if (currentItem.GetMsgType == ChatDetail.MsgType.ReceivceAttachment || currentItem.GetMsgType == ChatDetail.MsgType.SendAttachment)
                {
                    if (currentItem.AttachmentLink != null)
                    {
                        GeneralMethods.OpenLink(currentItem.AttachmentLink);
                    }
                }
            };

            MainList.ItemAppearing += MainList_ItemAppearing;

            BindingContext = this;
            TitleGrid.BindingContext = Info;

            AttachKeyboardHandler();

            KeyBoardHelper.SetKeyBoardHelper(this, SendMessageGrid);

            // Holds the availability cached by an earlier EditorEnable call; when it is known, the
            // editor state is shown before the first load, with the user treated as available.
            if (ChatSettings.IsAvailabeForChat != null)
                EditorEnable(true, ChatSettings.IsAvailabeForChat == true);
        }

        /// <summary>
        /// Read once by OnAppearing and then reset, so it suppresses only one reload.
        /// </summary>
        public bool DoNotReferesh;
        public GetChatModel ChatModel;
        public string PersonName;
        private readonly string ImageLink;

        private bool _Busy;
        /// <summary>
        /// True for two seconds after the editor gains or loses focus; during that time
        /// MainList_ItemAppearing does not page in older messages.
        /// </summary>
        public bool Busy
        {
            get { return _Busy; }
            set
            {
                _Busy = value;
                OnPropertyChanged("Busy");
            }
        }
        public Banner Info { get; private set; }
        public ObservableCollection<ChatDetail> Items { get; set; }
        public Command OpenCameraCommand { get; }
        public Command OpenMediaCommand { get; }

        /// <summary>
        /// Sends a confirmed image: base64-encodes the bytes, adds the preview item on the main
        /// thread, then waits synchronously for ApiCalls.SendMessage. A null reply marks the item
        /// with error.png; otherwise the spinner is cleared, the server's media link is copied in,
        /// and MediaIsEdit is set.
        /// </summary>
        private Action<ChatDetail, byte[]> SendMediaAction
        {
            get => (messageModel, ImgeInBytes) =>
            {
                string imgData64 = Convert.ToBase64String(ImgeInBytes);
                SendMessageModel model = new SendMessageModel
                {
                    ContactId = ChatModel.ToContactId,
                    ImageName = messageModel.MediaName,
                    ImageSource = imgData64,
                    Message = messageModel.Message,
                    IsGroup = ChatModel.IsGroup
                };

                Device.BeginInvokeOnMainThread(() =>
                {
                    AddOrInsertInCollection(Items, new List<ChatDetail>() { messageModel }, false);
                });
                ChatDetail result = ApiCalls.SendMessage(model).Result;
                if (result == null)
                {
                    messageModel.LoadingImage = "error.png";
                    return;
                }
                messageModel.LoadingImage = null;
                messageModel.MediaSourceLink = result.MediaSourceLink;
                // When set, TapGestureRecognizer_Tapped passes null to GroupInfo instead of the
                // cached group model.
                MediaIsEdit = true;
            };
        }

        public Command SendMessageCommand { get; }

        bool GroupMute;
        bool MediaIsEdit;
        #region Task
        /// <summary>
        /// Appends, or prepends in order, then scrolls to the last added item and renumbers Index
        /// from 0. An empty result on an empty list adds one "start a conversation" notice instead.
        /// Example: the list holds [C, D] and an insert of [A, B] goes to positions 0 and 1, giving
        /// [A, B, C, D]. The view then scrolls to B, next to the old top. Exceptions are reported
        /// to AppCenter and not rethrown.
        /// </summary>
        public void AddOrInsertInCollection(ObservableCollection<ChatDetail> TempPosts, List<ChatDetail> result, bool IsInsert, bool FromPostAdd = false)
        {
            try
            {
                if ((result == null || !result.Any()) && TempPosts.Count == 0)
                {
                    TempPosts.Add(new ChatDetail { Message = "Send a message to start a conversation.", MessageType = ChatDetail.MsgType.TimeNotation });
                    return;
                }
                // An insert into an empty collection falls through to appending.
                if (IsInsert && TempPosts.Any())
                {
                    int i = 0;
                    foreach (var v in result)
                    {
                        TempPosts.Insert(i++, v);
                    }
                }
                else
                {
                    foreach (var v in result)
                    {
                        TempPosts.Add(v);


                    }
                }

                MainList.ScrollTo(result.LastOrDefault(), ScrollToPosition.Start, false);
                // Keeps Index equal to the position, because Index 0 is the top-of-list trigger in
                // MainList_ItemAppearing.
                for (int i = 0; i < TempPosts.Count; i++)
                {
                    TempPosts[i].Index = i;
                }
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
        }
        #endregion
        List<ChatDetail> SelectedItems;
        /// <summary>
        /// Does nothing without a selection. Sends the selected MessageIDs to
        /// ApiCalls.DeleteChatMedia without awaiting, removes the items locally, drops the cached
        /// groupInfo, renumbers, and ends selection mode.
        /// </summary>
        public void DeleteItem()
        {
            if (SelectedItems == null)
                return;
            ApiCalls.DeleteChatMedia(SelectedItems.Select(x => x.MessageID));

            SelectedItems.ForEach(x => Items.Remove(x));
            groupInfo = null;
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Index = i;
            }
            ClearSelectedItems();

        }
        /// <summary>
        /// Ignores blank or whitespace-only text. The message is shown at once with a local 24-hour
        /// time, such as "14:05"; the API call is not awaited, and its result is not used.
        /// </summary>
        public void SendMessage(CustomEditor entry)
        {
            if (string.IsNullOrWhiteSpace(entry.Text))
                return;

            ChatDetail MasterChatDetail = new ChatDetail { Index = Items.Count, Message = entry.Text, MessageType = ChatDetail.MsgType.Send, Time = DateTime.Now.ToString("HH:mm") };
            ApiCalls.SendMessage(new SendMessageModel() { ContactId = ChatModel.ToContactId, Message = entry.Text, IsGroup = ChatModel.IsGroup });
            AddOrInsertInCollection(Items, new List<ChatDetail>() { MasterChatDetail }, false);
            entry.Text = string.Empty;
        }
        /// <summary>
        /// Only messages for the open contact are shown. They are added on the main thread, and the
        /// unread counter for that contact is reset because the message has now been seen.
        /// </summary>
        void App_NotificationReceived(object sender, MessageNotificationArgs e)
        {
            if (e.ContactID == ChatModel.ToContactId)
            {
                ChatDetail message = e.Message;
                Device.BeginInvokeOnMainThread(() => AddOrInsertInCollection(Items, new List<ChatDetail>() { message }, false));
                ApiCalls.ResetCounter(ChatModel.ToContactId);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Subscribed on every appearance and unsubscribed in OnDisappearing, so there is at
            // most one subscription while the page is visible.
            MessagingCenter.Subscribe<MessageNotificationArgs>(this, "MessageReceived", item => App_NotificationReceived(null, item));
            if (!DoNotReferesh)
            {
                RefreshData();
            }
            DoNotReferesh = false;
            NotificationHandler.ClearAllNotiication();

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<MessageNotificationArgs>(this, "MessageReceived");
        }
        /// <summary>
        /// Detaches ItemAppearing while loading, so items added at the top cannot start another top
        /// load. The handler is reattached on the main thread after the items are added.
        /// </summary>
        private async Task LoadData(DirectionEnum Direction = DirectionEnum.Bottom)
        {
            MainList.ItemAppearing -= MainList_ItemAppearing;
            ChatModel.PageIndex = PageIndex++;
            Task<(ChatDetails details, bool)> task = ApiCalls.GetMessages(ChatModel);
            // The pull-to-refresh spinner is shown only for the first load; the continuation runs
            // on the UI context and clears it when the request completes.
            if (Items.Count == 0)
            {
                MainList.IsRefreshing = true;
                task.ContinueWith(_ => MainList.IsRefreshing = false, TaskScheduler.FromCurrentSynchronizationContext());
            }
            (ChatDetails details, bool isAvailableForChat) = await task;
            if (details == null)
                return;
            List<ChatDetail> messageList = details.ChatDetail;
            Info.ImageUrl = details.UserProfile;
            // Applies the server's availability values, which hide or show the editor and update
            // the cached ChatSettings value.
            EditorEnable(details.IsAvailable, isAvailableForChat);
            if (Direction == DirectionEnum.Top)
            {
                AddOrInsertInCollection(Items, messageList, true);
            }
            else
            {
                AddOrInsertInCollection(Items, messageList, false);
            }
            Device.BeginInvokeOnMainThread(() => MainList.ItemAppearing += MainList_ItemAppearing);
        }

        #region EventHandler
        /// <summary>
        /// The item with Index 0 coming into view means the user has reached the top, so the next
        /// older page is prepended unless Busy is set.
        /// </summary>
        private async void MainList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {

            var currentItem = e.Item as ChatDetail;
            if (currentItem.Index == 0 && !Busy)
            {
                await LoadData(DirectionEnum.Top);
            }
        }
        /// <summary>
        /// Picks a document; the result's Item1 is used as the name and Item2 as both the uploaded
        /// attachment and the local link. A loading item is added, the send is awaited
        /// synchronously inside the continuation, and then, on the main thread, the item gets
        /// either errorImage.png or the server's name, link and time with doc.png.
        /// </summary>
        private void OpenDocumnet(object sender, EventArgs e)
        {
            DoNotReferesh = true;
            GeneralMethods.OpenForAttachment().ContinueWith(t =>
            {
                SendMessageModel model = new SendMessageModel() { ContactId = ChatModel.ToContactId, Attachment = t.Result.Item2, AttachmentName = t.Result.Item1, IsGroup = ChatModel.IsGroup };
                ChatDetail MasterChatDetail = new ChatDetail() { AttachmentName = t.Result.Item1, MessageType = ChatDetail.MsgType.Send, Time = DateTime.Now.ToString("HH:mm"), AttachmentLink = t.Result.Item2, DocumentImage = "loadingnew.gif", IsBusy = true };
                Device.BeginInvokeOnMainThread(() => AddOrInsertInCollection(Items, new List<ChatDetail>() { MasterChatDetail }, false));
                ChatDetail result = ApiCalls.SendMessage(model).Result;
                Device.BeginInvokeOnMainThread(() =>
                {

                    MasterChatDetail.IsBusy = false;
                    if (result == null)
                    {
                        MasterChatDetail.DocumentImage = "errorImage.png";
                        return;
                    }
                    MasterChatDetail.AttachmentName = result.AttachmentName;
                    MasterChatDetail.AttachmentLink =result.AttachmentLink;
                    MasterChatDetail.Time = result.Time;
                    MasterChatDetail.DocumentImage = "doc.png";
                });
            });
        }

        #endregion
        /// <summary>
        /// Hides the editor when either flag is false. Example: UserAvailable true and Allowed
        /// false shows the banner with the "enable messaging" text; UserAvailable false and Allowed
        /// true shows "not available". Allowed is cached for the constructor of later pages.
        /// </summary>
        void EditorEnable(bool UserAvailable, bool Allowed)
        {
            UnblockFrame.IsVisible = !UserAvailable || !Allowed;
            msgEntry.IsVisible = !UnblockFrame.IsVisible;
            if (UnblockFrame.IsVisible)
            {
                UserMsgText.Text = GetChatBlockMessage(!Allowed);
            }

            ChatSettings.IsAvailabeForChat = Allowed;
        }
        /// <summary>
        /// Opens the camera or the gallery. Null bytes in the picker result mean nothing was
        /// chosen. The preview uses a stream factory that builds a new MemoryStream on each call,
        /// so the image can be read more than once. Nothing is sent until the detail page calls
        /// SendMediaAction with the picked bytes.
        /// </summary>
        private void OpenMedia(bool Camera = false)
        {
            // Set before the picker opens, so returning from the picker does not reload the
            // conversation.
            DoNotReferesh = true;
            Task<Tuple<byte[], string>> currentTask = Camera ? GeneralMethods.OpenCamera() : GeneralMethods.OpenGallery();

            currentTask.ContinueWith(t =>
            {
                if (t.Result.Item1 == null)
                    return;
                ImageSource MediaSourceActual = ImageSource.FromStream(() => new System.IO.MemoryStream(t.Result.Item1));
                var messageModel = new ChatDetail()
                {
                    Index = Items.Count,
                    MessageType = ChatDetail.MsgType.Send,
                    Time = DateTime.Now.ToString("HH:mm"),
                    MediaSourceActual = MediaSourceActual,
                    LoadingImage = "loadingnew.gif",
                    MediaName = t.Result.Item2,
                    MediaSourceLink = "test"
                };
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The image is sent only when confirmed on the detail page, which invokes
                    // SendMediaAction with the picked bytes.
                    await Navigation.PushAsync(new MediaDetailPage(messageModel, () => SendMediaAction.Invoke(messageModel, t.Result.Item1), true));
                    DoNotReferesh = true;
                });
            });

        }
        /// <summary>
        /// Starts over from page 1 with an empty list, and resets the unread counter only after the
        /// load finishes.
        /// </summary>
        private async void RefreshData()
        {
            PageIndex = 1;
            Items.Clear();
            await LoadData(DirectionEnum.Bottom);
            ApiCalls.ResetCounter(ChatModel.ToContactId);
        }
        /// <summary>
        /// Raises the Info change on the main thread, so calls from any thread are accepted.
        /// </summary>
        void ShowBanner()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OnPropertyChanged(nameof(Info));
            });
        }


        /// <summary>
        /// A long press toggles the item's selection. On Android the back button is hidden while
        /// selecting, and the delete toolbar item is added only once. Deselecting every item leaves
        /// an empty list, not null, so selection mode stays on until ClearSelectedItems runs.
        /// </summary>
        public void HoldItemSelected(object bindingContext)
        {

            if (bindingContext is ChatDetail chatDetail)
            {
                chatDetail.IsSelected = !chatDetail.IsSelected;
                if (Device.RuntimePlatform == Device.Android)
                {
                    NavigationPage.SetHasBackButton(this, false);
                }

                if (SelectedItems == null)
                    SelectedItems = new List<ChatDetail>();

                if (chatDetail.IsSelected)
                {
                    SelectedItems.Add(chatDetail);
                    if (!ToolbarItems.Contains(GetToolbarItem))
                    {
                        ToolbarItems.Add(GetToolbarItem);
                    }
                }
                else
                {
                    SelectedItems.Remove(chatDetail);
                }


            }
        }

        ToolbarItem _ToolbarItem;
        /// <summary>
        /// Created once and reused, so Contains and Remove in this class match the same instance.
        /// Only the "Yes" choice of the action sheet deletes.
        /// </summary>
        ToolbarItem GetToolbarItem => _ToolbarItem ?? (_ToolbarItem = new ToolbarItem()
        {
            Icon = "delete.png",
            Text = "Delete",
            Order = ToolbarItemOrder.Default,
            Command = new Command(async () =>
            {
                var result = await DisplayActionSheet("Are you sure ?", null, null, "Yes", "No");
                if ("Yes" == result)
                {
                    DeleteItem();
                }
            })
        });
        /// <summary>
        /// Requires SelectedItems to be non-null. It unmarks every item, ends selection mode,
        /// removes the delete button and restores the back button.
        /// </summary>
        void ClearSelectedItems()
        {
            SelectedItems.ForEach(x => x.IsSelected = false);
            SelectedItems = null;
            ToolbarItems.Remove(GetToolbarItem);
            NavigationPage.SetHasBackButton(this, true);
        }

        #region Keyboard
        private void AttachKeyboardHandler()
        {
            msgEntry.Unfocused += UnSelectedFunction;
            msgEntry.Focused += UnSelectedFunction;
        }
        private void RemoveKeyboardHandler()
        {

            msgEntry.Unfocused -= UnSelectedFunction;
            msgEntry.Focused -= UnSelectedFunction;
        }
        /// <summary>
        /// Any focus change sets Busy for 2000 ms. Both handlers are detached for that window, so
        /// repeated focus events cannot stack timers; they are reattached on the UI context when it
        /// ends.
        /// </summary>
        private void UnSelectedFunction(object sender, FocusEventArgs args)
        {
            Busy = true;
            RemoveKeyboardHandler();
            Task.Delay(2000).ContinueWith(_ =>
            {
                AttachKeyboardHandler();
                Busy = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        #endregion
        /// <summary>
        /// While items are selected, back only cancels the selection and returns true to keep the
        /// page open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (SelectedItems != null)
            {
                ClearSelectedItems();
                return true;
            }
            return base.OnBackButtonPressed();
        }
        GroupInfoModel groupInfo;
        /// <summary>
        /// For a group, opens GroupInfo with the cached model, or with null after a media send or a
        /// delete. The page is given a callback that stores the mute state and one that reloads the
        /// title. Otherwise, the contact's profile is fetched and shown.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (ChatModel.IsGroup)
            {

                await Navigation.PushAsync(new GroupInfo(MediaIsEdit ? null : groupInfo, ChatModel.ToContactId, (IsMute) => GroupMute = IsMute, async () =>
                    {
                        // GroupInfo may hold its own copy of the group, so the renamed or
                        // re-pictured group is read again for the title; a failed read leaves the
                        // title as it was.
                        groupInfo = await ApiCalls.GetGroupDetail(ChatModel.ToContactId);
                        if (groupInfo == null)
                            return;
                        Info.Line1 = groupInfo.GroupName;
                        Info.ImageUrl = string.IsNullOrEmpty(groupInfo.GroupProfile) ? "GroupIcon.png" : groupInfo.GroupProfile;
                        OnPropertyChanged(nameof(Info));
                    }, GroupMute));
            }
            else
            {
                await Navigation.PushAsync(new ProfilePage(await ApiCalls.GetProfileDetails(ChatModel.ToContactId), this));
            }
        }

        /// <summary>
        /// Tells LoadData whether a page is prepended (Top) or appended (Bottom).
        /// </summary>
        public enum DirectionEnum
        {
            Top = 0,
            Bottom = 1
        }
    }

}
