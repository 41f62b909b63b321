/*
 * Builds a dashboard page from the server's summary for the current event: labels, a tappable grid
 * of meeting-status counts and a stack of coordinator contact cards. The constructor wires
 * pull-to-refresh to LoadDataAsync, and OnAppearing sets IsFirstTime before handing over to the
 * base page. The Visibility field is the only state shared between loading and tapping: the value
 * from the last load goes to the visibility settings page. The other tap handlers either push
 * further pages or download the schedule, and some of them log failures through
 * AppCenterMethods.TrackError.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using GarviRo.CustomRenderers;
using GarviRo.Models;
using Newtonsoft.Json;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.B2B.Requests.Views;
using GarviRo.B2B.MySchedule.Views;
using GarviRo.B2B.Models;
using GarviRo.Delegates.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using GarviRo.ProjectProposals;

namespace GarviRo.B2B.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoard : BaseContentPage
    {
        /// <summary>
        /// Holds the visibility flag from the most recent load that returned a model; it stays
        /// false until then, so a tap on the settings entry before any data arrives passes false.
        /// </summary>
        private bool Visibility;

        public DashBoard()
        {
            InitializeComponent();

            // Pull-to-refresh re-runs the same load the page uses; LoadDataAsync catches its own
            // exceptions, so IsRefreshing is reset and the spinner stops even when the load fails.
            refresh.RefreshCommand = new Command(async () =>
            {
                refresh.IsRefreshing = true;

                await LoadDataAsync();

                refresh.IsRefreshing = false;


            });
        }

        protected override void OnAppearing()
        {
            // Set before calling the base implementation, so the flag is already true while the
            // base OnAppearing runs.
            IsFirstTime = true;
            base.OnAppearing();
        }
        protected async override Task LoadDataAsync()
        {
            try
            {
                // Both containers are emptied first, so each refresh or reload replaces the
                // generated cards instead of appending a second copy below the old ones.
                StatusSection.Children.Clear();
                stkCoOrdinatorDetail.Children.Clear();
                Indicator.IsVisible = true;
                // The event id is sent to the API as a string.
                var model = await ApiCalls.GetDashBoardData(Convert.ToString(CommonData.EventId));
                if (model != null)
                {
                    DelegateType.Text = model.DelegateType;
                    DelegateVisibilty.Text = model.TextVisibility;
                    Visibility = model.Visibility;
                    Email.Text = model?.EmailCount.ToString();
                }
                // The status block is only built for a non-empty list; otherwise lblMeetingStatus
                // keeps whatever visibility it already had.
                if (model?.MeetingStatus != null && model.MeetingStatus.Count > 0)
                {
                    lblMeetingStatus.IsVisible = true;
                    var i = 0;
                    // One recognizer is shared by every status frame; Tapped tells them apart by
                    // reading the tapped frame's BindingContext, and the handler is attached after
                    // the loop, before any tap can happen.
                    var recognizer = new TapGestureRecognizer();
                    var parentGrid = new Grid();
                    foreach (var item in model.MeetingStatus)
                    {
                        // One auto-height row per status, with i as the row index: three statuses
                        // fill rows 0, 1 and 2 of the single-column parent grid.
                        parentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                        var frame = new Frame
                        {
                            CornerRadius = 0.3f,
                            BorderColor = Color.LightGray,
                            Padding = 10,
                            HasShadow = false,
                        };
                        frame.GestureRecognizers.Add(recognizer);

                        var grid = new Grid();
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                        var lblCount = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold };
                        // These bindings resolve against the MeetingStatus item assigned to the
                        // frame's BindingContext below, which the inner grid and labels inherit.
                        lblCount.SetBinding(Label.TextProperty, "Count");
                        lblCount.SetBinding(Label.TextColorProperty, "CountColor");

                        var lblStatus = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
                        lblStatus.SetBinding(Label.TextProperty, "Text");
                        // Text colour follows the "gray" resource dynamically, so it updates if
                        // that resource changes.
                        lblStatus.SetDynamicResource(Label.TextColorProperty, "gray");

                        grid.Children.Add(lblStatus, 0, 0);
                        grid.Children.Add(lblCount, 1, 0);

                        frame.BindingContext = item;
                        frame.Content = grid;
                        parentGrid.Children.Add(frame, 0, i);

                        i++;
                    }
                    StatusSection.Children.Add(parentGrid);

                    recognizer.Tapped += Tapped;

                }
                // Coordinators are rendered whenever the list is non-null; numbering starts at 1,
                // so two entries get the headings "Co-ordinator 1 Details" and "Co-ordinator 2
                // Details".
                if (model?.Cordinators != null)
                {

                    var i = 1;
                    foreach (var item in model.Cordinators)
                    {
                        var coOrdinatorLbl = new Label
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            FontSize = 18,
                            TextColor = Color.Black,
                            Text = $"Co-ordinator {i} Details"
                        };
                        var frame = new Frame
                        {
                            BorderColor = Color.LightGray,
                            Padding = 10,
                            CornerRadius = 1,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        };

                        var grid = new Grid { ColumnSpacing = 15 };
                        // A fixed 50-unit first column matches the 50×50 image, and the second
                        // column takes the remaining width for the text stack.
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        var image = new CachedImage
                        {
                            VerticalOptions = LayoutOptions.Start,
                            LoadingPlaceholder = "Person.png",
                            ErrorPlaceholder = "Person.png",
                            Source = item.Image,
                            Aspect = Aspect.AspectFit,
                            HeightRequest = 50,
                            WidthRequest = 50

                        };

                        var stk = new StackLayout { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical, Spacing = 0 };
                        var lbl = new Label
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            FontSize = 18,
                            Text = item.Name.ToString()
                        };
                        // The mobile label is hidden when the number is null or empty; the email
                        // label is always shown.
                        var isVisibleContact = string.IsNullOrEmpty(item.Mobile) ? false : true;
                        var Mobile = new Label
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            FontSize = 14,
                            Text = item.Mobile,
                            IsVisible = isVisibleContact
                        };

                        var Email = new Label
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            FontSize = 14,
                            Text = item.Email,
                            TextColor = (Color)Application.Current.Resources["MainColor"]
                        };
                        grid.Children.Add(image, 0, 0);
                        grid.Children.Add(stk, 1, 0);
                        stk.Children.Add(lbl);
                        stk.Children.Add(Mobile);
                        stk.Children.Add(Email);
                        frame.Content = grid;
                        stkCoOrdinatorDetail.Children.Add(coOrdinatorLbl);
                        stkCoOrdinatorDetail.Children.Add(frame);

                        i++;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure while fetching or building views is logged instead of rethrown;
                // views added before the failure stay on screen.
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                // Runs on success and failure alike, so the loading indicator never stays visible
                // after a load.
                Indicator.IsVisible = false;
            }
        }
        private async void Tapped(object sender, EventArgs e)
        {
            // Only frames created in LoadDataAsync carry this handler; if the BindingContext is
            // not a MeetingStatus, `as` yields null and no navigation happens.
            MeetingStatus item = ((Frame)sender).BindingContext as MeetingStatus;
            if (item != null)
            {
                await Navigation.PushAsync(new ReceivedRequestPage(item.StatusType));
            }
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SmsAndEmailList());
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Passes the Visibility value captured at the last load, not a freshly fetched one.
            await Navigation.PushAsync(new VisibiltySettingsPage(Visibility));
        }
        private async void MyScheduleTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MySchedulePage());
        }

        private async void BookmarkedDelegateListTapped(object sender, EventArgs e)
        {
            try
            {
                // The constructor argument true selects the bookmarked list and false selects the
                // full list; both pages use the same title. ConfigureAwait(false) is harmless here
                // because nothing follows the await.
                await Navigation.PushAsync(new DelegatesPage(true)
                {
                    Title = "Delegates List"
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private async void AllDelegateListTapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new DelegatesPage(false)
                {
                    Title = "Delegates List"
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        private async void Project_Opportunities_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProjectProposalsListPage()).ConfigureAwait(false);
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            try
            {
                // The indicator covers the download, and the finally block hides it whether the
                // download succeeds or throws.
                Indicator.IsVisible = true;

                await MySchedulePage.DownloadMySchedule();
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
    }
}
