using System;
using GarviRo.CustomRenderers.CustomRadioButtonSample.Helper;
using Xamarin.Forms;

namespace GarviRo.CustomRenderers.CustomCheckBox
{
    /// <summary>
    /// A check box: a box, ticked while Checked, and DefaultText beside it. A tap flips it.
    /// CheckedChanged is raised when Checked is changed through the property (a tap or code), after
    /// the value is stored; a value that comes from a binding raises nothing, so rows that follow
    /// their model do not call the page back.
    /// </summary>
    public class CheckBox : ContentView
    {
        /// <summary>
        /// TwoWay so a tap writes back to the bound model. propertyChanged redraws for every kind
        /// of change, bindings included, while the event is raised only by the setter.
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CheckBox)b).ShowState());

        public static readonly BindableProperty DefaultTextProperty =
            BindableProperty.Create(nameof(DefaultText), typeof(string), typeof(CheckBox), null);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Black);

        private readonly Frame Box;
        private readonly Label Tick;

        public CheckBox()
        {
            Tick = new Label
            {
                Text = "\u2713",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };
            Box = new Frame
            {
                WidthRequest = 20,
                HeightRequest = 20,
                Padding = 0,
                CornerRadius = 2,
                HasShadow = false,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Content = Tick
            };
            // The border follows MainColor as a dynamic resource. ShowState fills a checked box
            // with the border colour as it is at that moment.
            Box.SetDynamicResource(Frame.BorderColorProperty, "MainColor");
            var textLabel = new Label { VerticalOptions = LayoutOptions.Center };
            textLabel.SetBinding(Label.TextProperty, new Binding(nameof(DefaultText), source: this));
            textLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Padding = new Thickness(0, 5),
                Children = { Box, textLabel }
            };

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // A disabled box ignores taps.
                if (IsEnabled)
                {
                    Checked = !Checked;
                }
            };
            GestureRecognizers.Add(tap);
        }

        public event EventHandler<EventArgs<bool>> CheckedChanged;

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set
            {
                // Setting the current value returns early, so no event is raised when nothing
                // changes.
                if (value == Checked)
                {
                    return;
                }
                // The value is stored first so that handlers reading Checked see the new value.
                SetValue(CheckedProperty, value);
                CheckedChanged?.Invoke(this, new EventArgs<bool>(value));
            }
        }

        public string DefaultText
        {
            get => (string)GetValue(DefaultTextProperty);
            set => SetValue(DefaultTextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        private void ShowState()
        {
            Tick.IsVisible = Checked;
            // The fill matches the border when checked, so the white tick shows against it.
            Box.BackgroundColor = Checked ? Box.BorderColor : Color.White;
        }
    }
}
