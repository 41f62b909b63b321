/*
 * Shows a chat group's details page (name, creator, participants, shared media, icon and mute
 * setting) and lets the user rename the group, change or remove its icon, exit it and mute it for
 * a chosen period. The constructor stores the model or group id and starts two independent async
 * loads: GetData for the group details and MuteFor for the mute-period choices. Both loads show
 * and hide the same Indicator. Edits go through ApiCalls and, on success, update the shared
 * _groupInfo model so later actions see the new values. anyAction lets the caller refresh after a
 * change, and OnMuteChange reports the mute state after each mute request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviRo.Chat.Models;
using GarviRo.CustomRenderers;
using GarviRo.Helpers;
using GarviRo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupInfo : ContentPage
    {
        /// <summary>
        /// Group details shown on the page; the rename, icon and exit handlers read and update it,
        /// so it must be loaded before they run.
        /// </summary>
        private GroupInfoModel
            _groupInfo;

        /// <summary>
        /// Optional callback, run after a rename attempt or an icon change.
        /// </summary>
        private readonly Action anyAction;
        private string iconChoice;
        /// <summary>
        /// True means the camera was chosen; false means the gallery.
        /// </summary>
        private bool callfor;
        /// <summary>
        /// GroupImageName and GroupImageContant hold the name and Base64 content of the picked
        /// icon; both are set to empty on Remove and are sent to UpdateGroupImage.
        /// </summary>
        private string GroupImageName;
        private string GroupImageContant;
        private string _groupId;
        /// <summary>
        /// Mute periods from the server; CustomRadio_CheckedChanged keeps exactly one marked as
        /// selected, and GetMuteTime reads that one.
        /// </summary>
        private List<MuteForDetail> mutelist;
        /// <summary>
        /// Receives the switch state after each mute request is sent.
        /// </summary>
        public readonly Action<bool> OnMuteChange;
        public GroupInfo(GroupInfoModel groupInfo, string groupId, Action<bool> OnMuteChange, Action AnyAction = null
        ,bool Mute= false)
        {
            InitializeComponent();
            // The initial state is set before the handler is attached, so opening the page with
            // Mute true does not raise a mute request or show MutePopup.
            SwhIsmute.IsToggled = Mute;
            SwhIsmute.Toggled += Switch_Toggled;
            _groupId = groupId;
            this.OnMuteChange = OnMuteChange;
            if (groupInfo != null)
            {
                _groupInfo = groupInfo;
            }

            anyAction = AnyAction;
            // Neither call is awaited, so the constructor returns while both loads run, and either
            // may finish first.
            GetData();
            MuteFor();
        }

        /// <summary>
        /// Fills the labels and lists from _groupInfo, fetching it first when none was passed in;
        /// if the fetch returns null, an error is shown and the page is popped.
        /// </summary>
        public async void GetData()
        {
            if (_groupInfo==null)
            {
                Indicator.IsVisible = true;
                // Only reached when no model was passed in; _groupId is used as the group
                // identifier for the lookup.
                _groupInfo = await ApiCalls.GetGroupDetail(_groupId);
                Indicator.IsVisible = false;
                if (_groupInfo == null)
                {
                    AlertMessages.ShowAlert(CommonUtilities.CommonData.commonData.CustomError);
                    await Navigation.PopAsync();
                    return;
                }
            }

            GroupNameEntry.Text = _groupInfo.GroupName;
            // With 3 media items the label reads "3 >", and the media row is shown only when there
            // is at least one item.
            lblimages.Text = _groupInfo.groupMedias.Count+" >";
            if (_groupInfo.groupMedias.Count>0)
            {
                stkMedia.IsVisible = true;
            }

            lblParticipants.Text = " " + _groupInfo.MemberDetailLists.Count + " Participants";
            Mainlist.ItemsSource = _groupInfo.MemberDetailLists;
            lblcreatedby.Text = "Created by " + _groupInfo.CreatedBy;
            lblgroupName.Text = _groupInfo.GroupName;
            ListOFMedia.ItemsSource = _groupInfo.groupMedias;
            // "GroupIcon.png" is the stored value for a group without its own icon; in that case
            // the page shows the local "groupimage.png".
            if (_groupInfo.GroupProfile == "GroupIcon.png")
            {
                imgnew.Source = ImageSource.FromFile("groupimage.png");
            }
            else
            {
                // Only an absolute URI can be loaded with FromUri; anything else, null or "" included,
                // gets the local placeholder.
                if (Uri.TryCreate(_groupInfo.GroupProfile, UriKind.Absolute, out Uri uriResult) &&
                    !string.IsNullOrEmpty(_groupInfo.GroupProfile))
                {
                    imgnew.Source = ImageSource.FromUri(uriResult);
                }
                else
                {
                    imgnew.Source = ImageSource.FromFile("groupimage.png");
                }
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void EditName_Tapped(object sender, EventArgs e)
        {
            GeneralMethods.HideOrShowTheView(PopUp);
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            GeneralMethods.HideOrShowTheView(PopUp);
            // Restores the entry to the saved name so a cancelled edit is not shown the next time
            // the popup opens.
            GroupNameEntry.Text = _groupInfo.GroupName;
        }

        private async void SaveClicked(object sender, EventArgs e)
        {
            // A blank or whitespace-only name keeps the popup open and shows an alert; an
            // unchanged name just closes the popup without a request.
            if (string.IsNullOrWhiteSpace(GroupNameEntry.Text))
            {
                DisplayAlert("", "Subject can't be empty", "ok");
            }
            else if (_groupInfo.GroupName == GroupNameEntry.Text)
            {
                GeneralMethods.HideOrShowTheView(PopUp);
            }
            else
            {
                // The name is kept locally only once the server has saved it, so a failed update can
                // be saved again with the same name.
                Indicator.IsVisible = true;
                var saved = await ApiCalls.UpdateGroupName(GroupNameEntry.Text, _groupInfo.GroupId);
                Indicator.IsVisible = false;
                if (saved)
                {
                    _groupInfo.GroupName = GroupNameEntry.Text;
                    lblgroupName.Text = GroupNameEntry.Text;
                }

                GeneralMethods.HideOrShowTheView(PopUp);
                // Runs whether or not the server saved the name.
                anyAction?.Invoke();
            }
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // "No" is the cancel button and "Yes" the destruction button; dismissing the sheet
            // returns neither, so nothing happens.
            var txt = await DisplayActionSheet("Do you want Exit Group", "No", "Yes");
            if (txt == "Yes")
            {
                await ApiCalls.ExitGroup(_groupInfo.GroupId);
                // The conversation list is pushed after the exit call returns, whatever its
                // result.
                await Navigation.PushAsync(new ConversationMaster());
            }
        }

        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            // The tapped Image's binding context is its GroupMedia item, whose Image value is
            // handed to GroupMediasPage.
            GroupMedia media = (sender as Image).BindingContext as GroupMedia;
            Navigation.PushAsync(new GroupMediasPage(media.Image));
        }

        /// <summary>
        /// Offers Camera, Gallery and, when a custom icon is shown, Remove, then sends the choice
        /// to UpdateGroupImage. Remove sends an empty name and content; a picked photo sends its
        /// name and Base64 bytes.
        /// </summary>
        private async void GroupIcon_Tapped(object sender, EventArgs e)
        {
            // A file image source prints as "File: " plus its file name, so this test detects the
            // placeholder; Remove is offered only while a custom icon is shown.
            if (imgnew.Source.ToString() != "File: groupimage.png")
            {
                iconChoice = await DisplayActionSheet("Group Icon", "Cancel", null, "Camera", "Gallery", "Remove");
            }
            else
            {
                iconChoice = await DisplayActionSheet("Group Icon", "Cancel", null, "Camera", "Gallery");
            }

            if (iconChoice == null)
            {
                return;
            }

            if (iconChoice == "Cancel")
            {
                return;
            }

            // Remove updates the model and shows the placeholder at once, before the server
            // request below.
            if (iconChoice == "Remove")
            {
                _groupInfo.GroupProfile = "GroupIcon.png";
                imgnew.Source = ImageSource.FromFile("groupimage.png");
                anyAction?.Invoke();
                GroupImageName = "";
                GroupImageContant = "";
            }

            if (iconChoice == "Gallery" || iconChoice == "Camera")
            {
                if (iconChoice == "Gallery")
                {
                    callfor = false;
                }
                else
                {
                    callfor = true;
                }

                var MediaContentTask = callfor ? GeneralMethods.OpenCamera() : GeneralMethods.OpenGallery();
                var media = await MediaContentTask;
                // A cancelled camera or gallery pick returns before any request is made, leaving
                // the icon as it was.
                if (MediaContentTask.Result == null) return;
                GroupImageName = media.Item2;
                GroupImageContant = Convert.ToBase64String(media.Item1);
                ImageSource.FromStream(() => new MemoryStream(media.Item1));
            }

            // imgnew is hidden while the request runs so that the Indicator shows in its place.
            imgnew.IsVisible = false;
            var groupImage = new UpdateGroupImageIP();
            groupImage.GroupId = _groupInfo.GroupId;
            groupImage.NEWGroupImageContent = GroupImageContant;
            groupImage.NEwGroupImageName = GroupImageName;
            Indicator.IsVisible = true;
            var result = await ApiCalls.UpdateGroupImage(groupImage);
            // On an empty result the update failed: the indicator is hidden, the failure shown
            // and imgnew shown again.
            if (!string.IsNullOrEmpty(result))
            {
                // With an empty GroupImageName (the Remove path), the placeholder set earlier
                // stays. Otherwise the returned text becomes the new icon, used both as the image
                // source and as the stored profile.
                if (!string.IsNullOrEmpty(GroupImageName))
                {
                    imgnew.Source = result;
                    _groupInfo.GroupProfile = result;
                }

                Indicator.IsVisible = false;
                anyAction?.Invoke();
            }
            else
            {
                Indicator.IsVisible = false;
                AlertMessages.ShowAlert(CommonUtilities.CommonData.commonData.CustomError);
            }

            imgnew.IsVisible = true;
        }

        /// <summary>
        /// Switching on only opens MutePopup so a period can be picked; switching off sends the
        /// unmute request at once.
        /// </summary>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)//True that means Mute on
            {
                MutePopup.IsVisible = true;
            }
            else
            {
                GroupMute();
            }
        }

        private void MuteCancle(object sender, EventArgs e)
        {
            MutePopup.IsVisible = false;
            // Flipping the switch raises Toggled again; when it goes from on to off, that calls
            // GroupMute, which sends an unmute request.
            SwhIsmute.IsToggled = !SwhIsmute.IsToggled;
        }

        private void MuteOk(object sender, EventArgs e)
        {
            GroupMute();
        }

        /// <summary>
        /// Builds a one-group ChatMuteSend from the switch state: muted until GetMuteTime when on,
        /// or unmuted with the current time when off. The request is not awaited before the popup
        /// closes and OnMuteChange runs.
        /// </summary>
        private void GroupMute()
        {
            var muteTo = new List<String>();
            muteTo.Add(_groupInfo.GroupId);
            var chatMute = new ChatMuteSend
            {
                MuteFor = SwhIsmute.IsToggled ? GetMuteTime() : DateTime.Now,
                IsMuted = SwhIsmute.IsToggled,
                MuteTo = muteTo
            };
            ApiCalls.MuteOrUnmuteChat(chatMute);
            MutePopup.IsVisible = false;
            OnMuteChange?.Invoke(SwhIsmute.IsToggled);
        }

        /// <summary>
        /// Maps the selected period's Id to an end time. For example, Id 2 gives now plus 8 hours
        /// and Id 7 gives DateTime.MaxValue. Any Id outside 1 to 7 falls back to one hour, and no
        /// selection gives the current time.
        /// </summary>
        private DateTime GetMuteTime()
        {
            TimeSpan span;
            var selected = mutelist?.FirstOrDefault(x => x.IsSelected);
            if (selected == null)
            {
                return DateTime.Now;
            }

            switch (selected.Id)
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
                    return DateTime.MaxValue;
                default:
                    span = TimeSpan.FromHours(1);
                    break;
            }

            return DateTime.Now.Add(span);
        }

        /// <summary>
        /// Loads the mute periods and preselects the first one, so pressing OK without choosing
        /// uses that period.
        /// </summary>
        public async void MuteFor()
        {
            Indicator.IsVisible = true;
            var muteDetails = await ApiCalls.MuteForDetail();
            Indicator.IsVisible = false;
            mutelist = muteDetails?.MuteForDetail;
            // A failed request leaves mutelist null, so OK mutes until now (GetMuteTime).
            if (mutelist == null)
            {
                return;
            }

            muteDetails.MuteForDetail[0].IsSelected = true;
            MuteList.ItemsSource = muteDetails.MuteForDetail;
        }

        /// <summary>
        /// Makes the tapped radio the only selected period, then resets ItemsSource so the list
        /// redraws the new states. Any exception is ignored, for example one thrown while mutelist
        /// is still null, and the selection then stays as it was.
        /// </summary>
        private void CustomRadio_CheckedChanged(object sender, bool e)
        {
            try
            {
                var tapped = (sender as CustomRadio).BindingContext as MuteForDetail;
                foreach (var item in mutelist)
                {
                    item.IsSelected = tapped.Id == item.Id;
                }

                MuteList.ItemsSource = null;
                MuteList.ItemsSource = mutelist;
            }
            catch (Exception)
            {
            }
        }
    }
}
