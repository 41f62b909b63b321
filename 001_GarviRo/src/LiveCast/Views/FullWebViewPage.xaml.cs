/*
 * Shows a live cast's link in a full-page web view, taking the link and title from a model passed
 * in or loading them by id. On Android it hides the navigation bar, and it switches to landscape
 * while shown and back to portrait when left. The id constructor also inserts a live cast list
 * page beneath itself on first appearance, so going back leads there.
 */
using GarviRo.Interfaces;
using GarviRo.LiveCast.BusinessLogic;
using GarviRo.LiveCast.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.LiveCast.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullWebViewPage : ContentPage
    {
        public FullWebViewPage(LiveCastModel item)
        {
            InitializeComponent();
            webView.Source = item.Link;
            Title = item.Title;

            if(Device.RuntimePlatform == Device.Android)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
        }

        public FullWebViewPage(int Id)
        {
            InitializeComponent();
            // The continuation runs off the UI thread, so the source and title are set through the
            // main thread; a null result leaves the page empty.
            ApiCalls.GetCastData(Id).ContinueWith(t => {
                if (t.Result == null)
                    return;
                Device.BeginInvokeOnMainThread(() => {
                    webView.Source = t.Result.Link;
                    Title = t.Result.Title;
                });
            });

            if (Device.RuntimePlatform == Device.Android)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            Appearing += insertPage;
        }

        void insertPage(object s, object e)
        {
            Navigation.InsertPageBefore(new LiveCastPage(), this);
            // Unsubscribing keeps the list page from being inserted again each time this page
            // reappears.
            Appearing -= insertPage;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IOrientationService>().Landscape();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IOrientationService>().Portrait();
            }
        }

        void webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Hides the loading indicator once the web view finishes a navigation.
            Indicator.IsVisible = false;
        }
    }
}
