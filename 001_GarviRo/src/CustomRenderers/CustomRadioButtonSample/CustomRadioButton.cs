/*
 * A radio button view that holds a checked flag, label text and text color as bindable properties,
 * and raises CheckedChanged from the Checked setter whenever the value really changes.
 */
using GarviRo.CustomRenderers.CustomRadioButtonSample.Extensions;
using GarviRo.CustomRenderers.CustomRadioButtonSample.Helper;
using Xamarin.Forms;

namespace GarviRo.CustomRenderers.CustomRadioButtonSample
{
    public class CustomRadioButton : ContentView
    {
        public static readonly BindableProperty CheckedProperty =
        BindableProperty.Create("Checked", typeof(bool), typeof(CustomRadioButton), default(bool),
            BindingMode.TwoWay);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(CustomRadioButton), string.Empty,
                BindingMode.TwoWay);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create("TextColor", typeof(Color), typeof(CustomRadioButton), Color.Black,
                BindingMode.TwoWay);

        public bool Checked
        {
            get => this.GetValue<bool>(CheckedProperty);
            set
            {
                // The event fires before SetValue, so a handler that reads Checked still sees the
                // old value while the argument carries the new one; a binding that writes
                // CheckedProperty directly goes through SetValue and raises no event.
                if (value != Checked)
                {
                    CheckedChanged?.Invoke(this, value);
                    SetValue(CheckedProperty, value);
                }
            }
        }

        /// <summary>
        /// This is a plain CLR property, not a bindable one, so it cannot be the target of a XAML
        /// binding.
        /// </summary>
        public int Id { get; set; }

        public string Text
        {
            get => this.GetValue<string>(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => this.GetValue<Color>(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
        public event System.EventHandler<bool> CheckedChanged;
    }

}
