/*
 * Shows one chat media item with an optional send button and message entry. Tapping send copies
 * the entry text into the shared detail, starts the send callback on a background task and pops
 * the page. For gif links, the constructor clears the image cache off the UI thread, then sets the
 * link again on the main thread.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using GarviRo.Chat.Models;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaDetailPage : ContentPage
	{
		public ChatDetail Detail { get; set; }
        Action SendMediaAction;
        public MediaDetailPage(ChatDetail detail, Action SendMediaAction = null, bool ButtonVisibility = false)
        {
            InitializeComponent();
            SendImage.IsVisible = ButtonVisibility;
            // The message stack appears only when the send button is hidden and the detail has a
            // message.
            MsgStack.IsVisible = !SendImage.IsVisible && detail.IsMsgAvailable;
            this.SendMediaAction = SendMediaAction;
            msgEntry.Text = detail.Message;
            Detail = detail;
            // XAML bindings resolve against this page, so they reach the media through Detail.
            BindingContext = this;
            // Not awaited, so the constructor finishes while the cache is cleared.
            InvalidateImageIfGif(Detail.MediaSourceLink);
            if (Device.RuntimePlatform == Device.Android)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
        }
        Task InvalidateImageIfGif(string key)
        {
            return Task.Run(()=> {
                if (string.IsNullOrEmpty(key))
                    return;
                // The comparison is case-sensitive, so a ".GIF" link is left alone.
                if (Path.GetExtension(key) != ".gif")
                    return;
                // Blocks this background thread until the key is removed from every cache type,
                // before the link is reassigned.
                CachedImage.InvalidateCache(key, CacheType.All, false).Wait();
                Device.BeginInvokeOnMainThread(()=> {
                    Detail.MediaSourceLink = key;
                });
            });
        }

        void SendTapped(object sender, System.EventArgs e)
        {
            // Copied first so the callback sees the edited text.
            Detail.Message = msgEntry.Text;
            if (SendMediaAction != null)
                Task.Run(SendMediaAction);
            Navigation.PopAsync();
        }
    }
}
