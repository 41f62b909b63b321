/*
 * Shows a modal popup with a message and one tappable uppercase label for each button text;
 * tapping a label passes that button's original text to the callback, then closes the popup.
 */
using System;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayAlertPopup : PopupPage
    {
        public DisplayAlertPopup(Action<string> OnActionComplete, string Message, params string[] Buttons)
        {
            InitializeComponent();

            MessageLabel.Text = Message;

            foreach(string ButtonText in Buttons)
            {
                TapGestureRecognizer tap = new TapGestureRecognizer();
                // Each handler captures the ButtonText of its own loop pass, because foreach
                // creates a fresh variable on every iteration.
                tap.Tapped += async (s, e) =>
                {
                    OnActionComplete?.Invoke(ButtonText);
                    await Navigation.PopPopupAsync().ConfigureAwait(false);
                };

                Label label = new Label
                {
                    Text = ButtonText.ToUpper(),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = (Color)Application.Current.Resources["MainColor"]
                };
                label.GestureRecognizers.Add(tap);

                ButtonStack.Children.Add(label);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true handles the back press, so the popup stays open.
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside it is tapped.
            return false;
        }
    }
}
