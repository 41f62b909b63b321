using GarviRo.Chat.Models;
using GarviRo.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GarviRo.Chat.Views.CustomCells
{
    /// <summary>
    /// A message bubble row, drawn like the previews on the chat settings page: own messages on
    /// the right in the main colour with white text, received ones on the left in white; in a
    /// group the received bubble starts with the sender's name. The row selects itself in its
    /// ListView on a tap, so the conversation page opens images and documents, and a long press
    /// selects the message on the conversation page (for deleting).
    /// </summary>
    public abstract class ChatViewCell : ViewCell
    {
        protected ChatViewCell(bool sent, bool showSender, View content)
        {
            var stack = new StackLayout { Spacing = 2 };
            if (showSender)
            {
                var sender = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12, LineBreakMode = LineBreakMode.TailTruncation };
                sender.SetDynamicResource(Label.TextColorProperty, "MainColor");
                sender.SetBinding(Label.TextProperty, nameof(ChatDetail.SenderName));
                stack.Children.Add(sender);
            }
            stack.Children.Add(content);
            stack.Children.Add(TextLabel(sent, nameof(ChatDetail.Time), "ChatTimeLabel"));

            var bubble = new Frame
            {
                CornerRadius = 10,
                HasShadow = false,
                Padding = 12,
                HorizontalOptions = sent ? LayoutOptions.End : LayoutOptions.Start,
                Margin = sent ? new Thickness(40, 3, 6, 3) : new Thickness(6, 3, 40, 3),
                Content = stack
            };
            if (sent)
                bubble.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainColor");
            else
                bubble.BackgroundColor = Color.White;

            var row = new HoldGestureView
            {
                ItemClickedCommand = new Command(item =>
                {
                    if (Parent is ListView list)
                        list.SelectedItem = item;
                }),
                LongClickedCommand = new Command(item => GetConversationPage()?.HoldItemSelected(item))
            };
            var selected = new DataTrigger(typeof(HoldGestureView)) { Binding = new Binding(nameof(ChatDetail.IsSelected)), Value = true };
            selected.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("LightMainColor") });
            row.Triggers.Add(selected);
            row.Children.Add(bubble);
            View = row;
        }

        /// <summary>
        /// A label bound to the given ChatDetail property in the given style (ChatLabel or
        /// ChatTimeLabel), white on own messages.
        /// </summary>
        protected static Label TextLabel(bool sent, string path, string style)
        {
            var label = new Label();
            label.SetDynamicResource(VisualElement.StyleProperty, style);
            if (sent)
                label.TextColor = Color.White;
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// An image message: the image (or, while it is not downloaded, "Tap to download"), the
        /// loading or error image over it while it is sent, and its caption.
        /// </summary>
        protected static View MediaContent(bool sent)
        {
            var media = new FFImageLoading.Forms.CachedImage
            {
                HeightRequest = 200,
                WidthRequest = 200,
                Aspect = Aspect.AspectFill,
                ErrorPlaceholder = "error.png"
            };
            media.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, nameof(ChatDetail.DisplayMediaSoource));
            var hidden = new DataTrigger(typeof(FFImageLoading.Forms.CachedImage)) { Binding = new Binding(nameof(ChatDetail.HideMedia)), Value = true };
            hidden.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            media.Triggers.Add(hidden);

            var download = new Label { Text = "Tap to download", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            download.SetDynamicResource(VisualElement.StyleProperty, "ChatLabel");
            if (sent)
                download.TextColor = Color.White;
            download.SetBinding(VisualElement.IsVisibleProperty, nameof(ChatDetail.HideMedia));

            var loading = new Image { HeightRequest = 40, WidthRequest = 40, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            loading.SetBinding(Image.SourceProperty, nameof(ChatDetail.LoadingImage));
            loading.SetBinding(VisualElement.IsVisibleProperty, nameof(ChatDetail.IsLoadingImageVisible));

            var caption = TextLabel(sent, nameof(ChatDetail.Message), "ChatLabel");
            caption.SetBinding(VisualElement.IsVisibleProperty, nameof(ChatDetail.IsMsgAvailable));

            var image = new Grid();
            image.Children.Add(media);
            image.Children.Add(download);
            image.Children.Add(loading);
            return new StackLayout { Spacing = 4, Children = { image, caption } };
        }

        /// <summary>
        /// A document message: the document icon (a spinner beside it while it is sent) and the
        /// file name.
        /// </summary>
        protected static View DocumentContent(bool sent)
        {
            var icon = new Image { HeightRequest = 30, WidthRequest = 30, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, nameof(ChatDetail.DocumentImage));

            var busy = new ActivityIndicator { HeightRequest = 20, WidthRequest = 20, VerticalOptions = LayoutOptions.Center, Color = sent ? Color.White : Color.Gray };
            busy.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ChatDetail.IsBusy));
            busy.SetBinding(VisualElement.IsVisibleProperty, nameof(ChatDetail.IsBusy));

            var name = TextLabel(sent, nameof(ChatDetail.AttachmentName), "ChatLabel");
            name.VerticalOptions = LayoutOptions.Center;

            return new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 8, Children = { icon, busy, name } };
        }

        /// <summary>
        /// The conversation page that shows this row, found through the ListView that holds it.
        /// </summary>
        private ConversationPage GetConversationPage()
        {
            Element element = Parent;
            while (element != null && !(element is ConversationPage))
                element = element.Parent;
            return element as ConversationPage;
        }
    }
}
