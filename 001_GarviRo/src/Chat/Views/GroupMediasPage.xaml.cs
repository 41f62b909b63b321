/*
 * Displays one image full-page from the given source string and hides the navigation bar on
 * Android.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GroupMediasPage : ContentPage
	{
		public GroupMediasPage(string image)
		{
			// Must run first, because the XAML-created img element is null until then.
			InitializeComponent();
			this.img.Source = image;
            if (Device.RuntimePlatform == Device.Android)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
        }
	}
}
