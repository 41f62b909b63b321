using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.Models;
using GarviRo.ProjectsOpportunities.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarviRo.BusinessLogic
{
    /// <summary>
    /// Backend calls of the app's general pages (start-up, account, menu, landing, content pages).
    /// Every URL is relative to CommonData.ServiceURL; NewClient returns the type's default value
    /// on any failure, so null, false or 0 means "no data".
    /// </summary>
    internal static class ApiCalls
    {
        #region Account

        /// <summary>
        /// Sign in
        /// </summary>
        /// <returns>the user with his token, or null for wrong credentials</returns>
        public static Task<UserDetails> LogIn(string email, string password)
        {
            // POST keeps the credentials out of the URL.
            return NewClient.PostDataAsync<object, UserDetails>(new { Email = email, Password = password, CommonData.EventId }, "Account/LogIn");
        }

        /// <summary>
        /// Persons registered with the e-mail
        /// </summary>
        public static Task<List<ForgotPutput>> ConfirmEmail(string email)
        {
            return NewClient.GetDataAsync<List<ForgotPutput>>($"Account/ConfirmEmail?Email={Uri.EscapeDataString(email ?? "")}");
        }

        /// <summary>
        /// Sends the password reminder. This call is synchronous and blocks the calling thread.
        /// </summary>
        public static bool ForgetPassword(int regId)
        {
            return NewClient.PostData<object, bool>(new { RegId = regId }, "Account/ForgetPassword");
        }

        /// <summary>
        /// Change the signed-in user's password
        /// </summary>
        /// <returns>false when the current password is wrong</returns>
        public static Task<bool> ChangePassword(string newPassword, string oldPassword)
        {
            return NewClient.PostDataAsync<object, bool>(new { NewPassword = newPassword, OldPassword = oldPassword }, "Account/ChangePassword");
        }

        /// <summary>
        /// The signed-in user's profile (the user comes from the Token header)
        /// </summary>
        public static Task<ProfileDetails> GetProfileDetails()
        {
            return NewClient.GetDataAsync<ProfileDetails>($"Account/GetProfileDetails?EventId={CommonData.EventId}");
        }
        #endregion

        #region Start-up and menu

        /// <summary>
        /// Colours of the event. Synchronous; it never throws.
        /// </summary>
        public static CustomStyles GetCustomStyles(long eventId)
        {
            return NewClient.GetData<CustomStyles>($"Common/GetCustomStyles?EventId={eventId}");
        }

        /// <summary>
        /// Latest app version for the platform. Synchronous.
        /// </summary>
        public static VersionCheckModel GetAppVersion(string platform)
        {
            return NewClient.GetData<VersionCheckModel>($"Common/GetAppVersion?Platform={Uri.EscapeDataString(platform ?? "")}");
        }

        /// <summary>
        /// Sections of the drawer and the landing tiles. Synchronous.
        /// </summary>
        public static List<SectionDetail> GetSectionDetail(long eventId)
        {
            return NewClient.GetData<List<SectionDetail>>($"Common/GetSectionDetail?EventId={eventId}");
        }

        public static Task<DashBordData> GetDashBordData(long eventId)
        {
            return NewClient.GetDataAsync<DashBordData>($"Common/GetDashBordData?EventId={eventId}");
        }

        public static Task<LogInView> GetLogInView(long eventId)
        {
            return NewClient.GetDataAsync<LogInView>($"Common/GetLogInView?EventId={eventId}");
        }

        public static Task<List<RegisterButton>> GetRegisterButton()
        {
            return NewClient.GetDataAsync<List<RegisterButton>>($"Common/GetRegisterButton?EventId={CommonData.EventId}");
        }

        /// <summary>
        /// Details of the device, stored by the server for the signed-in user
        /// </summary>
        public static Task<bool> InsertDeviceDetails(DeviceInformaition device)
        {
            return NewClient.PostDataAsync<DeviceInformaition, bool>(device, "Common/InsertDeviceDetails");
        }
        #endregion

        #region Event information

        public static Task<EventDetail> GetEventDetail(long eventId)
        {
            return NewClient.GetDataAsync<EventDetail>($"Common/GetEventDetail?EventId={eventId}");
        }

        public static Task<VenueDetails> GetVenueDetails(long eventId)
        {
            return NewClient.GetDataAsync<VenueDetails>($"Common/GetVenueDetails?EventId={eventId}");
        }

        public static Task<SponsorList> GetSponsorList(long eventId)
        {
            return NewClient.GetDataAsync<SponsorList>($"Common/GetSponsorList?EventId={eventId}");
        }

        /// <summary>
        /// Organiser details and members of the Contact Us page (not the chat contact search)
        /// </summary>
        public static Task<ContactUsDetails> GetContactData(long eventId)
        {
            return NewClient.GetDataAsync<ContactUsDetails>($"Common/GetContactData?EventId={eventId}");
        }

        public static Task<SendMailResponse> SendFeedBackMail(string subject, string message)
        {
            return NewClient.PostDataAsync<object, SendMailResponse>(new { Subject = subject, Message = message }, "Common/SendFeedBackMail");
        }

        /// <summary>
        /// Whether the e-mail is known and its earlier feedback. An empty e-mail stands for the
        /// signed-in user.
        /// </summary>
        public static Task<FeedBackStatus> GetFeedBack(string email)
        {
            return NewClient.GetDataAsync<FeedBackStatus>($"Feedback/GetFeedBack?EventId={CommonData.EventId}&Email={Uri.EscapeDataString(email ?? "")}");
        }

        public static Task<bool> SaveFeedBack(int type, string feedback, string name, string email, string company, string designation)
        {
            return NewClient.PostDataAsync<object, bool>(new
            {
                Type = type,
                FeedBack = feedback,
                Name = name,
                Email = email,
                Company = company,
                Designation = designation,
                CommonData.EventId
            }, "Feedback/SaveFeedBack");
        }

        public static Task<List<Notifications>> GetNotification(NotificationInput input)
        {
            return NewClient.PostDataAsync<NotificationInput, List<Notifications>>(input, "Notification/GetNotification");
        }
        #endregion

        #region Project opportunities

        public static Task<ProjectOpportunitie> GetProjectOpportunitieData(ProjectOpportunityDetailsINPut input)
        {
            return NewClient.PostDataAsync<ProjectOpportunityDetailsINPut, ProjectOpportunitie>(input, "ProjectOpportunity/GetProjectOpportunitieData");
        }

        /// <returns>link of the generated pdf, or empty when nothing is selected</returns>
        public static Task<string> GetProjectOpportunitieDetailPdf(ProjectOpportunityDetailsINPut input)
        {
            return NewClient.PostDataAsync<ProjectOpportunityDetailsINPut, string>(input, "ProjectOpportunity/GetProjectOpportunitieDetailPdf");
        }
        #endregion

        #region Knowledge bank

        /// <summary>
        /// One page of resources; a null or empty filter does not filter
        /// </summary>
        public static Task<KnowledgeBankModel> GetKnowlegeBankList(int pageIndex, int pageSize, string freeText, string resourceTypeId, string[] sectorIds)
        {
            return NewClient.PostDataAsync<object, KnowledgeBankModel>(new
            {
                CommonData.EventId,
                PageIndex = pageIndex,
                PageSize = pageSize,
                FreeText = freeText,
                ResourceTypeId = resourceTypeId,
                SectorIds = sectorIds
            }, "KnowledgeBank/GetKnowlegeBankList");
        }

        public static Task<KnowledgeListDetailsModel> GetKnowlegeBankListDetails(int kmResourceId)
        {
            return NewClient.GetDataAsync<KnowledgeListDetailsModel>($"KnowledgeBank/GetKnowlegeBankListDetails?KmResourceId={kmResourceId}");
        }

        /// <summary>
        /// Sectors: the same call as the chat search's
        /// </summary>
        public static Task<MasterData> GetSector()
        {
            return Chat.ApiCalls.GetSector();
        }

        public static Task<MasterData> GetResourceType()
        {
            return NewClient.GetDataAsync<MasterData>($"KnowledgeBank/GetResourceType?EventId={CommonData.EventId}");
        }
        #endregion

        #region Content pages

        /// <param name="flag">always true</param>
        /// <param name="search">lower-cased search text, or null for all</param>
        public static Task<List<Speaker>> GetSpekers(int pageIndex, int pageSize, bool isIndian, string search)
        {
            return NewClient.GetDataAsync<List<Speaker>>($"Speaker/GetSpekers?EventId={CommonData.EventId}&PageIndex={pageIndex}&PageSize={pageSize}&IsIndian={(isIndian ? "true" : "false")}&Search={Uri.EscapeDataString(search ?? "")}");
        }

        public static Task<List<SocailMediaModel>> GetSocailMedia(int pageIndex, int pageSize)
        {
            return NewClient.GetDataAsync<List<SocailMediaModel>>($"Common/GetSocailMedia?EventId={CommonData.EventId}&PageIndex={pageIndex}&PageSize={pageSize}");
        }

        public static Task<List<GalleryImages>> GetPhotoGallery(PhotoGaleryInput input)
        {
            return NewClient.PostDataAsync<PhotoGaleryInput, List<GalleryImages>>(input, "Common/GetPhotoGallery");
        }

        public static Task<List<Media>> GetMedia(int pageIndex, int pageSize)
        {
            return NewClient.GetDataAsync<List<Media>>($"Media/GetMedia?EventId={CommonData.EventId}&PageIndex={pageIndex}&PageSize={pageSize}");
        }

        public static Task<List<PDF>> GetPDFList()
        {
            return NewClient.GetDataAsync<List<PDF>>($"Common/GetPDFList?EventId={CommonData.EventId}");
        }

        public static Task<List<RetrospectiveModel>> GetRetrospective()
        {
            return NewClient.GetDataAsync<List<RetrospectiveModel>>($"Common/GetRetrospective?EventId={CommonData.EventId}");
        }

        public static Task<List<FocusSector>> GetFocusSectorDetail()
        {
            return NewClient.GetDataAsync<List<FocusSector>>($"Common/GetFocusSectorDetail?EventId={CommonData.EventId}");
        }
        #endregion
    }
}
