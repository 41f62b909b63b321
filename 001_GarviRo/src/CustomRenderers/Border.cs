using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// A frame around one child, outlined in Stroke, StrokeThickness wide, with rounded corners.
    /// </summary>
    public class Border : Frame
    {
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(Border), Color.Default, propertyChanged: (b, o, n) => ((Border)b).BorderColor = (Color)n);

        /// <summary>
        /// StrokeThickness is applied as Padding, which insets the child by the stroke width.
        /// Setting Padding directly afterwards replaces that inset.
        /// </summary>
        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(Border), 0d, propertyChanged: (b, o, n) => ((Border)b).Padding = (double)n);

        public Border()
        {
            // No shadow and no padding until StrokeThickness is set; without this, Frame's default
            // padding would inset the child.
            HasShadow = false;
            Padding = 0;
        }

        public Color Stroke
        {
            get => (Color)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }
    }
}
