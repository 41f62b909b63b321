/*
 * Loads the event's sponsor list, builds one card per category into MainStack, and rotates the
 * logos of each category that has two or more images on a single shared timer. LoadDataAsync
 * fetches the list, binds it and then starts the timer. OnAppearing starts the timer again when
 * the page returns. OnDisappearing only clears isSliding, so the running timer callback stops
 * itself on its next tick. slideRun numbers each start so that only the newest timer keeps
 * running, and each SponsorSlide holds one logo view and steps through its sources in a loop.
 */
using GarviRo.BusinessLogic;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    /// <summary>
    /// Sponsors (MenuItemType.Sponsers): one card per sponsor category on the category's
    /// background image. Each card shows one sponsor logo at a time and moves to the next every
    /// SlidTime seconds while the page is visible.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sponsorship : BaseContentPage
    {
        /// <summary>
        /// Null until a load returns SponsorDetails; StartSlides returns early while it is null.
        /// </summary>
        SponsorList sponsorList;
        /// <summary>
        /// Holds only the categories with two or more logos, and BindSponsors rebuilds it together
        /// with the cards.
        /// </summary>
        readonly List<SponsorSlide> slides = new List<SponsorSlide>();
        /// <summary>
        /// True from a timer start until the page disappears, so OnAppearing cannot start a second
        /// timer while one runs.
        /// </summary>
        bool isSliding;
        /// <summary>
        /// Example: the page disappears while run 1 waits, then reappears, so StartSlides makes run
        /// 2; run 1's next tick sees 1 != 2 and ends, even though isSliding is true again.
        /// </summary>
        int slideRun;

        public Sponsorship()
        {
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
                // A null result, or one without SponsorDetails, leaves the previous list and cards
                // as they were.
                var result = await ApiCalls.GetSponsorList(CommonData.EventId);
                if (result?.SponsorDetails != null)
                {
                    sponsorList = result;
                    BindSponsors();
                    // If OnAppearing ran before the list arrived, its StartSlides call returned
                    // early, so the timer is started here once there is data.
                    StartSlides();
                }
            }
            catch (Exception e)
            {
                e.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            StartSlides();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isSliding = false;
        }

        private void BindSponsors()
        {
            // Clearing both lists keeps a second bind from doubling the cards or leaving slides
            // that point at logos no longer shown.
            MainStack.Children.Clear();
            slides.Clear();
            foreach (var category in sponsorList.SponsorDetails)
            {
                // Row 0 sizes to the category label and row 1 takes the rest for the logo; the
                // background spans both rows.
                var card = new Grid { HeightRequest = 200, RowSpacing = 0 };
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var background = new FFImageLoading.Forms.CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    Source = category.BackgroundImages
                };
                Grid.SetRowSpan(background, 2);
                card.Children.Add(background);

                var categoryLabel = new Label
                {
                    Padding = new Thickness(10),
                    BackgroundColor = (Color)Application.Current.Resources["MainColor"],
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = category.SponsorCategories,
                    TextColor = Color.White
                };
                card.Children.Add(categoryLabel, 0, 0);

                // Null and empty entries are dropped, and a null list becomes empty, which leaves
                // the logo's source null.
                var sources = category.SponsorImages?.Where(x => !string.IsNullOrEmpty(x)).ToList() ?? new List<string>();
                var logo = new FFImageLoading.Forms.CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 120,
                    Margin = new Thickness(20),
                    ErrorPlaceholder = "loadingG.gif",
                    LoadingPlaceholder = "loadingG.gif",
                    Source = sources.FirstOrDefault()
                };
                card.Children.Add(logo, 0, 1);
                // A card with one logo or none has nothing to rotate, so it gets no slide.
                if (sources.Count > 1)
                {
                    slides.Add(new SponsorSlide(logo, sources));
                }

                MainStack.Children.Add(new Frame { Padding = 0, CornerRadius = 5, HasShadow = false, IsClippedToBounds = true, Content = card });
            }
        }

        /// <summary>
        /// One timer for all cards; a newer run (after the page reappears) ends the older one.
        /// </summary>
        private void StartSlides()
        {
            // Returns when a timer already runs, when there is no data, when SlidTime is zero or
            // negative, or when no card has two or more logos.
            if (isSliding || sponsorList == null || sponsorList.SlidTime <= 0 || slides.Count == 0)
                return;
            isSliding = true;
            var run = ++slideRun;
            Device.StartTimer(TimeSpan.FromSeconds(sponsorList.SlidTime), () =>
            {
                // Returning false ends Device.StartTimer's repetition; returning true schedules
                // the next tick.
                if (!isSliding || run != slideRun)
                    return false;
                foreach (var slide in slides)
                {
                    slide.Next();
                }
                return true;
            });
        }

        private class SponsorSlide
        {
            readonly FFImageLoading.Forms.CachedImage image;
            readonly List<string> sources;
            int index;

            public SponsorSlide(FFImageLoading.Forms.CachedImage image, List<string> sources)
            {
                this.image = image;
                this.sources = sources;
            }

            public void Next()
            {
                // index starts at 0, the logo shown first, so the first tick shows the second.
                // With 3 sources it goes 1, 2, 0. Count is at least 2 by the check in
                // BindSponsors.
                index = (index + 1) % sources.Count;
                image.Source = sources[index];
            }
        }
    }
}
