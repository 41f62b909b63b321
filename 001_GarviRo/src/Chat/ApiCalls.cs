using GarviRo.Chat.Models;
using GarviRo.Helpers;
using GarviRo.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace GarviRo.Chat
{
    internal static class ApiCalls
    {
        /// <summary>
        /// Get live messages 
        /// </summary>
        /// <param name="model">GetChatModel</param>
        /// <returns>return ChatDetails and Message status bool</returns>
        public static Task<(ChatDetails, bool)> GetMessages(GetChatModel model)
        {
            return Task.Run(() =>
            {
                // This blocks a pool thread on .Result. A failed request faults the returned task
                // with an AggregateException that wraps the underlying error.
                var (details, secondResponse) = NewClient.PostDataWithHeaderAsync<GetChatModel, ChatDetails>(model, "Chat/GetChatDetailData", "IsAllowed").Result;
                // A missing second value, or text other than true/false, leaves isAllowed false.
                // Case and surrounding whitespace are ignored.
                bool.TryParse(secondResponse, out bool isAllowed);
                return (details, isAllowed);
            });

        }

        /// <summary>
        /// Send Message
        /// </summary>
        /// <param name="messageModel">SendMessageModel</param>
        /// <returns>return message details with message id if message send else if message failed while Sending</returns>
        public static async Task<ChatDetail> SendMessage(SendMessageModel messageModel)
        {
            return await NewClient.PostDataAsync<SendMessageModel, ChatDetail>(messageModel, "Chat/InsertUpdateChatDetails");
        }
        /// <summary>
        /// Get Conversation Master details
        /// </summary>
        /// <returns>List of ConversationMasterModel</returns>
        public async static Task<List<ConversationMasterModel>> GetConversationMasterModels(int PageIndex)
        {
            // The anonymous object's member name becomes the JSON property name, so renaming
            // PageIndex changes the request body. The same applies to the GroupId, GroupName and
            // MSGId objects below.
            return await NewClient.PostDataAsync<object, List<ConversationMasterModel>
                >(new { PageIndex }, "Chat/GetChatData");
        }


        /// <summary>
        /// search contacts
        /// </summary>
        /// <returns>list of ContactDetailModels</returns>
        public async static Task<List<ContactDetailModel>> GetContactData(ContactSearch contactSearch)
        {
            return await NewClient.PostDataAsync<ContactSearch, List<ContactDetailModel>>(
                contactSearch, "Chat/SearchContact");
        }

        /// <summary>
        /// Shortlisted Contacts
        /// </summary>
        /// <returns>ContactDetailModel list</returns>
        public async static Task<List<ContactDetailModel>> GetContactShortListData(int PageIndex)
        {
            // Unlike GetConversationMasterModels, the page index here travels in the query string.
            string Url = $"Chat/GetFavouriteForChat?PageIndex={PageIndex}";
            return await NewClient.GetDataAsync<List<ContactDetailModel>>(Url);
        }
        /// <summary>
        /// Reset the count of message
        /// </summary>
        /// <param name="ContactId">Conatct that has to be reset</param>
        public static void ResetCounter(String ContactId)
        {
            string Url = $"Chat/ResetCounter?ContactIdTo={ContactId}";
            // This is not awaited: the method returns before the request finishes, and its result
            // or failure is never observed.
            NewClient.GetDataAsync<object>(Url);
        }

        /// <summary>
        /// Set Available for Chat
        /// </summary>
        /// <param name="IsActive">Value of active/available=1, inactive=0</param>
        public async static Task<bool> ActiveForChat(int IsActive)
        {
            string Url = $"Chat/UpdateAvailableForChat?AvailabeChat={IsActive}";
            // The value is sent twice, once in the query string and once as the request body.
            return await NewClient.PostDataAsync<int, bool>(IsActive, Url);
        }

        /// <summary>
        /// Update Chat Media Download Setting
        /// </summary>
        /// <param name="DownloadChatMedia">Value of Auto-Download=1 and Manualy=2 </param>
        public async static Task<bool> AutoDownloadMedia(int DownloadChatMedia)
        {
            string Url = $"Chat/UpdateDownloadChatMediaSetting?DownloadChatMedia={DownloadChatMedia}";
            // The setting travels only in the query; the body is an empty string.
            return await NewClient.PostDataAsync<object, bool>("", Url);
        }

        /// <summary>
        /// Get is Available for chat and Auto-Download enabled/Disabled
        /// </summary>
        /// <returns>IschatAvailable[0]=is Available for chat and IschatAvailable[1]=Media is download Autometiaclly or not</returns>
        public async static Task<IschatAvailable[]> GetAvailableforChat()
        {
            return await NewClient.PostDataAsync<object, IschatAvailable[]>("", "Chat/GetAvailableForChat");
        }

        /// <returns>set profile details</returns>
        public static async Task<ProfileInfo> GetProfileDetails(string ContactId)
        {
            return await NewClient.GetDataAsync<ProfileInfo>($"Committees/Members/{ContactId}");
        }

        /// <returns>Count of unread message</returns>
        public async static Task<int> GetUnReadCount() => await NewClient.GetDataAsync<int>("Chat/Chat_UnreadMsgCount");


        /// <summary>
        /// Upload Background Wallpaper
        /// </summary>
        /// <param name="SetWallpaper">SetWallpaperMessageCentre containing files byte[] Base64 and fileExtension</param>
        /// <returns>uploaded wallpapers</returns>
        public static async Task<Wallpaper[]> UploadBackGroundImage(SetWallpaperMessageCentre SetWallpaper)
        {
            return await NewClient.PostDataAsync<SetWallpaperMessageCentre, Wallpaper[]>(SetWallpaper, "Chat/UpdateWallpaperForChat");            
        }

        /// <summary>
        /// Get master sector
        /// </summary>
        /// <returns>List os SectorList</returns>
        public async static Task<SectorList> GetSectorList()
        {
            return await NewClient.GetDataAsync<SectorList>("Master/Sector");
        }


        /// <summary>
        /// get organizations
        /// </summary>
        /// <returns>List Of Organistions</returns>
        public async static Task<Organistion> GetOrganisationsList()
        {
            // All filters are empty strings, so the request carries no narrowing criteria.
            return await NewClient.PostDataAsync<object, Organistion>(new { Organisation = "", City = "", sector = "", state = "" }, "SignUp/Organisations");
        }


        /// <summary>
        /// Chat pin/unpinn
        /// </summary>
        public async static Task PinOrUnpinChat(ChatPinSend chatPin)
        {
            // The returned bool is discarded; callers only learn that the request completed or
            // threw.
            await NewClient.PostDataAsync<ChatPinSend, bool>(chatPin, "Chat/UpdateChatPinnned");
        }


        /// <summary>
        /// Mute/Unmute
        /// </summary>
        public static void MuteOrUnmuteChat(ChatMuteSend chatMute)
        {
            // This is not awaited: the caller cannot tell whether the mute change reached the
            // server.
            NewClient.PostDataAsync<ChatMuteSend, bool>(chatMute, "Chat/InsertUpdateMuteChatContact");
        }

        /// <summary>
        /// Save favourite member
        /// </summary>
        public static Task FavoriteForMember(FavouriteMember favourite)
        {
            return NewClient.PostDataAsync<FavouriteMember, bool>(favourite, "Chat/FavouriteForChat");
        }

        /// <summary>
        /// Create group
        /// </summary>
        /// <returns>group info</returns>
        public static Task<GroupInfoModel> CreateGroup(CreateGroupChatModel createGroupChatModel)
        {
            return NewClient.PostDataAsync<CreateGroupChatModel, GroupInfoModel>(createGroupChatModel, "Chat/CreateGroupChat");
        }

        /// <summary>
        /// Get group detail
        /// </summary>
        /// <returns>group info</returns>
        public static Task<GroupInfoModel> GetGroupDetail(string GroupId)
        {
            return NewClient.PostDataAsync<object, GroupInfoModel>(new { GroupId }, "Chat/GetGroupDeatil");
        }

        /// <summary>
        /// exit group
        /// </summary>
        /// <returns>status</returns>
        public static Task<bool> ExitGroup(string GroupId)
        {
            return NewClient.PostDataAsync<object, bool>(new { GroupId }, "Chat/LeftGroupMembership");
        }

        /// <summary>
        /// update group name
        /// </summary>
        /// <returns>status</returns>
        public static Task<bool> UpdateGroupName(string GroupName, string GroupId)
        {
            return NewClient.PostDataAsync<object, bool>(new { GroupId, GroupName }, "Chat/UpdateGroupName");
        }

        /// <summary>
        /// update group image
        /// </summary>
        /// <returns>image url</returns>
        public static Task<string> UpdateGroupImage(UpdateGroupImageIP groupImage)
        {
            return NewClient.PostDataAsync<UpdateGroupImageIP, string>(groupImage, "Chat/UpdateGroupImage");
        }
        /// <summary>
        /// Message mutation for all contacts
        /// </summary>
        public static Task<MuteForDetailList> MuteForDetail()
        {
            return NewClient.GetDataAsync<MuteForDetailList>("Chat/GetMuteForNotification");
        }

        /// <summary>
        /// Delete media from server
        /// </summary>
        public static void DeleteChatMedia(IEnumerable<int> MSGId)
        {

            // This is not awaited, and the object result is ignored. Callers get no confirmation
            // that the media was deleted.
            NewClient.PostDataAsync<object, object>(new { MSGId }, "Chat/DeleteChatMedia");
           
        }

        /// <summary>
        /// Call service for Sector
        /// </summary>
        /// <returns>Sector send by service</returns>
        public async static Task<MasterData> GetSector()
        {
            // Unlike the other routes, this one has no controller prefix, so it resolves directly
            // under the base address.
            return await NewClient.GetDataAsync<MasterData>("GetCategoryList");
        }
    }
}
