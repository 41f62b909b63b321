/*
 * Shows a titled page whose web view renders the given HTML string directly. The busy indicator is
 * hidden when the web view reports a finished navigation or after four seconds, whichever comes
 * first.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExhibitorCornerPage : ContentPage
    {
        public ExhibitorCornerPage(string Title,string Html)
        {
            InitializeComponent();
            this.Title = Title;
            mainWebView.Source = new HtmlWebViewSource
            {
                Html = Html
            };

            mainWebView.Navigated += (s, e) =>
            {
                Indicator.IsVisible = false;
            };

            // A fallback in case Navigated never fires; ContinueWith may run off the UI thread, so
            // the change is posted to the main thread.
            System.Threading.Tasks.Task.Delay(4000).ContinueWith(_ =>
            {
                //Hides the indicator on the main thread after the given amount of Milliseconds
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = false;
                });
            });
        }
    }
}
