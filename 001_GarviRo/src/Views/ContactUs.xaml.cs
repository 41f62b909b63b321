/*
 * Shows contact information for the current event. Each time the page appears it fetches the
 * contact details for `CommonData.EventId`, binds them to `DetailGrid`, and builds one tappable
 * card per member in `MainStack`. Tapping a card shows `popup` bound to that member, and the
 * popup's email and phone labels open mail or the dialer before hiding it. The fixed detail labels
 * dial, email or open links from the same loaded object. `contactUsDetails` is the state these
 * methods share, so `BindGrid` has to run only after a successful load has assigned it.
 */
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static GarviRo.CommonUtilities.CommonData;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactUs : BaseContentPage
	{
        /// <summary>
        /// Captured once in the constructor and read by `BindGrid` to pick the card height.
        /// </summary>
        string DevicePlatform;
        /// <summary>
        /// Replaced on every successful load. A failed or null fetch keeps the previous value.
        /// </summary>
        ContactUsDetails contactUsDetails;
        public ContactUs ()
		{
			InitializeComponent ();
            image.Source= ImageSource.FromUri(new Uri("http://api.example/Images/TopBandLogo/logo.png"));
            DevicePlatform = Device.RuntimePlatform;
        }

        /// <summary>
        /// Until the first load succeeds contactUsDetails is null, so taps on the detail labels
        /// before then open nothing.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            GeneralMethods.DialPhoneNumber(contactUsDetails?.Mobile);
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
        }

        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            GeneralMethods.DialPhoneNumber(contactUsDetails?.Phone);
        }

        private void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            GeneralMethods.OpenMailToSend(contactUsDetails?.Email);
        }

        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            GeneralMethods.OpenLink(contactUsDetails?.FacebookURL);
        }

        private void TapGestureRecognizer_Tapped_5(object sender, EventArgs e)
        {
            GeneralMethods.OpenLink(contactUsDetails?.LinkedINURL);
        }

        private void TapGestureRecognizer_Tapped_6(object sender, EventArgs e)
        {
            GeneralMethods.OpenLink(contactUsDetails?.TwitterURL);
        }

        private void TapGestureRecognizer_Tapped_7(object sender, EventArgs e)
        {
            GeneralMethods.OpenLink(contactUsDetails?.YoutubeURL);
        }

        public void BindGrid()
        {
            // Assumes `contactUsDetails` and its `MemberDetails` are set. `LoadDataAsync` only
            // calls this after assigning a non-null result.
            int memberCount = contactUsDetails.MemberDetails.Count();
            int rowHeight;
            if (DevicePlatform == "iOS")
            {
                  rowHeight = 28;
            }
            else { rowHeight = 25;}
            

            // The height is the per-row value times the member count. For example, 4 members give
            // 4*28 = 112 on iOS and 4*25 = 100 on other platforms.
            BackImg.HeightRequest = rowHeight*memberCount;

            // Every appearance reloads the data, so the old cards are cleared first to avoid
            // duplicates.
            MainStack.Children.Clear();
            for (int i = 0; i < memberCount; i++)
            {
                var dynamicGrid = new Grid() { Padding = 10, BackgroundColor = Color.White };

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // The handler reads the member from the tapped `Grid` at tap time rather than
                // capturing `i`. If the `BindingContext` is not a `ContsctUsMemberDetail`, the
                // popup stays hidden.
                tapGestureRecognizer.Tapped += (sender, e) =>
                {
                    // The member is the BindingContext of the Grid.
                    var parent = (sender as Grid);
                    ContsctUsMemberDetail memberDetail = parent.BindingContext as ContsctUsMemberDetail;

                    if (memberDetail != null)
                    {
                        popup.IsVisible = true;
                        popup.BindingContext = memberDetail;
                    }
                };
                dynamicGrid.GestureRecognizers.Add(tapGestureRecognizer);

                dynamicGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                dynamicGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // The fixed width of 65 matches the `WidthRequest` of the image frame placed in
                // this column.
                dynamicGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 65 });
                dynamicGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


                // `Person.png` is shown both while the member image loads and when it fails.
                var image1 = new CustomRenderers.CachedImage
                {
                    Source = contactUsDetails.MemberDetails[i].Image,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ErrorPlaceholder = "Person.png",
                    
                    LoadingPlaceholder= "Person.png"
                };

                var frmImage = new Frame() { HasShadow = false, WidthRequest = 65,HeightRequest=70, Padding = 0, CornerRadius = 8, Content = image1 };

                var stakImg = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.Start, Orientation = StackOrientation.Vertical, Margin = new Thickness(10, 0, 0, 0) };

                var label = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), Style = Resources["HeaderLabelKey"] as Style };
                var label1 = new Label { Style = Resources["SubLabelKey"] as Style, FontAttributes = FontAttributes.Bold };
                var labelphone = new Label { Style = Resources["SubLabelKey"] as Style };
                var labelemail = new Label { Style = Resources["SubLabelKey"] as Style };
                var labelcontact = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End, TextColor = Color.Black };

                // These bindings name properties on the member object. They resolve once the
                // card's `BindingContext` is assigned below. `IsPhone` and `IsEmail` control
                // whether the phone and email lines are shown.
                label.SetBinding(Label.TextProperty, "Name");
                label1.SetBinding(Label.TextProperty, "Designation");
                labelphone.SetBinding(Label.TextProperty, "Phone");
                labelemail.SetBinding(Label.TextProperty, "Email");
                labelphone.SetBinding(Label.IsVisibleProperty, "IsPhone");
                labelemail.SetBinding(Label.IsVisibleProperty, "IsEmail");
                labelcontact.SetBinding(Label.TextProperty, "ContactFrom");


                stakImg.Children.Add(label);
                stakImg.Children.Add(label1);
                stakImg.Children.Add(labelphone);
                stakImg.Children.Add(labelemail);
                stakImg.Children.Add(labelcontact);

                // The image goes in column 0 and the text stack in column 1, both in row 0.
                dynamicGrid.Children.Add(frmImage, 0, 0);
                dynamicGrid.Children.Add(stakImg, 1, 0);

                MainStack.Children.Add(dynamicGrid);
                // Assigning the context after the child labels are added still updates their
                // bindings, and the tap handler reads this same object.
                dynamicGrid.BindingContext = contactUsDetails.MemberDetails[i];
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsFirstTime = true;
            // The call is not awaited, so the page appears before the data arrives.
            // `LoadDataAsync` catches its own exceptions.
            LoadDataAsync();
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;

                // The event id comes from the shared `CommonData` state, so this page shows
                // contacts for whichever event is current.
                var myRequestData = await ApiCalls.GetContactData(GarviRo.CommonUtilities.CommonData.EventId);
                // A null response leaves the earlier details and cards on screen unchanged.
                if (myRequestData != null)
                {
                    contactUsDetails = myRequestData;
                    DetailGrid.BindingContext = myRequestData;
                    BindGrid();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the fetch and from `BindGrid` both end up here. The page then
                // keeps whatever it showed before.
                AppCenterMethods.TrackError(ex,"LoadDataAsync");
            }
            finally
            {
                // Runs on success, null and failure alike, so the indicator never stays visible.
                Indicator.IsVisible = false;
            }
        }

        private void TapGestureRecognizer_Tapped_9(object sender, EventArgs e)
        {
            // The sender is the popup label that was tapped. Empty text does nothing and leaves
            // the popup open.
            var lblEmail = sender as Label;
            if (!string.IsNullOrEmpty(lblEmail.Text))
            {
                GeneralMethods.OpenMailToSend(lblEmail.Text);
                popup.IsVisible = false;
            }
        }

        private void TapGestureRecognizer_Tapped_10(object sender, EventArgs e)
        {
            // Same pattern as the email label: the dialer opens only when the popup's phone label
            // has text, and only then does the popup close.
            var lblPhone = sender as Label;
            if (!string.IsNullOrEmpty(lblPhone.Text))
            {
                GeneralMethods.DialPhoneNumber(lblPhone.Text);
                popup.IsVisible = false;
            }
               
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Closes the popup without dialing or emailing.
            popup.IsVisible = false;
        }

        private void TapGestureRecognizer_TappedLink(object sender, EventArgs e)
        {
            // Opens a fixed site address and does not depend on the loaded details.
            GeneralMethods.OpenLink("http://www.eventhost.example/");
        }
    }
}
