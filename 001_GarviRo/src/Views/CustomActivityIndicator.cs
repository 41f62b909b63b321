using Xamarin.Forms;

namespace GarviRo.Views
{
    /// <summary>
    /// The full-page busy overlay: a dimmed layer over its grid cell with a spinner in the middle.
    /// The spinner runs only while the overlay is visible.
    /// </summary>
    public class CustomActivityIndicator : ContentView
    {
        public enum ExperienceStates
        {
            None,
            Loading
        }

        public static readonly BindableProperty ExperienceStateProperty =
            BindableProperty.Create(nameof(ExperienceState), typeof(ExperienceStates), typeof(CustomActivityIndicator), ExperienceStates.None, propertyChanged: ExperienceStateChanged);

        private readonly ActivityIndicator Spinner;
        private readonly Label StateLabel;

        public CustomActivityIndicator()
        {
            Spinner = new ActivityIndicator
            {
                IsRunning = IsVisible,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Spinner.SetDynamicResource(ActivityIndicator.ColorProperty, "MainColor");

            StateLabel = new Label
            {
                IsVisible = false,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };

            // Taps on the overlay are swallowed so that the page under it cannot be used while busy.
            GestureRecognizers.Add(new TapGestureRecognizer());
            SetDynamicResource(BackgroundColorProperty, "TransBlack");
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { Spinner, StateLabel }
            };
        }

        /// <summary>
        /// Loading shows a "Loading..." caption under the spinner.
        /// </summary>
        public ExperienceStates ExperienceState
        {
            get => (ExperienceStates)GetValue(ExperienceStateProperty);
            set => SetValue(ExperienceStateProperty, value);
        }

        private static void ExperienceStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var indicator = (CustomActivityIndicator)bindable;
            indicator.StateLabel.IsVisible = (ExperienceStates)newValue == ExperienceStates.Loading;
            indicator.StateLabel.Text = indicator.StateLabel.IsVisible ? "Loading..." : null;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsVisibleProperty.PropertyName && Spinner != null)
            {
                Spinner.IsRunning = IsVisible;
            }
        }
    }
}
