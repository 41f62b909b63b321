/*
 * Wires a master-detail drawer around the app's section pages. Menu selections from the master
 * list map to page types, and those pages are built by reflection, wrapped in a NavigationPage and
 * set as the detail. Static helpers let other code swap the detail or rebuild the drawer as the
 * application's main page. A single static drawer instance and section data fetched for the
 * current event are shared across calls. A login-change handler clears that cached state, so later
 * calls fetch the sections again.
 */
using GarviRo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using GarviRo.Helpers;
using GarviRo.CommonUtilities;
using GarviRo.BusinessLogic;
using GarviRo.Chat.Views;
using GarviRo.LiveCast.Views;
using GarviRo.Delegates.Views;
using GarviRo.B2B.Views;
using GarviRo.LiveWall;
using GarviRo.Views.FocusSector;
using GarviRo.ProgramSchedule.Views;
using GarviRo.B2B.MySchedule.Views;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawerPage : MasterDetailPage
    {
        /// <summary>
        /// Keyed by menu item; GetPage returns the entry stored here instead of building a new
        /// page, and removes it when a refresh is forced.
        /// </summary>
        private static readonly Dictionary<MenuItemType, NavigationPage> MenuPages = new Dictionary<MenuItemType, NavigationPage>();

        /// <summary>
        /// Menu item to page type; each type needs a public parameterless constructor because
        /// GetPage creates it with Activator.CreateInstance. Several items share a type, such as
        /// CommingSoonPage for Publication and Partners.
        /// </summary>
        public static readonly IDictionary<MenuItemType, Type> MenuPagesMapping = new Dictionary<MenuItemType, Type>
        {
        {MenuItemType.Home, typeof(LandingPage)},
        {MenuItemType.TheEltaTo, typeof(AboutUs)},
        {MenuItemType.Programme, typeof(ProgramScheduleListPage)},
        {MenuItemType.Venue, typeof(VenuePage)},
        {MenuItemType.Contactus, typeof(ContactUs)},
        {MenuItemType.PhotoGallery, typeof(PhotoGallery)},
        {MenuItemType.Sponsers, typeof(Sponsorship)},
        {MenuItemType.ProjectOpportunities, typeof(ProjectOpportunitiesTab)},
        {MenuItemType.Delegates, typeof(DelegatesPage)},
        {MenuItemType.LogIn, typeof(LogIn)  },
        {MenuItemType.Chat, typeof(ConversationMaster)},                                    /*Conversation  page*/
        {MenuItemType.LiveCast, typeof(LiveCastPage)},                                      /*live cast page*/
        {MenuItemType.B2B, typeof(DashBoard)},                                              /*DashboardPage*/
        {MenuItemType.Publication, typeof(CommingSoonPage)},
        {MenuItemType.KnowledgeBank, typeof(ExhibitPage)},                                  /*KnowledgeBank now show the Exhibits Page*/
        {MenuItemType.Partners, typeof(CommingSoonPage)},
        {MenuItemType.SocialFeed, typeof(Wall)},                                           /*SocialFeed now shows the Wall */
        {MenuItemType.Notifications, typeof(NotificationPage)},
        {MenuItemType.FocusSector, typeof(FocusSector.FocusSector)},
        {MenuItemType.Feedback, typeof(feedback)},
        {MenuItemType.Retrospective, typeof(DownloadPdfListPage)},
        {MenuItemType.Speaker, typeof(SpeakersTabbedPage)},
        {MenuItemType.SocialMedia, typeof(SocailMedia)},
        {MenuItemType.Media, typeof(MediaPage)},
        {MenuItemType.Register, typeof(VisitorRegistrationPage)},
        {MenuItemType.LayOut, typeof(LayoutPage)},
        {MenuItemType.MySchedule, typeof(MySchedulePage)},
        {MenuItemType.Profile, typeof(ProfilePage)}
        };

        /// <summary>
        /// Runs once, after the static field initializers, so the handler is registered before any
        /// drawer is built.
        /// </summary>
        static DrawerPage()
        {
            // On any login change, cached pages and both section caches are dropped, so the next
            // GetSectionDetails call refetches for the new user.
            LoginHelper.LoginDetailChanged += delegate
            {
                MenuPages?.Clear();
                SectionDetails = null;
                SectionDetailsDicitionary = null;
            };
        }
        /// <summary>
        /// Built from MenuPagesMapping at type initialization, so it must stay declared after that
        /// field; a lookup is used because one page type can belong to several menu items.
        /// </summary>
        public static readonly System.Linq.ILookup<Type, MenuItemType> InvertedMenuPagesMapping = MenuPagesMapping.ToLookup(x => x.Value, x => x.Key);//  ("Type","MenuType") key value pair list
        private readonly DrawerPageMaster MasterPage;

        /// <summary>
        /// The one drawer reused by GetDrawerPage unless a forced replace builds a fresh one.
        /// </summary>
        private static DrawerPage drawerPage;

        /// <summary>
        /// Lazily built from SectionDetails by GetSectionDetailsAsDicitionary; only non-empty
        /// results are kept.
        /// </summary>
        private static IDictionary<MenuItemType, SectionDetail> SectionDetailsDicitionary;
        private static List<SectionDetail> SectionDetails;
        /// <summary>
        /// Builds the drawer when none exists or ForcedReplace is set; otherwise replaces the
        /// detail of the existing drawer with the page from detailPageFunc.
        /// </summary>
        private static MasterDetailPage GetDrawerPage(Type PushedPageType, Func<NavigationPage> detailPageFunc, bool ForcedReplace = false)
        {

            try
            {
                if (drawerPage == null || ForcedReplace)
                {
                    if (ForcedReplace)
                    {
                        // Drops any stored Home page so the fallback below cannot hand back a
                        // stale one.
                        if (MenuPages.ContainsKey(MenuItemType.Home)) { MenuPages.Remove(MenuItemType.Home); }
                    }

                    // With no function given, the landing page built for a plain Home item becomes
                    // the detail.
                    var HomeDateial = detailPageFunc?.Invoke() ?? GetPage(new HomeMenuItem { Id = MenuItemType.Home });

                    drawerPage = new DrawerPage(HomeDateial);
                }
                else
                {
                    if (drawerPage?.Detail.Equals(PushedPageType) == false)
                    {
                        if (drawerPage == null)
                        {
                            throw new Exception("Drawer page is still null");
                        }
                        var page = detailPageFunc?.Invoke() ?? throw new Exception("Page get by detailPageFunc is null");

                        // Detail is a UI property, and this method can be reached from the thread
                        // pool via Task.Run.
                        Device.BeginInvokeOnMainThread(() => drawerPage.Detail = page);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and whatever drawerPage already holds, possibly null, is
                // returned.
                AppCenterMethods.TrackError(ex);
            }
            return drawerPage;
        }

        /// <summary>
        /// The master menu is created here and its selection event routed to ListView_ItemSelected,
        /// so every drawer instance handles its own menu taps.
        /// </summary>
        public DrawerPage(Page detailPage)
        {
            InitializeComponent();
            try
            {

                Master = MasterPage = new DrawerPageMaster();
                Detail = detailPage;
                MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            }
            catch (Exception e)
            {

                AppCenterMethods.TrackError(e);
            }
        }
        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Also filters the null selection raised when the line below clears the selection.
            if (!(e.SelectedItem is HomeMenuItem item))
                return;

            // Clearing the selection lets the same item be tapped again later.
            MasterPage.ListView.SelectedItem = null;

            await NavigateFromMenuAsync(item);
            // The drawer closes only after navigation finishes, including the Android pause.
            IsPresented = false;

        }
        /// <summary>
        /// Returns without change when the visible page is already of the item's mapped type;
        /// otherwise builds the page off the UI thread and swaps it in.
        /// </summary>
        private async Task NavigateFromMenuAsync(HomeMenuItem menuItem)
        {

            if (GetCurrentPage()?.GetType().Equals(MenuPagesMapping[menuItem.Id]) == true)
            {
                return;
            }
            // A null result, from the Programme guard or a logged exception in GetPage, leaves the
            // detail unchanged.
            if (await GetPageAsync(menuItem) is NavigationPage newPage)
            {
                if (!Detail.Equals(newPage))
                {
                    await Device.InvokeOnMainThreadAsync((delegate
                    {
                        Detail = newPage;
                        return (Page)newPage;
                    }));

                    // On Android only, a short pause separates the detail swap from the caller
                    // closing the drawer.
                    if (Device.RuntimePlatform == "Android")
                    {
                        await Task.Delay(100);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the Programme guard fails or any exception is caught; callers must
        /// handle that.
        /// </summary>
        public static NavigationPage GetPage(HomeMenuItem menuItem, Action AfterLogin = null, bool FocreRefresh = false)
        {
            NavigationPage page = null;
            try
            {
                // Shows sign-in for the LogIn item, or for a section needing login while signed
                // out. With no AfterLogin action, a successful login rebuilds the drawer with a
                // forced refresh: on the landing page for the LogIn item, else on the section.
                if (menuItem.Id == MenuItemType.LogIn || (menuItem.LoginRequired && !LoginHelper.IsUserLoggedIn))
                {
                    // A caller's AfterLogin always wins; otherwise the action is chosen by item,
                    // for example Chat when signed out yields a LogIn page that later rebuilds the
                    // drawer on Chat.
                    Action action = AfterLogin;
                    if (AfterLogin == null)
                    {
                        action = () => SetMainPageAsLandingPage(true);
                        if (menuItem.Id != MenuItemType.LogIn)
                            action = () => InitDrawerPageAsync(GetSectionDetails, menuItem, true);
                    }
                    page = new NavigationPage(new LogIn(action));
                }
                else
                {
                    // Programme opens only when the schedule page reports its navigation condition
                    // is met.
                    if (menuItem.Id == MenuItemType.Programme && !ProgramScheduleListPage.IsPageNavigationConditonMet())
                    {
                        return null;
                    }

                    bool MenuPageIsInDicitionary = MenuPages.ContainsKey(menuItem.Id);
                    // A forced refresh discards any stored page so a new instance is built below.
                    if (FocreRefresh && MenuPageIsInDicitionary)
                    {
                        MenuPages.Remove(menuItem.Id);
                        MenuPageIsInDicitionary = false;
                    }
                    if (MenuPageIsInDicitionary)
                    {
                        page = MenuPages[menuItem.Id];
                    }
                    else
                    {
                        // The menu item's Title overrides the page's own title before it is
                        // wrapped for navigation.
                        Page newPage = (Page)Activator.CreateInstance(MenuPagesMapping[menuItem.Id]);
                        newPage.Title = menuItem.Title;
                        page = new NavigationPage(newPage);
                    }
                }


            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
            return page;
        }

        /// <summary>
        /// Runs GetPage on the thread pool, so the page constructor runs off the UI thread.
        /// </summary>
        public static Task<NavigationPage> GetPageAsync(HomeMenuItem menuItem, Action AfterLogin = null, bool ForceRefresh = false)
        {
            return Task.Run(() => GetPage(menuItem, AfterLogin, ForceRefresh));
        }

        /// <summary>
        /// Returns false when the main page is not a drawer or page is null; true only means the
        /// swap was queued on the main thread, not that it ran.
        /// </summary>
        public static bool SetDetailPage(Page page)
        {
            var currentMainPage = Application.Current.MainPage;
            if (!(currentMainPage is MasterDetailPage currentMasterPage) || page == null)
                return false;

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    currentMasterPage.Detail = page;
                    // The drawer stays open for 400 ms after the detail changes before it is
                    // closed.
                    await Task.Delay(400);

                    currentMasterPage.IsPresented = false;
                }
                catch (Exception e)
                {
                    AppCenterMethods.TrackError(e);
                }
            });

            return true;
        }
        /// <summary>
        /// When a drawer is already the main page, only its detail is swapped. Otherwise a drawer
        /// page is built around the new page, so ForceReplace is ignored either way.
        /// </summary>
        public static Task SetDetailOrMainPage(Type PushedPageType, Func<NavigationPage> GetPageFunc, bool ForceReplace = false)
        {
            if (Application.Current.MainPage is MasterDetailPage)
            {
                // The page function runs on the thread pool and its result is applied by
                // SetDetailPage.
                return SetDetailPageAsync(Task.Run(() => GetPageFunc()));
            }
            else
            {
                // Always a forced replace, since a drawer must be created here.
                return InitDrawerPageAsync(GetSectionDetails, PushedPageType, GetPageFunc, true);
            }


        }
        /// <summary>
        /// An exception from GetPageTask propagates to the caller before SetDetailPage is reached.
        /// </summary>
        public static async Task<bool> SetDetailPageAsync(Task<NavigationPage> GetPageTask)
        {
            var page = await GetPageTask;
            return DrawerPage.SetDetailPage(page);
        }

        /// <summary>
        /// Rebuilds or updates the drawer for a menu item and makes it the main page.
        /// </summary>
        public static async Task InitDrawerPageAsync(Func<IEnumerable<SectionDetail>> GetSectionDetails, HomeMenuItem CurrentType, bool ForceRefresh = false)
        {
            var pusehedPageType = MenuPagesMapping[CurrentType.Id];
            // Without ForceRefresh, a request for the page already on screen does nothing.
            if (ForceRefresh == false)
            {
                if (GetCurrentPage()?.GetType().Equals(pusehedPageType) == true)
                {
                    return;
                }
            }

            var drawerpage = await Task.Run(() =>
            {
                var SectionDetails = GetSectionDetails?.Invoke();
                // This exception is not caught here; it surfaces through the returned task.
                if (SectionDetails == null || !SectionDetails.Any())
                {
                    throw new Exception("SectionDetails is null or contains no elements");
                }

                // ConfigureAwait(false) lets the continuation run off the UI thread, which is why
                // the assignment below is marshalled back.
                return GetDrawerPage(pusehedPageType, () => GetPage(CurrentType), ForceRefresh);
            }).ConfigureAwait(false);

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // The static drawerPage is closed while the returned instance becomes the main
                    // page.
                    drawerPage.IsPresented = false;
                    Application.Current.MainPage = drawerpage;

                }
                catch (Exception e)
                {
                    AppCenterMethods.TrackError(e);
                }
            });
        }
        /// <summary>
        /// Acts only when ForcedReplace is set and the visible page is not already PushedPageType;
        /// otherwise it returns without doing anything.
        /// </summary>
        public static async Task InitDrawerPageAsync(Func<IEnumerable<SectionDetail>> GetSectionDetails, Type PushedPageType, Func<NavigationPage> PushedPageFunc, bool ForcedReplace = false)
        {
            try
            {
                var currentPage = GetCurrentPage();
                if (ForcedReplace && currentPage?.GetType().Equals(PushedPageType) != true)
                {
                    if (PushedPageFunc == null) { throw new Exception("PushedPageFunc is null"); }

                    var drawerpage = await Task.Run(() =>
                    {
                        // The result is unused, but with DrawerPage.GetSectionDetails, as this
                        // file passes, the call fills the static section cache.
                        var SectionDetails = GetSectionDetails?.Invoke();

                        return GetDrawerPage(PushedPageType, PushedPageFunc, true);
                    });

                    // Checks the static field set inside GetDrawerPage, not the local result.
                    if (drawerPage == null) { throw new Exception("Drawer page get by function  DrawerPage.GetDrawerPage is null"); }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            Application.Current.MainPage = drawerpage;
                            drawerPage.IsPresented = false;
                        }
                        catch (Exception e)
                        {
                            AppCenterMethods.TrackError(e);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                // The inner exception is logged too, since Task-related failures may wrap the real
                // cause.
                AppCenterMethods.TrackError(e);
                if (e.InnerException != null)
                {
                    AppCenterMethods.TrackError(e.InnerException);
                }

            }
        }

        /// <summary>
        /// Finds the visible page: the top of a navigation stack, the drawer's detail, or the main
        /// page itself; an empty stack gives null.
        /// </summary>
        public static Page GetCurrentPage()
        {
            var mainPage = Application.Current.MainPage;
            switch (mainPage)
            {
                case NavigationPage nav:
                    return nav.Navigation.NavigationStack.LastOrDefault();
                case MasterDetailPage mdp when mdp.Detail is NavigationPage detailNav:
                    return detailNav.Navigation.NavigationStack.LastOrDefault();
                case MasterDetailPage mdp:
                    return mdp.Detail;
            }
            return Application.Current.MainPage;
        }
        /// <summary>
        /// The Home item carries no title or login flag, so the landing page keeps its own title.
        /// </summary>
        public static Task SetMainPageAsLandingPage(bool ForceRefresh = false)
        {
            return InitDrawerPageAsync(GetSectionDetails, new HomeMenuItem { Id = MenuItemType.Home }, ForceRefresh);
        }
        /// <summary>
        /// Falls back to the Home section, then to a bare Home item when no sections load or
        /// neither section exists.
        /// </summary>
        internal static HomeMenuItem GetMenuItemType(MenuItemType menuItemType)
        {
            var sectionDetails = GetSectionDetails();
            if (sectionDetails == null) return new HomeMenuItem { Id = MenuItemType.Home };

            var section = sectionDetails.FirstOrDefault(x => x.MenuItemType == menuItemType) ?? sectionDetails.FirstOrDefault(x => x.MenuItemType == MenuItemType.Home);
            if (section == null) return new HomeMenuItem { Id = MenuItemType.Home };
            // Login requirement and title come from server section data, not from
            // MenuPagesMapping.
            return new HomeMenuItem { Id = section.MenuItemType, LoginRequired = section.IsLoginRequired, Title = section.DisplayName };
        }

        /// <summary>
        /// Fetches sections for CommonData.EventId when the cache is null or empty, so an empty
        /// result is requested again on every call.
        /// </summary>
        public static IEnumerable<SectionDetail> GetSectionDetails()
        {
            if (SectionDetails == null || SectionDetails.Count < 1)
            {
                SectionDetails = ApiCalls.GetSectionDetail(CommonData.EventId);
            }

            return SectionDetails;
        }

        public static IDictionary<MenuItemType, SectionDetail> GetSectionDetailsAsDicitionary()
        {
            // Read once into a local so a concurrent reset by the login handler cannot null it
            // mid-method.
            var dicitionary = SectionDetailsDicitionary;
            if (dicitionary == null)
            {
                // ToDictionary throws ArgumentException if the server returns two sections with
                // the same MenuItemType. A missing or empty list is not cached, so it is refetched.
                dicitionary = GetSectionDetails()?.ToDictionary(x => x.MenuItemType, x => x) ?? new Dictionary<MenuItemType, SectionDetail>();
                if (dicitionary.Count > 0)
                    SectionDetailsDicitionary = dicitionary;
            }
            return dicitionary;
        }

        /// <summary>
        /// Maps a page type back to its section; types absent from MenuPagesMapping give null.
        /// </summary>
        public static SectionDetail GetSectionDetail(Type type)
        {
            SectionDetail res = null;

            if (InvertedMenuPagesMapping.Contains(type))
            {
                // For a shared type the first item in its lookup group is used; the group is
                // non-empty here, so a value is always found.
                MenuItemType? menuItemType = InvertedMenuPagesMapping[type]?.FirstOrDefault();
                if (menuItemType == null) { return res; }

                res = GetSectionDetailsAsDicitionary().GetValue(menuItemType.Value);
            }

            return res;
        }

        /// <summary>
        /// Asks for confirmation in a popup and logs out only when the reply is exactly "Yes".
        /// </summary>
        public static void OnLogOutAction()
        {
            try
            {
                // The push is not awaited, so the catch only sees exceptions thrown before the
                // call returns its task.
                Application.Current.MainPage.Navigation.PushPopupAsync(new DisplayAlertPopup(result =>
                {
                    if (result.Equals("Yes"))
                    {
                        LoginHelper.LogOut();
                    }
                }, "Are you sure you want to logout ?", new string[] { "No", "Yes" }), true);
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
        }
    }
}
