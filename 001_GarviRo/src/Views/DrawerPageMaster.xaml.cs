/*
 * Drives the side menu of a drawer layout. It shows the profile area and the change-password link
 * only while a login model is present, and it fills the menu list from section details marked for
 * the drawer. Login changes and app resumes arrive as events that may fire off the UI thread, so
 * each is passed back to the main thread before it touches views or the collection. Taps hand off
 * to DrawerPage for logout, profile and change-password navigation.
 */
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawerPageMaster : ContentPage
    {
        /// <summary>
        /// Exposes the XAML menu list so the owning drawer can handle selections. It is assigned in
        /// the constructor, after InitializeComponent has created the controls.
        /// </summary>
        public ListView ListView;

        private void SetProfileView(object bindingContext)
        {
            try
            {
                // A null context hides both the profile grid and the change-password link, and the
                // earlier binding context stays on the hidden grid.
                changespasssword.IsVisible = ProfileGrid.IsVisible = bindingContext != null;
                if (bindingContext != null)
                {
                    ProfileGrid.BindingContext = bindingContext;
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }

        }
        public DrawerPageMaster()
        {
            InitializeComponent();
            BindingContext = new DrawerPageMasterViewModel();
            ListView = MenuItemsListView;
            SetProfileView(LoginHelper.LogInModel);
            // The event may be raised from a background thread, so the update is posted to the
            // main thread.
            LoginHelper.LoginDetailChanged += (userdetails) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetProfileView(userdetails);
                });
            };

            App.OnResumeChanged += (s, IsResume) =>
            {
                if (IsResume)
                {
                    // The two-second wait blocks a thread-pool thread, not the UI thread, and only
                    // the rebuild itself runs on the main thread.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        System.Threading.Tasks.Task.Delay(2000).Wait();
                        if (BindingContext is DrawerPageMasterViewModel viewModel)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                viewModel.SetColletion();
                            });
                        }
                    });
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-reads the current login model each time the page appears, alongside the
            // event-driven updates.
            SetProfileView(LoginHelper.LogInModel);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            DrawerPage.OnLogOutAction();
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            try
            {
                // Catching here matters because an exception escaping an async void handler would
                // crash the app rather than reach a caller.
                await DrawerPage.SetDetailPageAsync(DrawerPage.GetPageAsync(new HomeMenuItem
                    { LoginRequired = true, Id = MenuItemType.Profile })).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                // Supplies the page as a Task so it fits the same task-based SetDetailPageAsync
                // call used for menu pages.
                await DrawerPage.SetDetailPageAsync(System.Threading.Tasks.Task.Run(() =>
                {
                    return new NavigationPage(new ChangePasswordpage { Title = "Change Password" } );
                }));
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        class DrawerPageMasterViewModel : NotifyPropertyChangedBase
        {
            public ObservableCollection<HomeMenuItem> MenuItems { get; set; }
            public DrawerPageMasterViewModel()
            {
                SetColletion();
            }

            /// <summary>
            /// When the collection already exists it is cleared and refilled in place. MenuItems is
            /// a plain auto-property that raises no change notice, so the bound list only sees
            /// Clear and Add notifications on the same instance.
            /// </summary>
            public void SetColletion()
            {
                try
                {
                    // For example, three sections marked Drawer, Both and some other value give
                    // two menu items. A null source is turned into an exception so it gets logged,
                    // and the existing items stay unchanged.
                    var sectionDetails = DrawerPage.GetSectionDetails()?.Where(x => x.Availablility == BindIn.Both || x.Availablility == BindIn.Drawer);
                    if (sectionDetails == null)
                    {
                        throw new Exception("Section Details is null on SetCollection Method");
                    }
                    var drawerItems = sectionDetails.Select(x => new HomeMenuItem { Id = x.MenuItemType, Title = x.DisplayName, LoginRequired = x.IsLoginRequired });
                    if (MenuItems != null)
                    {
                        MenuItems?.Clear();
                        foreach (var item in drawerItems)
                        {
                            MenuItems.Add(item);
                        }
                        return;
                    }
                    MenuItems = new ObservableCollection<HomeMenuItem>(drawerItems);
                }
                catch (Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                }

            }
        }
    }
}
