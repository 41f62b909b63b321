/*
 * Builds the event landing screen: after loading dashboard data for the current event, it lays out
 * a banner of ordered band images, the event logo and venue text, then a grid of section tiles,
 * three per row, that open their pages when tapped. A loading indicator stays up until every
 * banner image has reported finishing. Notification-opened and page-resume events are moved off
 * the UI thread and mapped to a section type. That section's notification count is then changed
 * and its tile image rebuilt on the main thread. The tile lookup depends on the row-and-tile
 * layout that BindSectionView produces, so counts can only be shown after sections are bound.
 */
using GarviRo.BusinessLogic;
using GarviRo.CommonUtilities;
using GarviRo.CustomRenderers;
using GarviRo.Helpers;
using GarviRo.Interfaces;
using GarviRo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : BaseContentPage
    {
        /// <summary>
        /// Last dashboard data loaded; read by BindTopBannerSection and by Image_Finish to know how
        /// many images to wait for.
        /// </summary>
        DashBordData dashBordData;
        /// <summary>
        /// Number of banner images that have raised Finish since the last successful load; reset in
        /// LoadDataAsync before any image is created.
        /// </summary>
        int finishedImageCount = 0;
        /// <summary>
        /// The constructor subscribes to login, notification and resume events, so tile counts and
        /// the logout button follow those events.
        /// </summary>
        public LandingPage()
        {
            InitializeComponent();
            // Sets the starting state, since the event below only reports later changes.
            logout.IsVisible = LoginHelper.LogInModel != null;
            LoginHelper.LoginDetailChanged += (userdetails) =>
            {
                // Posted to the main thread because IsVisible is a UI property.
                Device.BeginInvokeOnMainThread(() =>
                {
                    logout.IsVisible = userdetails != null;
                });
            };

            NotificationHandler.OnNotificationOpened += (Data) =>
            {
                // Runs off the UI thread; the tile lookup and its change are posted back to the
                // main thread.
                System.Threading.Tasks.Task.Run(() => ResetNotifcationCount(Data));
            };
            // s is the page being resumed and e a flag; both go to the (object, bool) overload.
            BaseContentPage.OnResumeChanged += (s, e) =>
            {
                System.Threading.Tasks.Task.Run(() => ResetNotifcationCount(s, e));
            };
        }
        /// <summary>
        /// Reads the "Type" entry, turns it into a menu key with NotificationConditions and resets
        /// that section; an empty type or a key with no mapped page does nothing.
        /// </summary>
        private void ResetNotifcationCount(IDictionary<string, string> Data)
        {
            var type = GeneralMethods.GetValue(Data, "Type");
            if (!string.IsNullOrEmpty(type) && DrawerPage.MenuPagesMapping.TryGetValue(GeneralMethods.NotificationConditions(type), out Type toReset))
            {
                ResetNotifcationCount(toReset);
            }
        }
        /// <summary>
        /// Same lookup as the reset overload, but adds one to the section's count instead of
        /// zeroing it.
        /// </summary>
        private void IncreaseNotifcationCount(IDictionary<string, string> Data)
        {
            var type = GeneralMethods.GetValue(Data, "Type");
            if (!string.IsNullOrEmpty(type) && DrawerPage.MenuPagesMapping.TryGetValue(GeneralMethods.NotificationConditions(type), out Type toReset))
            {
                var sectionDetail = DrawerPage.GetSectionDetail(toReset);
                sectionDetail.NotificationCount++;
                Device.BeginInvokeOnMainThread(() => SetNotificationCount(sectionDetail));
            }
        }
        /// <summary>
        /// Acts only when the flag is true and a page is given; the page's runtime type is the key,
        /// so resuming a section page clears that section's count.
        /// </summary>
        private void ResetNotifcationCount(object page, bool e)
        {
            if (!e || page == null)
                return;
            var type = page.GetType();
            ResetNotifcationCount(type);
        }
        private void ResetNotifcationCount(Type type)
        {
            if (type == null)
                return;
            // The landing page has no tile of its own, so resuming it changes no count.
            if (type.Equals(GetType()))
            {
                return;
            }
            var sectionDetail = DrawerPage.GetSectionDetail(type);
            // Zeroed before posting, so the rebuilt tile reads the new value.
            sectionDetail.NotificationCount = 0;
            Device.BeginInvokeOnMainThread(() => SetNotificationCount(sectionDetail));
        }

        /// <summary>
        /// Searches each row in MainStak for the first tile whose SectionDetail has the same
        /// MenuItemType; only that first match is updated and the search stops there.
        /// </summary>
        public void SetNotificationCount(SectionDetail sectionDetail)
        {
            foreach (var child in MainStak.Children)
            {
                // Casting each row to Layout<View> assumes every MainStak child is a layout, as
                // BindSectionView builds them; any other child would throw InvalidCastException.
                if (!(((Layout<View>)child).Children.FirstOrDefault(x => (x.BindingContext is SectionDetail sd) && sd.MenuItemType.Equals(sectionDetail.MenuItemType)) is Layout<View> parentStack))
                    continue;
                SetCount(parentStack, sectionDetail);
                break;
            }
        }
        /// <summary>
        /// Replaces the first StorageImage or Grid child of the tile with a fresh image from
        /// GetImage; the label beside it is left alone.
        /// </summary>
        private void SetCount(Layout<View> layout, SectionDetail sectionDetail)
        {
            for (int i = 0; i < layout.Children.Count; i++)
            {
                if (layout.Children[i] is StorageImage || layout.Children[i] is Grid)
                {
                    // Replacing a child of a visible layout is posted to the main thread, so it
                    // runs after this loop.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        layout.Children[i] = GetImage(sectionDetail.MenuItemImage, sectionDetail.NotificationCount); ;
                    });
                    // The break keeps i at the matched index; the posted lambda captures the loop
                    // variable and reads it later, so letting the loop go on would change it.
                    break;
                }
            }
        }
        protected override void OnAppearing()
        {
            // Set before base.OnAppearing so the base logic sees it set on every appearance, not
            // only the first.
            IsFirstTime = true;
            base.OnAppearing();
        }
        /// <summary>
        /// Shows the indicator, fetches the dashboard for CommonData.EventId and builds the
        /// sections and the banner. On success the indicator is left on for Image_Finish to hide;
        /// on null data or an exception it is hidden here.
        /// </summary>
        protected async override Task LoadDataAsync()
        {
            Indicator.IsVisible = true;
            try
            {
                dashBordData = await ApiCalls.GetDashBordData(CommonData.EventId);
                if (dashBordData != null)
                {
                    // Reset before the banner is built, since the new images start raising Finish
                    // only after they are created.
                    finishedImageCount = 0;
                    MainFrame.BindingContext = dashBordData;
                    BindSectionView();
                    BindTopBannerSection();
                }
                else
                {
                    Indicator.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Indicator.IsVisible = false;
                ex.TrackError();
            }

        }

        /// <summary>
        /// Returns true at once, so the default back action is suppressed; the user's answer is
        /// handled later in the continuation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // FromCurrentSynchronizationContext runs the continuation on the UI context the
                // dialog came from; t.Result is true when "Yes" is chosen.
                DisplayAlert("", "Do you want to close the app?", "Yes", "No").ContinueWith(t =>
                {
                    if (t.Result)
                    {
                        // Closing the app is platform-specific, so it is resolved through
                        // DependencyService.
                        Xamarin.Forms.DependencyService.Get<ICloseMethod>().CloseApp();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            return true;
        }
        /// <summary>
        /// Rebuilds MainFrame's content from dashBordData: an optional row of band images above a
        /// 70-unit-high row with the event logo and, when complete, the venue block.
        /// </summary>
        public void BindTopBannerSection()
        {
            var height = 70;
            var Stak = new StackLayout()
            {
                Padding = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 20
            };

            var bandGrid = new Grid { VerticalOptions = LayoutOptions.Start };

            // With no bands the band row is hidden and the three frames are shrunk to 45 in
            // height.
            if (dashBordData.BandDetail == null || dashBordData.BandDetail.Count == 0)
            {
                bandGrid.IsVisible = false;
                MainFrameBack.HeightRequest = MainFrame.HeightRequest = MainFrameDown.HeightRequest = 45;
            }
            else
            {
                // OrderBy is stable, so bands with equal Sequence keep their source order.
                var OrderedData = from x in dashBordData.BandDetail orderby x.Sequence select x;

                List<BandDetail> List = OrderedData.ToList();
                for (int i = 0; i < List.Count; i++)
                {
                    // One equal star column per band; with 4 bands each gets a quarter of the
                    // width.
                    bandGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    // Source is taken from the first band with this Sequence, so with duplicate
                    // Sequence values each of them shows that first band's path.
                    var bandImage = new CachedImage()
                    {
                        HeightRequest = 60,
                        WidthRequest = 60,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Fill,
                        Aspect = Aspect.AspectFit,
                        Source = List.Find(x => x.Sequence == List[i].Sequence).BandPath
                    };
                    // Each band image counts toward the total that Image_Finish waits for.
                    bandImage.Finish += Image_Finish;
                    bandGrid.Children.Add(bandImage, i, 0);
                }
            }

            var eventDetails = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ColumnSpacing = 20,
            };
            eventDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            eventDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            eventDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            eventDetails.RowDefinitions.Add(new RowDefinition { Height = height });
            var image = new CachedImage()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = dashBordData.EventLogo,
                Aspect = Aspect.AspectFit
            };
            // The logo is the "+1" image that Image_Finish adds to the band count.
            image.Finish += Image_Finish;
            // dashBoardBandDetails is read here without a null check, so it must be set whenever
            // dashBordData is non-null; invalid hex colors fall back to white.
            var dateStak = new StackLayout()
            {
                BackgroundColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.VenuebgColor, Color.White),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0, -10, 0)
            };
            var venueFrame = new Frame()
            {
                BackgroundColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.VenuebgColor, Color.White),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = dashBordData.dashBoardBandDetails.VenueCorner,
                Padding = 0
            };

            var venueDetailStak = new StackLayout()
            {
                Padding = 10,
                Spacing = 0
            };

            var label1 = new Label
            {
                Text = dashBordData.FromToDate,
                TextColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.FromToDateColor, Color.White),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10,
            };
            var label2 = new Label
            {
                Text = dashBordData.VenueDetails,
                TextColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.VenueTextColor, Color.White),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10,
            };
            var label3 = new Label
            {
                Text = dashBordData.VenueAddress,
                TextColor = GeneralMethods.TryConvertFromHex(dashBordData.dashBoardBandDetails.VenueTextColor, Color.White),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10
            };
            venueDetailStak.Children.Add(label1);
            venueDetailStak.Children.Add(label2);
            venueDetailStak.Children.Add(label3);
            venueFrame.Content = venueDetailStak;

            // All three texts are needed; if any is null or empty, the venue block is left out and
            // the logo spans all three columns.
            if (string.IsNullOrEmpty(dashBordData.FromToDate) ||
                string.IsNullOrEmpty(dashBordData.VenueAddress) ||
                string.IsNullOrEmpty(dashBordData.VenueDetails))
            {
                eventDetails.Children.Add(image, 0, 0);
                Grid.SetColumnSpan(image, 3);
            }
            else
            {
                eventDetails.Children.Add(image, 0, 0);
                Grid.SetColumnSpan(image, 2);
                // dateStak goes in the same cell before venueFrame, so the frame is drawn on top
                // of it; dateStak's negative right margin stretches it past the cell edge.
                eventDetails.Children.Add(dateStak, 2, 0);
                eventDetails.Children.Add(venueFrame, 2, 0);
            }

            eventDetails.Children.Add(image);


            Stak.Children.Add(bandGrid);
            Stak.Children.Add(eventDetails);

            // Replaces any previous banner, so repeated loads don't stack banners.
            MainFrame.Content = Stak;

        }

        /// <summary>
        /// Counts finished banner images and hides the indicator when the count reaches the band
        /// count plus one for the logo.
        /// </summary>
        private void Image_Finish(object sender, FFImageLoading.Forms.CachedImageEvents.FinishEventArgs e)
        {
            finishedImageCount++;
            // With 3 bands the indicator hides on the 4th Finish; with no bands, on the logo's
            // first Finish. Only an exact match hides it, so extra Finish events do nothing.
            if (finishedImageCount == ((dashBordData.BandDetail?.Count ?? 0) + 1))
            {
                // Posted to the main thread because IsVisible is changed from an image event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = false;
                });
            }
        }
        /// <summary>
        /// Shows the user's profile when logged in, then rebuilds MainStak with tiles for sections
        /// available on Home, in rows of three with one shorter last row for a remainder of one or
        /// two.
        /// </summary>
        public void BindSectionView()
        {
            profilestk.IsVisible = LoginHelper.IsUserLoggedIn;
            if (LoginHelper.IsUserLoggedIn)
            {
                var username = LoginHelper.LogInModel.UserName;
                welcom.Text = "Welcome " + username;
                ProfileImage.Source = LoginHelper.LogInModel.UserPhoto;
            }
            // Font size is 11 on iOS and 13 on any other platform.
            int fontSize = Device.RuntimePlatform == "iOS" ? 11 : 13;
            // One recognizer is shared by every tile; the Tapped handler uses the sender's
            // BindingContext to tell tiles apart.
            var tapGestureRecognizer = new TapGestureRecognizer();
            // ToList makes a new list, never null, so the removals below don't touch DrawerPage's
            // own collection.
            var sectionDetails = DrawerPage.GetSectionDetails().Where(x => x.Availablility == BindIn.Both || x.Availablility == BindIn.Home).ToList();
            if (sectionDetails != null && sectionDetails.Count > 0)
            {
                var find = sectionDetails;
                var count = find.Count;

                // Cleared so a reload replaces the old tiles instead of adding to them.
                MainStak.Children.Clear();

                // Each pass uses the first three items and then removes them; with 8 sections this
                // makes two full rows and leaves count at 2.
                for (; count >= 3; count -= 3)
                {
                    var copyFind = find.GetRange(0, 3);

                    var image = GetImage(copyFind[0].MenuItemImage, copyFind[0].NotificationCount);
                    var image1 = GetImage(copyFind[1].MenuItemImage, copyFind[1].NotificationCount);
                    var image2 = GetImage(copyFind[2].MenuItemImage, copyFind[2].NotificationCount);

                    var taskGrid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        ColumnSpacing = 5,
                    };
                    taskGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    taskGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    taskGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    taskGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    var stack1 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center };
                    stack1.GestureRecognizers.Add(tapGestureRecognizer);
                    // The BindingContext is what both the Tapped handler and SetNotificationCount
                    // use to find a tile's section.
                    stack1.BindingContext = copyFind[0];

                    var stack2 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center };
                    stack2.GestureRecognizers.Add(tapGestureRecognizer);
                    stack2.BindingContext = copyFind[1];


                    var stack3 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center };
                    stack3.GestureRecognizers.Add(tapGestureRecognizer);
                    stack3.BindingContext = copyFind[2];

                    stack1.Children.Add(image);
                    // DisplayName must be non-null for ToUpper, and the "LandingTextColor"
                    // resource must exist and hold a Color.
                    stack1.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = fontSize,
                        Text = copyFind[0].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold
                    });

                    stack2.Children.Add(image1);
                    stack2.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = fontSize,
                        Text = copyFind[1].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold
                    });

                    stack3.Children.Add(image2);
                    stack3.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = fontSize,
                        Text = copyFind[2].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold
                    });

                    taskGrid.Children.Add(stack1, 0, 0);
                    taskGrid.Children.Add(stack2, 1, 0);
                    taskGrid.Children.Add(stack3, 2, 0);

                    MainStak.Children.Add(taskGrid);

                    find.RemoveRange(0, 3);

                }

                // A leftover pair still gets three columns, so its tiles have the same width as in
                // full rows and the third column stays empty.
                if (count == 2)
                {
                    var copyFind = find.GetRange(0, 2);
                    var image = GetImage(copyFind[0].MenuItemImage, copyFind[0].NotificationCount);
                    var image1 = GetImage(copyFind[1].MenuItemImage, copyFind[1].NotificationCount);

                    var taskGrid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        ColumnSpacing = 5,
                    };
                    taskGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    taskGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    taskGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    taskGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    var stack1 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center };
                    stack1.Children.Add(image);
                    stack1.GestureRecognizers.Add(tapGestureRecognizer);
                    stack1.BindingContext = copyFind[0];
                    stack1.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = fontSize,
                        Text = copyFind[0].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold
                    });

                    var stack2 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center };
                    stack2.Children.Add(image1);
                    stack2.GestureRecognizers.Add(tapGestureRecognizer);
                    stack2.BindingContext = copyFind[1];
                    stack2.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = fontSize,
                        Text = copyFind[1].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold
                    });

                    taskGrid.Children.Add(stack1, 0, 0);
                    taskGrid.Children.Add(stack2, 1, 0);
                    MainStak.Children.Add(taskGrid);

                    // After this one item remains in find, but count is still 2, so the
                    // single-tile block below is skipped.
                    find.RemoveAt(0);
                }

                // A single leftover tile sits in column 0 of a three-column grid, matching the
                // width of the tiles above.
                if (count == 1)
                {
                    var copyFind = find.GetRange(0, 1);
                    var image = GetImage(copyFind[0].MenuItemImage, copyFind[0].NotificationCount);

                    var stackGrid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    stackGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    stackGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stackGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    stackGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    var stack1 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center };
                    stack1.Children.Add(image);
                    stack1.GestureRecognizers.Add(tapGestureRecognizer);
                    stack1.BindingContext = copyFind[0];
                    stack1.Children.Add(new Label
                    {
                        TextColor = (Color)Application.Current.Resources["LandingTextColor"],
                        FontSize = fontSize,
                        Text = copyFind[0].DisplayName.ToUpper(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        FontAttributes = FontAttributes.Bold
                    });

                    stackGrid.Children.Add(stack1, 0, 0);
                    MainStak.Children.Add(stackGrid);

                    find.RemoveAt(0);
                }

                // Subscribed once after all tiles are built; because the recognizer is one object,
                // this covers every tile.
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    // The sender is the tapped tile StackLayout; a tile without a SectionDetail
                    // context is ignored.
                    var sectionDetail = ((StackLayout)s).BindingContext as SectionDetail;
                    if (sectionDetail != null)
                    {
                        Indicator.IsVisible = true;
                        // Builds a menu item from the tile's section and opens its page through
                        // DrawerPage, keeping the indicator on until that awaited call returns.
                        await DrawerPage.SetDetailPageAsync(DrawerPage.GetPageAsync(new HomeMenuItem { Id = sectionDetail.MenuItemType, Title = sectionDetail.DisplayName, LoginRequired = sectionDetail.IsLoginRequired }));
                        Indicator.IsVisible = false;
                    }

                }; ;
            }
        }
        /// <summary>
        /// Makes the 60x60 StorageImage used in tiles; SetCount uses it to rebuild a tile image.
        /// </summary>
        private View GetImage(string source, int notificationCount)
        {
            var image = new StorageImage()
            {
                Source = source,
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.Center,
            };
            // source must be non-null, since Equals is called on it; this one file is drawn 1.2
            // times larger while its size request stays 60x60.
            if (source.Equals("8.png"))
            {
                image.ScaleX = 1.2;
                image.ScaleY = 1.2;
            }
            return image;
        }

        /// <summary>
        /// Tap handler with the standard event signature; it ignores its arguments and leaves the
        /// logout itself to DrawerPage.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            DrawerPage.OnLogOutAction();
        }
    }
}
