/*
 * Code-behind for a contact profile page that binds a ProfileInfo to MainStack and turns button
 * events into dial, mail, social-link, chat and favourite actions on that profile. HalfImageSize
 * is recomputed whenever the page height changes. Opening chat reuses the conversation page passed
 * in, taking it off the stack first, or else builds a new ConversationPage.
 */
using System;
using GarviRo.Chat.Models;
using GarviRo.Helpers;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Page the profile was opened from, if any; null means a new conversation page is created
        /// when chat is opened.
        /// </summary>
        readonly Page Conversation;
        ProfileInfo Info;
        public double HalfImageSize
        {
            get;
            set;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The auto-property raises no change notification itself, so it is raised here to
            // update bindings; for example, a height of 800 gives 400.
            if (propertyName == HeightProperty.PropertyName)
            {
                HalfImageSize = this.Height / 2;
                OnPropertyChanged(nameof(HalfImageSize));
            }
        }
        public ProfilePage(ProfileInfo profileInfo, Page conversationPage = null)
        {
            InitializeComponent();
            Info = profileInfo;
            Conversation = conversationPage;
            // Only bindings inside MainStack read this profile.
            MainStack.BindingContext = Info;
        }
        private void DialPhoneNumber(object sender, EventArgs e)
        {
            GeneralMethods.DialPhoneNumber(Info.Mobile);
        }
        private void OpenMail(object sender, EventArgs e)
        {
            GeneralMethods.OpenMailToSend(Info.Email);
        }
        private async void OpenMessageCenter(object sender, EventArgs e)
        {
            if (Conversation!=null)
            {
                // The existing page is removed first so that pushing it does not leave it on the
                // stack twice.
                GeneralMethods.RemovePageFromStack(Conversation);
            }
            await Navigation.PushAsync(Conversation??new ConversationPage(Info.Name, Info.ProfofileImageSource,Info.ContactId,false,false,null));
        }

        void OpenFacebook(object sender, EventArgs e)
        {
            // Null, relative or malformed URLs fail TryCreate, so nothing opens.
            if (Uri.TryCreate(Info.FacebookURL, UriKind.Absolute, out var uriFacebook))
            {
                Device.OpenUri(uriFacebook);
            }
        }
        void OpenLinkedin(object sender, EventArgs e)
        {
            if (Uri.TryCreate(Info.LinkedinURL, UriKind.Absolute, out var uriLinkedin))
            {
                Device.OpenUri(uriLinkedin);
            }
        }
        void OpenTwitter(object sender, EventArgs e)
        {
            if (Uri.TryCreate(Info.TwitterURL, UriKind.Absolute, out var uriTwitter))
            {
                Device.OpenUri(uriTwitter);
            }
        }
        void FavouriteForChat(object sender, EventArgs e)
        {
            // The local flag flips first, and the request carries that new value.
            Info.IsFavourite = !Info.IsFavourite;
            ApiCalls.FavoriteForMember(new FavouriteMember()
            {
                FavouriteContact = Info.ContactId,
                IsFavourite = Info.IsFavourite
            });
        }
    }
}
