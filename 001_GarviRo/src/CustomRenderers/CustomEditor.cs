using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// An Editor that grows with its text up to MaxHeight and MaxWidth; a negative limit means none.
    /// </summary>
    public class CustomEditor : Editor
    {
        public static readonly BindableProperty MaxHeightProperty =
            BindableProperty.Create(nameof(MaxHeight), typeof(double), typeof(CustomEditor), -1d, propertyChanged: LimitChanged);

        public static readonly BindableProperty MaxWidthProperty =
            BindableProperty.Create(nameof(MaxWidth), typeof(double), typeof(CustomEditor), -1d, propertyChanged: LimitChanged);

        public double MaxHeight
        {
            get => (double)GetValue(MaxHeightProperty);
            set => SetValue(MaxHeightProperty, value);
        }

        public double MaxWidth
        {
            get => (double)GetValue(MaxWidthProperty);
            set => SetValue(MaxWidthProperty, value);
        }

        /// <summary>
        /// A changed limit takes effect only on the next measure pass.
        /// </summary>
        private static void LimitChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomEditor)bindable).InvalidateMeasure();
        }

        /// <summary>
        /// Only the measured size is capped, not the text. Example: MaxHeight 100 and text
        /// measuring 140 high give a request of 100 and a minimum of at most 100.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = base.OnMeasure(widthConstraint, heightConstraint);
            var request = size.Request;
            var minimum = size.Minimum;
            // A negative limit (the default is -1) leaves that dimension as measured.
            if (MaxHeight >= 0 && request.Height > MaxHeight)
            {
                request.Height = MaxHeight;
                // The minimum is lowered too, so it never exceeds the capped request.
                minimum.Height = System.Math.Min(minimum.Height, MaxHeight);
            }
            if (MaxWidth >= 0 && request.Width > MaxWidth)
            {
                request.Width = MaxWidth;
                minimum.Width = System.Math.Min(minimum.Width, MaxWidth);
            }
            return new SizeRequest(request, minimum);
        }
    }
}
