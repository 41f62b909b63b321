using GarviRo.Chat.Models;
using GarviRo.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    /// <summary>
    /// A banner for pages outside chat that shows how many chat messages are unread. It stays
    /// hidden while the count is 0. The host page calls OnAppearing and OnDisappearing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatUnReadBanner : ContentView
    {
        public ChatUnReadBanner()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the count and reloads it whenever a chat message arrives, until OnDisappearing.
        /// </summary>
        public void OnAppearing()
        {
            MessagingCenter.Unsubscribe<MessageNotificationArgs>(this, "MessageReceived");
            MessagingCenter.Subscribe<MessageNotificationArgs>(this, "MessageReceived", item => LoadUnReadCount());
            LoadUnReadCount();
        }

        public void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<MessageNotificationArgs>(this, "MessageReceived");
        }

        private async void LoadUnReadCount()
        {
            try
            {
                // A failed call gives 0, which hides the banner.
                int count = await ApiCalls.GetUnReadCount();
                UnReadLabel.Text = count == 1 ? "You have 1 unread message." : $"You have {count} unread messages.";
                IsVisible = count > 0;
            }
            catch (Exception e)
            {
                e.TrackError();
            }
        }
    }
}
