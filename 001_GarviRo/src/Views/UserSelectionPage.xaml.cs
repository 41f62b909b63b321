/*
 * Code-behind for a page whose two buttons hand navigation to DrawerPage and whose tap gesture
 * opens an external web page. Each async handler catches exceptions and reports them through
 * TrackError, so a failure doesn't escape the async void method.
 */
using System;
using System.Threading.Tasks;
using GarviRo.Helpers;
using GarviRo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserSelectionPage : ContentPage
    {
        public UserSelectionPage()
        {
            InitializeComponent();
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                await DrawerPage.SetMainPageAsLandingPage().ConfigureAwait(false);
            }
            catch (Exception Ex)
            {
                Ex.TrackError();
            }
        }

        async void Delegate_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Starts the drawer on the login menu item, marked as needing login, and passes
                // GetSectionDetails as a method group.
                await DrawerPage.InitDrawerPageAsync(DrawerPage.GetSectionDetails, new HomeMenuItem { Id = MenuItemType.LogIn, LoginRequired = true }, true)
                .ConfigureAwait(false);

            }
            catch (Exception Ex)
            {
                Ex.TrackError();
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Unlike the button handlers, this handler has no try/catch.
            GeneralMethods.OpenLink("http://www.expo-organiser.example/");
        }
    }
}
