/*
 * Builds a profile screen entirely in code and fills it from a fetched profile object.
 * InitializeComponent lays out a header band, a photo straddling its first two rows, a name line,
 * a seven-row details grid and four framed text sections. Each of these is bound by property path
 * to a BindingContext that is not set yet. LoadDataAsync later fetches the profile and assigns it
 * as BindingContext, which resolves every binding at once, and shows a loading overlay meanwhile.
 * Colors and styles come from FindResource, which checks page resources before application
 * resources.
 */
using System;
using System.Threading.Tasks;
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.Models;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : BaseContentPage
    {
        /// <summary>
        /// Root layout with four rows (75, 25, auto, star) and three columns. The middle column is
        /// 100 wide, so the 100x100 photo frame sits centered across the first two rows.
        /// </summary>
        private Grid MainGrid;
        private Label designation;
        private Label DelegateType;
        private Label companyName;
        private Label address;
        private Label contactnumber;
        private Label fax;
        private Label email;
        private Label personalprofile;
        private Label companyProfile;
        private Label ObjectiveOfParticipation;
        private Label sectorofinterset;
        /// <summary>
        /// Overlay spanning all four rows and three columns; it is shown only while LoadDataAsync
        /// runs.
        /// </summary>
        private CustomActivityIndicator Indicator;

        public ProfilePage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Title = "Profile";

            designation = new Label();
            DelegateType = new Label();
            companyName = new Label();
            address = new Label();
            contactnumber = new Label();
            fax = new Label();
            email = new Label();
            personalprofile = new Label();
            companyProfile = new Label();
            ObjectiveOfParticipation = new Label();
            sectorofinterset = new Label();

            MainGrid = new Grid { RowSpacing = 0 };
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var headerBackground = new BoxView();
            Grid.SetRow(headerBackground, 0);
            Grid.SetColumn(headerBackground, 0);
            Grid.SetColumnSpan(headerBackground, 3);
            headerBackground.BackgroundColor = (Color)FindResource("MainColor");
            MainGrid.Children.Add(headerBackground);

            var headerSpacer = new BoxView();
            Grid.SetRow(headerSpacer, 1);
            Grid.SetColumn(headerSpacer, 0);
            Grid.SetColumnSpan(headerSpacer, 3);
            MainGrid.Children.Add(headerSpacer);

            var profileImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                ErrorPlaceholder = ImageSource.FromFile("Person.png"),
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LoadingPlaceholder = ImageSource.FromFile("Person.png"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            profileImage.SetBinding(CachedImage.SourceProperty, "ProfilePicture");

            var imageFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 3,
                HeightRequest = 100,
                WidthRequest = 100,
                Content = profileImage
            };
            Grid.SetRow(imageFrame, 0);
            Grid.SetRowSpan(imageFrame, 2);
            Grid.SetColumn(imageFrame, 1);
            MainGrid.Children.Add(imageFrame);

            var nameLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)FindResource("gray"),
                VerticalOptions = LayoutOptions.Center
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            Grid.SetRow(nameLabel, 2);
            Grid.SetColumn(nameLabel, 0);
            Grid.SetColumnSpan(nameLabel, 3);
            MainGrid.Children.Add(nameLabel);

            var detailsStack = new StackLayout { Padding = new Thickness(10, 20, 10, 10) };
            Grid.SetRow(detailsStack, 3);
            Grid.SetColumn(detailsStack, 0);
            Grid.SetColumnSpan(detailsStack, 3);

            var detailsGrid = new Grid { ColumnSpacing = 20, RowSpacing = 10 };
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            for (int row = 0; row < 7; row++)
            {
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            AddDetailRow(detailsGrid, 0, "Designation", designation, "IsDesignation", "Designation", true);
            AddDetailRow(detailsGrid, 1, "Delegate Type", DelegateType, "IsDelegateType", "DelegateType", true);
            AddDetailRow(detailsGrid, 2, "Company", companyName, "IsCompanyName", "CompanyName", true);
            AddDetailRow(detailsGrid, 3, "Address", address, "IsAddress", "Address", true);
            AddDetailRow(detailsGrid, 4, "Contact Number", contactnumber, "IsContactNo", "ContactNo", false);
            AddDetailRow(detailsGrid, 5, "Fax", fax, "IsFax", "Fax", true);
            AddDetailRow(detailsGrid, 6, "Email", email, "IsEmail", "Email", true);
            detailsStack.Children.Add(detailsGrid);

            detailsStack.Children.Add(new BoxView
            {
                BackgroundColor = Color.DarkGray,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            AddSection(detailsStack, "Description", personalprofile, "PersonalProfile");
            AddSection(detailsStack, "Company Profile", companyProfile, "CompanyProfile");
            AddSection(detailsStack, "Objective Of Participation", ObjectiveOfParticipation, "ObjectiveOfParticipation");
            AddSection(detailsStack, "Sector of interest", sectorofinterset, "SectorsofInterest");

            MainGrid.Children.Add(detailsStack);

            Indicator = new CustomActivityIndicator
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRowSpan(Indicator, 4);
            Grid.SetColumnSpan(Indicator, 3);
            MainGrid.Children.Add(Indicator);

            Content = new ScrollView { Content = MainGrid };
        }

        private void AddDetailRow(Grid detailsGrid, int row, string caption, Label valueLabel, string visibilityPath, string textPath, bool hideCaptionWithValue)
        {
            var captionLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = caption,
                TextColor = (Color)FindResource("gray")
            };
            // Every row except Contact Number passes true here, so only Contact Number's caption
            // stays visible when its value is hidden.
            if (hideCaptionWithValue)
            {
                // One-way binding to the value label's own IsVisible, which is itself bound to
                // visibilityPath further down.
                captionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", BindingMode.OneWay, source: valueLabel));
            }
            Grid.SetRow(captionLabel, row);
            Grid.SetColumn(captionLabel, 0);
            detailsGrid.Children.Add(captionLabel);

            valueLabel.FontAttributes = FontAttributes.Bold;
            valueLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            valueLabel.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            valueLabel.SetBinding(Label.TextProperty, textPath);
            valueLabel.TextColor = Color.Black;
            Grid.SetRow(valueLabel, row);
            Grid.SetColumn(valueLabel, 1);
            detailsGrid.Children.Add(valueLabel);
        }

        private void AddSection(StackLayout container, string caption, Label contentLabel, string textPath)
        {
            var captionLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = caption,
                TextColor = (Color)FindResource("gray")
            };
            // The caption and the frame both follow the content label's IsVisible, so hiding the
            // label hides the whole section.
            captionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", BindingMode.OneWay, source: contentLabel));
            container.Children.Add(captionLabel);

            var sectionFrame = new Frame
            {
                Padding = new Thickness(10),
                BorderColor = Color.LightGray,
                CornerRadius = 5,
                HasShadow = false
            };
            sectionFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", BindingMode.OneWay, source: contentLabel));

            contentLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            contentLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            contentLabel.Style = (Style)FindResource("LabelIsVisibleBehaviorStyle");
            contentLabel.SetBinding(Label.TextProperty, textPath);
            contentLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            sectionFrame.Content = contentLabel;
            container.Children.Add(sectionFrame);
        }

        /// <summary>
        /// The signed-in user's profile; the page binds to it.
        /// </summary>
        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
                var profileDetails = await ApiCalls.GetProfileDetails();
                // A null result leaves the previous BindingContext in place, so the page keeps
                // whatever it showed before.
                if (profileDetails != null)
                {
                    BindingContext = profileDetails;
                }
            }
            catch (Exception e)
            {
                // Failures are reported through TrackError and not rethrown, so the page stays as
                // it was.
                e.TrackError();
            }
            finally
            {
                // Runs after success, a null result and failure alike, so the overlay is always
                // hidden again.
                Indicator.IsVisible = false;
            }
        }

        private object FindResource(string key)
        {
            object value;
            // Page-level resources win, and Application.Current resources are the fallback for
            // keys the page does not define.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
