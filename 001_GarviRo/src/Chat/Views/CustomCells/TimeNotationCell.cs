using GarviRo.Chat.Models;
using Xamarin.Forms;

namespace GarviRo.Chat.Views.CustomCells
{
    /// <summary>
    /// A notice row centred in the conversation, such as the hint shown in a conversation without
    /// messages.
    /// </summary>
    public class TimeNotationCell : ViewCell
    {
        public TimeNotationCell()
        {
            var notice = new Label { HorizontalTextAlignment = TextAlignment.Center };
            notice.SetDynamicResource(VisualElement.StyleProperty, "ChatTimeLabel");
            notice.HorizontalOptions = LayoutOptions.Center;
            notice.SetBinding(Label.TextProperty, nameof(ChatDetail.Message));
            View = new Frame
            {
                CornerRadius = 10,
                HasShadow = false,
                Padding = new Thickness(10, 5),
                Margin = new Thickness(40, 6),
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromHex("#E1F5FE"),
                Content = notice
            };
        }
    }
}
