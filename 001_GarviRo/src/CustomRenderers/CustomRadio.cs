using GarviRo.CustomRenderers.CustomRadioButtonSample;
using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// A radio button: a ring, filled while Checked, and its Text. A tap checks it (a checked radio
    /// stays checked) and raises CheckedChanged with true; a value that comes from a binding raises
    /// nothing.
    /// </summary>
    public class CustomRadio : CustomRadioButton
    {
        private readonly Frame Ring;
        private readonly BoxView Dot;
        private readonly Label TextLabel;

        public CustomRadio()
        {
            Dot = new BoxView
            {
                WidthRequest = 10,
                HeightRequest = 10,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            // The dot and ring follow MainColor as dynamic resources, so a theme change recolours
            // them.
            Dot.SetDynamicResource(BoxView.ColorProperty, "MainColor");
            Ring = new Frame
            {
                WidthRequest = 20,
                HeightRequest = 20,
                CornerRadius = 10,
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                Content = Dot
            };
            Ring.SetDynamicResource(Frame.BorderColorProperty, "MainColor");
            TextLabel = new Label { VerticalOptions = LayoutOptions.Center };
            TextLabel.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            TextLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Padding = new Thickness(0, 5),
                Children = { Ring, TextLabel }
            };

            var tap = new TapGestureRecognizer();
            // A tap only ever sets true; it never unchecks.
            tap.Tapped += (s, e) => Checked = true;
            GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Dot is checked for null because this override can run during base construction, before
        /// Dot is assigned.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == CheckedProperty.PropertyName && Dot != null)
            {
                Dot.IsVisible = Checked;
            }
        }
    }
}
