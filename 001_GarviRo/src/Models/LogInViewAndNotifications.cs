/*
 * LogInView configures the login screen: banner, title, placeholders, frame, forgot-password link,
 * and the login and sign-up buttons. Colours are strings and corners are ints. Notifications is
 * one pageable notification entry. NotificationInput carries event, user, section and title values
 * plus optional paging values.
 */
using System;

namespace GarviRo.Models
{
    public class LogInView
    {
        public string PagebgColor { get; set; }
        public string BannerUrl { get; set; }
        public string BannerbgColor{ get; set; }
        public string Titile { get; set; }
        public string Description { get; set; }

        public string UserIdPlaceholder { get; set; }
        public string PasswordPlaceholder { get; set; }
        public string UserIdPlaceholderColor { get; set; }
        public string PasswordPlaceholderColor { get; set; }
        public string UserIdPlaceHeadingUrl { get; set; }
        public string PasswordPlaceHeadingUrl { get; set; }
        public int LoginDetailFrameCorner { get; set; }
        public string LoginDetailFrameBorderColor { get; set; }
        public bool IsForgotPassword { get; set; }
        public string ForgotPasswordText { get; set; }
        public string ForgotPasswordTextColor { get; set; }
        public string LogInbtnText { get; set; }
        public string LogInbtnTextColor { get; set; }
        public string LogInbtnbgColor { get; set; }
        public int LogInbtnCorner { get; set; }

        public bool IsSignUpOption { get; set; }
        public string SignUpbtnText { get; set; }
        public string SignUpbtnTextColor{ get; set; }
        public string SignUpbtnbgColor{ get; set; }
        public int SignUpbtnCorner { get; set; }
        /// <summary>
        /// The flag and the URL are separate fields; nothing here ties IsSignUpRedirect to a
        /// non-empty SignUpRedirectUrl.
        /// </summary>
        public bool IsSignUpRedirect { get; set; }
        public string SignUpRedirectUrl { get; set; }
    }
    public class Notifications: PagingList.IIndexedItemsSource
    {
        public int  Id { get; set; }
        public string Notification { get; set; }      
        public string SendTime { get; set; }
        /// <summary>
        /// A new Notifications starts as Bold and Black. Any assigned value replaces these
        /// defaults, including null.
        /// </summary>
        public string FontAttribute { get; set; } = "Bold";
        public string FontColor { get; set; } = "Black";

        public int Index { get; set; }
    }
    public class NotificationInput
    {
        public long EventId { get; set; }
        public long UserId { get; set; }
        public int SectionId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// PageIndex and PageSize are nullable, so either can be left unset (null) instead of being
        /// zero.
        /// </summary>
        public int? PageIndex { get; set; }
        public int? PageSize { get; set; }
    }
}
