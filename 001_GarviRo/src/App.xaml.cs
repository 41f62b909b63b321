/*
 * Sets up the application: it builds the shared resource dictionary of font sizes, colors and
 * styles, runs a series of service initializers, and gives the splash page the background init
 * task together with a progress reporter. Resources are built before the splash page is created,
 * so the page can use them from its first render. Sleep and resume are passed on to any listeners
 * through a static event.
 */
using GarviRo.CommonUtilities;
using GarviRo.CustomRenderers;
using GarviRo.Helpers;
using GarviRo.Helpers.ExtraHelpers;
using GarviRo.Views;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GarviRo
{
    public partial class App : Application
    {
        public const string MessageReceived = nameof(MessageReceived);

        public static event EventHandler<bool> OnResumeChanged;

        public App(IDictionary<string, string> notificationParamaters = null)
        {
            InitializeComponent();
            // Init() runs before the splash page is constructed, so all services are set up and
            // GeneralMethods.Init has already started when the page receives its task.
            MainPage = new SplashScreenPage(Init(), notificationParamaters);
            GeneralMethods.SetAppWidthWithProperty(MainPage);
        }

        private (System.Threading.Tasks.Task task, Progress<string> progress) Init()
        {
            CommonData.CreateCommonDataInstance();
            NewClient.Init();
            InternetConnectivity.Init();
            AppCenterMethods.Init();
            new GeneralAPIs().SetDefaultFontSize();

            GeneralAPIs.FuntionToCallWhenUserLoggedIn(() =>
            {
                // Device registration and the chat wallpaper lookup run off the calling thread and
                // are discarded, so a slow or failing call never blocks sign-in.
                _ = System.Threading.Tasks.Task.Run(() =>
                  {
                      GeneralAPIs api = new GeneralAPIs();
                      api.InsertDeviceDetail();
                      api.GetDefaultImage();
                  });
                return;
            }, GeneralAPIs.ActionType.Run);
            // The same Progress instance goes to GeneralMethods.Init and is returned, so the
            // splash page can observe status strings that method reports.
            Progress<string> progress = new Progress<string>();
            var initTask = GeneralMethods.Init(progress);
            return (initTask, progress);
        }

        public static double Width { get; set; } = 390;

        /// <summary>
        /// Setters using DynamicResource follow later replacements of keys such as MainColor or
        /// DynamicChatFont. Setters reading resources["..."] copy the value once, so replacing
        /// "lightgray" later leaves them unchanged.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            resources.Add("font10", 10d);
            resources.Add("font11", 11d);
            resources.Add("font12", 12d);
            resources.Add("font13", 13d);
            resources.Add("font14", 14d);
            resources.Add("font15", 15d);
            resources.Add("font16", 16d);
            resources.Add("font18", 18d);
            resources.Add("font20", 20d);
            resources.Add("font25", 25d);
            resources.Add("font30", 30d);
            resources.Add("DynamicChatFont", 14d);
            resources.Add("DynamicTimeFont", 14d);

            resources.Add("MainColor", Color.FromRgb(0, 128, 255));
            resources.Add("MediumMainColor", Color.FromRgb(128, 191, 255));
            resources.Add("LightMainColor", Color.FromRgb(179, 217, 255));
            resources.Add("white", Color.FromRgb(255, 255, 255));
            resources.Add("VeryDaryGray", Color.FromRgb(77, 77, 77));
            resources.Add("darkGray", Color.FromRgb(102, 102, 102));
            resources.Add("whiteSmoke", Color.FromRgb(245, 245, 245));
            resources.Add("black", Color.FromRgb(39, 39, 39));
            resources.Add("blackgray", Color.FromRgb(0, 0, 0));
            resources.Add("gray", Color.FromRgb(115, 115, 115));
            resources.Add("lightgray", Color.FromRgb(194, 195, 201));
            resources.Add("VeryLightGray", Color.FromRgb(228, 228, 231));
            resources.Add("mediumgray", Color.FromRgb(119, 119, 119));
            resources.Add("pagebackground", Color.FromRgb(236, 239, 244));
            resources.Add("myevent_group_bg", Color.FromRgb(246, 246, 246));
            resources.Add("PaleYellow", Color.FromRgb(255, 255, 204));
            resources.Add("TransBlack", Color.FromRgba(0, 0, 0, 200));
            resources.Add("WebRed", Color.FromRgb(208, 11, 36));
            resources.Add("TitleColor", Color.FromRgb(230, 92, 0));
            resources.Add("ButtonColor", Color.FromRgb(255, 255, 255));
            resources.Add("ButtonTextColor", Color.FromRgb(255, 255, 255));
            resources.Add("LandingBannerColor", Color.FromRgb(255, 255, 255));
            resources.Add("LandingTextColor", Color.FromRgb(0, 128, 255));
            resources.Add("LandingBackGroundColor", Color.FromRgb(255, 255, 255));
            resources.Add("BackgroundGray", Color.FromRgb(238, 238, 238));

            var baseButtonStyle = new Style(typeof(Button));
            baseButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("ButtonColor") });
            baseButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("ButtonTextColor") });
            resources.Add("BaseButtonStyle", baseButtonStyle);

            var buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("ButtonColor") });
            buttonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("ButtonTextColor") });
            resources.Add(buttonStyle);

            var navigationPageStyle = new Style(typeof(NavigationPage));
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = new DynamicResource("MainColor") });
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarTextColorProperty, Value = Color.White });
            resources.Add(navigationPageStyle);

            var searchBarStyle = new Style(typeof(Xamarin.Forms.SearchBar));
            searchBarStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = resources["lightgray"] });
            searchBarStyle.Setters.Add(new Setter { Property = Xamarin.Forms.SearchBar.TextColorProperty, Value = resources["MainColor"] });
            searchBarStyle.Setters.Add(new Setter { Property = Xamarin.Forms.SearchBar.PlaceholderProperty, Value = "Search" });
            resources.Add(searchBarStyle);

            var titleStyle = new Style(typeof(Label));
            titleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["TitleColor"] });
            resources.Add("TitleStyle", titleStyle);

            var greyDescription = new Style(typeof(Label));
            greyDescription.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font13"] });
            greyDescription.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["darkGray"] });
            resources.Add("greycolor_description", greyDescription);

            var drawerItemLabel = new Style(typeof(Label));
            drawerItemLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["white"] });
            drawerItemLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.RuntimePlatform == Device.iOS ? 20d : 18d });
            resources.Add("drawerItemLabel", drawerItemLabel);

            var itemLabel = new Style(typeof(Label));
            itemLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font16"] });
            itemLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["gray"] });
            resources.Add("itemLabel", itemLabel);

            var noRecordListView = new Style(typeof(ListView));
            noRecordListView.Setters.Add(new Setter { Property = ListViewNoRecordBehaviour.AttachBehaviorProperty, Value = "No Records Found" });
            noRecordListView.Setters.Add(new Setter { Property = ListView.SeparatorVisibilityProperty, Value = SeparatorVisibility.None });
            resources.Add("NoRecordListView", noRecordListView);

            var dashBoardLabelHeading = new Style(typeof(Label));
            dashBoardLabelHeading.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font18"] });
            dashBoardLabelHeading.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["white"] });
            dashBoardLabelHeading.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("dashBoardLabelHeading", dashBoardLabelHeading);

            var placeholderLabel = new Style(typeof(Label));
            placeholderLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font16"] });
            placeholderLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["lightgray"] });
            placeholderLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
            placeholderLabel.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            placeholderLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            placeholderLabel.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(15, 0, 0, 0) });
            resources.Add("Placeholder_Label", placeholderLabel);

            var editorText = new Style(typeof(Editor));
            editorText.Setters.Add(new Setter { Property = Editor.FontSizeProperty, Value = resources["font16"] });
            editorText.Setters.Add(new Setter { Property = Editor.TextColorProperty, Value = resources["black"] });
            resources.Add("editor_text", editorText);

            var dashBoardLabel = new Style(typeof(Label));
            dashBoardLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font16"] });
            dashBoardLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            dashBoardLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            dashBoardLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("dashBoardLabel", dashBoardLabel);

            var aboutTitle = new Style(typeof(Label));
            aboutTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font16"] });
            aboutTitle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["black"] });
            aboutTitle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("aboutTitle", aboutTitle);

            var bannerLabelHeading = new Style(typeof(Label));
            bannerLabelHeading.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["white"] });
            bannerLabelHeading.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font25"] });
            bannerLabelHeading.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("bannerLabelHeading", bannerLabelHeading);

            var chatTimeLabel = new Style(typeof(Label));
            chatTimeLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new DynamicResource("DynamicTimeFont") });
            chatTimeLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            chatTimeLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });
            resources.Add("ChatTimeLabel", chatTimeLabel);

            var tradeMastersign = new Style(typeof(Label));
            tradeMastersign.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font14"] });
            tradeMastersign.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["MainColor"] });
            resources.Add("tradeMastersign", tradeMastersign);

            var textProfile = new Style(typeof(Label));
            textProfile.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font10"] });
            textProfile.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["white"] });
            resources.Add("textprofile", textProfile);

            var detailTitle2 = new Style(typeof(Label));
            detailTitle2.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font14"] });
            detailTitle2.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["black"] });
            resources.Add("detailTitle2", detailTitle2);

            var sideHeading = new Style(typeof(Label));
            sideHeading.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font18"] });
            sideHeading.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["black"] });
            sideHeading.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("side_heading", sideHeading);

            var itemTitleLabel = new Style(typeof(Label));
            itemTitleLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font18"] });
            itemTitleLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            itemTitleLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand });
            itemTitleLabel.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(15, 0, 0, 0) });
            resources.Add("itemTitleLabel", itemTitleLabel);

            var listFont = new Style(typeof(Label));
            listFont.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["blackgray"] });
            listFont.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.RuntimePlatform == Device.iOS ? 18d : 16d });
            resources.Add("ListFont", listFont);

            var itemLabelValue = new Style(typeof(Label));
            itemLabelValue.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font16"] });
            itemLabelValue.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["blackgray"] });
            resources.Add("itemLabelvalue", itemLabelValue);

            var join = new Style(typeof(Label));
            join.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font14"] });
            join.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["MainColor"] });
            resources.Add("Join", join);

            var roundedButton = new Style(typeof(Button));
            roundedButton.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = resources["font15"] });
            roundedButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("ButtonTextColor") });
            roundedButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("MainColor") });
            roundedButton.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 90d });
            roundedButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            resources.Add("IOSRoudedButton", roundedButton);

            var entryText = new Style(typeof(Entry));
            entryText.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = resources["font18"] });
            entryText.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = resources["black"] });
            entryText.Setters.Add(new Setter { Property = Entry.PlaceholderColorProperty, Value = resources["darkGray"] });
            resources.Add("entry_text", entryText);

            var chatLabel = new Style(typeof(Label));
            chatLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new DynamicResource("DynamicChatFont") });
            chatLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            chatLabel.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap });
            chatLabel.Setters.Add(new Setter { Property = LabelIsVisibleBehavior.AttachBehaviorProperty, Value = LabelIsVisibleBehavior.Mode.OneTime });
            resources.Add("ChatLabel", chatLabel);

            var masterLabelHeading = new Style(typeof(Label)) { BasedOn = (Style)resources["bannerLabelHeading"] };
            masterLabelHeading.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font14"] });
            masterLabelHeading.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("masterLabelHeading", masterLabelHeading);

            var cachedImageStyle = new Style(typeof(FFImageLoading.Forms.CachedImage));
            cachedImageStyle.Setters.Add(new Setter { Property = FFImageLoading.Forms.CachedImage.CacheTypeProperty, Value = (CacheType?)CacheType.All });
            cachedImageStyle.Setters.Add(new Setter { Property = FFImageLoading.Forms.CachedImage.FadeAnimationEnabledProperty, Value = (bool?)false });
            cachedImageStyle.Setters.Add(new Setter { Property = FFImageLoading.Forms.CachedImage.FadeAnimationForCachedImagesProperty, Value = (bool?)false });
            cachedImageStyle.Setters.Add(new Setter { Property = FFImageLoading.Forms.CachedImage.DownsampleToViewSizeProperty, Value = true });
            resources.Add(cachedImageStyle);

            var storageImageStyle = new Style(typeof(StorageImage));
            storageImageStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
            storageImageStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d });
            resources.Add(storageImageStyle);

            var frameStyle = new Style(typeof(Frame));
            frameStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            resources.Add(frameStyle);

            var visibleOneTime = new Style(typeof(Label));
            visibleOneTime.Setters.Add(new Setter { Property = LabelIsVisibleBehavior.AttachBehaviorProperty, Value = LabelIsVisibleBehavior.Mode.OneTime });
            resources.Add("LabelIsVisibleBehaviorStyleOneTime", visibleOneTime);

            var visibleAlways = new Style(typeof(Label));
            visibleAlways.Setters.Add(new Setter { Property = LabelIsVisibleBehavior.AttachBehaviorProperty, Value = LabelIsVisibleBehavior.Mode.True });
            resources.Add("LabelIsVisibleBehaviorStyle", visibleAlways);

            var itemLabelSubheading = new Style(typeof(Label));
            itemLabelSubheading.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font14"] });
            itemLabelSubheading.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["darkGray"] });
            resources.Add("itemLabelsubheading", itemLabelSubheading);

            var searchTitles = new Style(typeof(Label));
            searchTitles.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font16"] });
            searchTitles.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["black"] });
            resources.Add("searchtitiles", searchTitles);

            var searchButtonText = new Style(typeof(Label));
            searchButtonText.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font16"] });
            searchButtonText.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["white"] });
            searchButtonText.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("searchbuttest", searchButtonText);

            var searchStack = new Style(typeof(StackLayout));
            searchStack.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("MainColor") });
            searchStack.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            resources.Add("searchStack", searchStack);

            var boxViewForCommunity = new Style(typeof(BoxView));
            boxViewForCommunity.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = resources["lightgray"] });
            resources.Add("boxviewforcommunity", boxViewForCommunity);

            var boxViewForAllDetailPages = new Style(typeof(BoxView));
            boxViewForAllDetailPages.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = resources["lightgray"] });
            boxViewForAllDetailPages.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d });
            resources.Add("boxviewforalldetailpages", boxViewForAllDetailPages);

            var eventTitle = new Style(typeof(Label));
            eventTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font18"] });
            eventTitle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["white"] });
            eventTitle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("event_title", eventTitle);

            var membersDesignation = new Style(typeof(Label));
            membersDesignation.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font14"] });
            membersDesignation.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["darkGray"] });
            resources.Add("membersdesignation", membersDesignation);

            var postTextStyle = new Style(typeof(Label));
            postTextStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font15"] });
            postTextStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["black"] });
            resources.Add("PostTextstyle", postTextStyle);

            var otherDetails = new Style(typeof(Label));
            otherDetails.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font13"] });
            otherDetails.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["darkGray"] });
            resources.Add("OtherDetails", otherDetails);

            var personName = new Style(typeof(Label));
            personName.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font15"] });
            personName.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["black"] });
            personName.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("PersonName", personName);

            var postedOnStyle = new Style(typeof(Label));
            postedOnStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font12"] });
            postedOnStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["gray"] });
            resources.Add("PostedOnStyle", postedOnStyle);

            var comment = new Style(typeof(Label));
            comment.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = resources["font14"] });
            comment.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["black"] });
            resources.Add("Comment", comment);

            Resources = resources;
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // Listeners receive false on sleep and true on resume.
            OnResumeChanged?.Invoke(this, false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            OnResumeChanged?.Invoke(this, true);
        }
    }
}
