/*
 * Chat settings page with four jobs: chat availability and media auto-download toggles saved to
 * the server, a live font-size slider, and wallpaper selection. The two toggle values are cached
 * in static nullable fields shared by every instance, so the server is asked only until both are
 * known. Handlers are attached only after the toggles get their starting state. Each save runs off
 * the UI thread and returns to it to update the cache, alert the user and hide the indicator.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GarviRo.Chat.Models;
using GarviRo.Helpers;
using FFImageLoading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatSettings : ContentPage
    {
        /// <summary>
        /// Null means not yet known; because the fields are static, a value learned or saved on one
        /// page instance is reused by the next.
        /// </summary>
        static public bool? IsAvailabeForChat, HideMedia;
        private readonly double DifferenceBetwwenTimeFontAndMessageFont;
        private readonly double FontSizeValue = 10;
        private readonly Slider SizeSlider;

        public ChatSettings()
        {
            InitializeComponent();
            FontSizeValue = (double)Application.Current.Resources["DynamicChatFont"];

            // The slider covers 10 to 25 and starts at the app's current chat font size.
            SizeSlider = new Slider(min: 10, max: 25, val: FontSizeValue)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            SizeSlider.ValueChanged += SliderValueChanged;
            SizeSlider.MinimumTrackColor = (Color)Application.Current.Resources["MainColor"];
            // The time font follows the message font at a fixed offset: a chat font of 14 and time
            // font of 11 give 3, so moving the slider to 20 sets the time font to 17.
            DifferenceBetwwenTimeFontAndMessageFont = FontSizeValue - (double)Application.Current.Resources["DynamicTimeFont"];
            FontSizeStack.Children.Insert(2, SizeSlider);
            LoadData();
        }

        void LoadData()
        {
            try
            {
                // Both values are cached, so the toggles are filled at once with no request.
                if (!(IsAvailabeForChat == null || HideMedia == null))
                {
                    LoadData(IsAvailabeForChat, HideMedia);
                    return;
                }

                Indicator.IsVisible = true;

                ApiCalls.GetAvailableforChat().ContinueWith((t) =>
                {
                    var availability = t.Result?.FirstOrDefault();
                    if (availability == null)
                    {
                        // A failed request still attaches the handlers, so a toggle saves the
                        // user's choice.
                        LoadData(IsAvailabeForChat, HideMedia);
                        return;
                    }
                    // A value already cached wins over the server's copy.
                    IsAvailabeForChat = IsAvailabeForChat ?? availability.IsAvailabeForChat;
                    // The server reports auto-download, so hiding media is its inverse.
                    HideMedia = (HideMedia ?? !availability.IsMediaAutoDownload);
                    LoadData(IsAvailabeForChat, HideMedia);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        void LoadData(bool? isAvailabeForChat, bool? hideMedia)
        {
            // Set before the handlers are attached, so filling in the starting state does not
            // trigger a save.
            toggleg.IsToggled = isAvailabeForChat == true;
            // The media toggle shows auto-download, so it is on when media is not hidden.
            mediaToggle.IsToggled = hideMedia == false;
            toggleg.Toggled += OnToggledg;
            mediaToggle.Toggled += MediaToggle_Toggled;
            Indicator.IsVisible = false;
        }


        private void MediaToggle_Toggled(object sender, ToggledEventArgs e)
        {
            // The cache is updated only once the server has saved the setting.
            SaveSetting(() => ApiCalls.AutoDownloadMedia(e.Value ? 1 : 0).Result, () => HideMedia = !e.Value);
        }

        void OnToggledg(object sender, ToggledEventArgs e)
        {
            // The server takes 1 for available and 0 for not; the cache is set only after a
            // successful save.
            SaveSetting(() => ApiCalls.ActiveForChat(e.Value ? 1 : 0).Result, () => IsAvailabeForChat = e.Value);
        }

        void SaveSetting(Func<bool> func, Action saved)
        {
            try
            {
                Indicator.IsVisible = true;
                // Task.Run keeps the blocking .Result off the UI thread. The continuation returns
                // to the UI context to update the cache, show the alert and hide the indicator.
                Task.Run(func).ContinueWith((serviceReponse) =>
                {
                    // On failure the cache keeps its previous value.
                    if (serviceReponse.Result)
                    {
                        saved();
                    }
                    AlertMessages.ShowAlert(serviceReponse.Result ? "Your settings has been updated successfully." : CommonUtilities.CommonData.commonData.CustomError);
                    Indicator.IsVisible = false;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
                // Only when the save could not be queued; otherwise the continuation hides it.
                Indicator.IsVisible = false;
            }
        }

        void SliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Writing the shared resources resizes chat text immediately, before anything is
            // persisted.
            Application.Current.Resources["DynamicChatFont"] = e.NewValue;
            Application.Current.Resources["DynamicTimeFont"] = e.NewValue - DifferenceBetwwenTimeFontAndMessageFont;
        }

        void DoneChanging(object sender, System.EventArgs e)
        {
            FontSizeFrame.IsVisible = false;
            // Values are stored only when the user finishes, as strings, with the time font
            // keeping the same offset.
            Settings.FontSizeForMessage = SizeSlider.Value.ToString();
            Settings.FontSizeForTime = (SizeSlider.Value - DifferenceBetwwenTimeFontAndMessageFont).ToString();
        }

        void OpenFontFrame(object sender, System.EventArgs e)
        {
            FontSizeFrame.IsVisible = true;
        }


        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // The options panel starts 150 units below its place and springs up into view.
            WallpaperOptions.TranslationY = 150;
            WallpaperOptions.IsVisible = true;
            WallpaperOptions.TranslateTo(x: 0, y: 0, easing: Easing.SpringIn, length: 400);
        }

        async void OpenGallery(object sender, System.EventArgs e)
        {
            try
            {
                var file = await GeneralMethods.OpenGallery();
                // Item1 holds the image bytes and Item2 its name; a cancelled pick leaves the
                // indicator untouched.
                if (file == null || file.Item1 == null)
                {
                    return;
                }

                Indicator.IsVisible = true;

                // Encoding a large image can be slow, so it runs off the UI thread.
                string base64String = await Task.Run(() => Convert.ToBase64String(file.Item1));

                await GetOrSetWallPaper(new SetWallpaperMessageCentre
                {
                    WallpaperName = file.Item2,
                    SetWallpaper = base64String
                });
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                HideTheOptions();
            }
        }

        /// <summary>
        /// With no argument the request carries null, used by SelectDefault to get the default
        /// wallpaper. Callers catch the exception thrown on an empty response.
        /// </summary>
        async Task GetOrSetWallPaper(SetWallpaperMessageCentre set = null)
        {
            var response = await ApiCalls.UploadBackGroundImage(set);
            if (response == null || response.Length == 0)
            {
                throw new Exception("Wallpaper Backgroud Image is empty");
            }

            var url = response[0].SetWallpaper;
            bool checkUrlValidity = Uri.TryCreate(url, UriKind.Absolute, out Uri _);
            // A response that is not an absolute URL leaves the current wallpaper and shows no
            // alert.
            if (checkUrlValidity)
            {
                // The old image is dropped from every cache level and the new one preloaded before
                // the setting points at it.
                await FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(Settings.BackgroundImage, FFImageLoading.Cache.CacheType.All, true);
                await FFImageLoading.ImageService.Instance.LoadUrl(url).PreloadAsync();
                Settings.BackgroundImage = url;
                await DisplayAlert("", "Wallpaper set.", "OK");
            }
        }


        async void SelectDefault(object sender, System.EventArgs e)
        {
            try
            {
                await GetOrSetWallPaper();
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                HideTheOptions();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Back closes the open wallpaper panel instead of leaving the page.
            if (WallpaperOptions.IsVisible)
            {
                HideTheOptions();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        void HideTheOptions()
        {
            Indicator.IsVisible = false;
            // Slides the panel down by its own height; the continuation may run off the UI thread,
            // so hiding is sent back to the main thread.
            WallpaperOptions.TranslateTo(x: 0, y: WallpaperOptions.Height, easing: Easing.SpringOut, length: 250).ContinueWith((t) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    WallpaperOptions.IsVisible = false;
                });
            });
        }
    }
}
