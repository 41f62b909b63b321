/*
 * Provides the shared helpers of a Xamarin.Forms app: startup work (auto-login, asset download,
 * server-driven colors), checks on resume for a newer app version or changed assets, "no records"
 * placeholders for list views, permission-gated file, gallery, camera and download access,
 * location lookup, notification routing, and small string, dictionary and UI extensions. Init
 * starts the version check, subscribes the asset check to App.OnResumeChanged, and runs login,
 * asset download and style loading together. The version and asset checks each remove and re-add
 * their own resume subscription, and the asset check shares one in-flight download through a
 * static task. Work done on background tasks hands its UI changes to the main thread with
 * Device.BeginInvokeOnMainThread.
 */
using GarviRo.BusinessLogic;
using GarviRo.Chat.Models;
using GarviRo.Chat.Views;
using GarviRo.CommonUtilities;
using GarviRo.CustomRenderers;
using GarviRo.CustomRenderers.CustomCheckBox;
using GarviRo.CustomRenderers.CustomRadioButtonSample.Helper;
using GarviRo.Interfaces;
using GarviRo.LiveCast.Views;
using GarviRo.LiveWall;
using GarviRo.Models;
using GarviRo.Views;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Map = Xamarin.Essentials.Map;

namespace GarviRo.Helpers
{
    public static class GeneralMethods
    {
        /// <summary>
        /// Alert text shown by PermissionChecker when storage access is refused in the attachment
        /// and gallery pickers.
        /// </summary>
        private const string StoragePermission = "Storage permission is required to access files";
        /// <summary>
        /// Last asset-check task started. DownloadAssestMethod hands this same task back while it
        /// is still running, so the startup call and resume calls share one check instead of
        /// starting a second download.
        /// </summary>
        private static Task DownloadAssestMethodTask;
        #region Internet Connection Handler
        public static bool IsNetworkConnected => InternetConnectivity.IsNetworkConnected;
        #endregion
        /// <summary>
        /// Passing true to SetupAppVersionCheck runs the version check at once; that check is not
        /// awaited and is not part of the returned task. The returned task completes when
        /// auto-login, the asset download and style loading have all finished, and it faults if any
        /// of them faults.
        /// </summary>
        public static Task Init(Progress<string> progress)
        {
            SetupAppVersionCheck(null, true);
            // Only later resumes go through this handler; the first asset download is started
            // directly in the WhenAll below.
            App.OnResumeChanged += SetupAssetCheck;
            // Given as a lambda, so the folder name is read each time it is needed rather than
            // captured now.
            ImagesExtensions.GetFolderName = () => CommonData.AssestFolderFullName;
            var autoLoginTask = LoginHelper.AutoLogIn();
            return Task.WhenAll(autoLoginTask, DownloadAssestMethod(progress), SetupStyles());
        }
        #region styles
        /// <summary>
        /// Null or empty input returns defaultColor; any other string is passed to Color.FromHex
        /// unchanged.
        /// </summary>
        public static Color TryConvertFromHex(this string hex, Color defaultColor)
        {
            if (string.IsNullOrEmpty(hex))
                return defaultColor;
            return Color.FromHex(hex);
        }
        /// <summary>
        /// Fetches the custom styles with a blocking call on a thread-pool thread, then replaces
        /// the matching application-resource colors on the main thread. A null response leaves
        /// every default color in place.
        /// </summary>
        private static Task SetupStyles()
        {
            return Task.Run(() =>
            {
                var cutomsStyles = ApiCalls.GetCustomStyles(CommonData.EventId);
                if (cutomsStyles == null)
                    return;
                // Application resources feed the UI, so they are changed on the main thread rather
                // than on the pool thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Each key keeps its current value when the server sent an empty color.
                    // Example: MainColor "" keeps the XAML default, while "#FF0000" replaces it
                    // with red.
                    ModifyStyles("MainColor", (old) => string.IsNullOrEmpty(cutomsStyles.MainColor) ? old : Color.FromHex(cutomsStyles.MainColor));
                    ModifyStyles("TitleColor", (old) => string.IsNullOrEmpty(cutomsStyles.TitleColor) ? old : Color.FromHex(cutomsStyles.TitleColor));
                    ModifyStyles("ButtonColor", (old) => string.IsNullOrEmpty(cutomsStyles.ButtonColor) ? old : Color.FromHex(cutomsStyles.ButtonColor));
                    ModifyStyles("ButtonTextColor", (old) => string.IsNullOrEmpty(cutomsStyles.ButtonTextColor) ? old : Color.FromHex(cutomsStyles.ButtonTextColor));

                    ModifyStyles("MediumMainColor", (old) => string.IsNullOrEmpty(cutomsStyles.MediumMainColor) ? old : Color.FromHex(cutomsStyles.MediumMainColor));
                    ModifyStyles("LightMainColor", (old) => string.IsNullOrEmpty(cutomsStyles.LightMainColor) ? old : Color.FromHex(cutomsStyles.LightMainColor));

                    // Resource keys are fixed names that do not always match the model's property
                    // names; here LandingPageTextColor feeds the key "LandingTextColor".
                    ModifyStyles("LandingTextColor", (old) => string.IsNullOrEmpty(cutomsStyles.LandingPageTextColor) ? old : Color.FromHex(cutomsStyles.LandingPageTextColor));
                    ModifyStyles("LandingBannerColor", (old) => string.IsNullOrEmpty(cutomsStyles.LandingPageBannerColor) ? old : Color.FromHex(cutomsStyles.LandingPageBannerColor));
                    ModifyStyles("LandingBackGroundColor", (old) => string.IsNullOrEmpty(cutomsStyles.LandingPageBackGroundColor) ? old : Color.FromHex(cutomsStyles.LandingPageBackGroundColor));
                    // On iOS the tab bar colors are handed to the platform service, read from the
                    // resources just updated above, so server colors are used when they were sent
                    // and the defaults otherwise.
                    if (Device.RuntimePlatform == Device.iOS)
                        DependencyService.Get<ISetCustomStyles>().SetTabBarBackgroundColor((Color)Xamarin.Forms.Application.Current.Resources["MainColor"], (Color)Xamarin.Forms.Application.Current.Resources["LightMainColor"]);
                });
            });
        }
        /// <summary>
        /// Reads the current value for the key before writing, so the key is expected to exist in
        /// the application resources. A null result from GetNewValue writes the old value back,
        /// which leaves the key unchanged.
        /// </summary>
        private static void ModifyStyles(string index, Func<object, object> GetNewValue)
        {
            var old = Xamarin.Forms.Application.Current.Resources[index];
            Xamarin.Forms.Application.Current.Resources[index] = GetNewValue(old) ?? old;
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// This runs on every resume. It unsubscribes during the download so that resumes in the
        /// meantime start no second check, then subscribes again for the next resume, also when
        /// the check fails.
        /// </summary>
        private static async void SetupAssetCheck(object sender, bool IsResume)
        {
            try
            {
                // Events with IsResume false are ignored; only an actual resume starts a check.
                if (IsResume)
                {
                    //Remove event listner so it will be available for only one time
                    App.OnResumeChanged -= SetupAssetCheck;
                    // No progress reporter on resume; progress text is only reported during the
                    // startup call from Init.
                    await DownloadAssestMethod(null);
                    //Add again so that will be alive for another time
                    App.OnResumeChanged += SetupAssetCheck;
                }
            }
            catch (Exception e)
            {
                // The handler was removed before the awaited download, so without this line one
                // failed check would stop every later asset check.
                App.OnResumeChanged += SetupAssetCheck;
                e.TrackError();
            }
        }
        /// <summary>
        /// Runs on a pool thread. It asks the server for the latest version of this platform and
        /// compares it with the installed one. When the app is current it keeps itself subscribed
        /// to resumes so the next resume checks again. When a newer version exists it unsubscribes
        /// for good and shows the update popup; for a mandatory update it also re-shows that popup
        /// whenever another page appears.
        /// </summary>
        private static void SetupAppVersionCheck(object sender, bool IsResume)
        {
            if (IsResume)
            {
                Task.Run(() =>
                {
                    var versionDetails = ApiCalls.GetAppVersion(Device.RuntimePlatform);
                    var currentRunningVersion = AppInfo.Version;
                    // CompareTo returns -1 only when the installed version is older. Example:
                    // installed 2.1.0 against server 2.0.5 gives 1, so there is no popup;
                    // installed 2.0.0 against 2.0.5 gives -1, so the popup is shown. A missing
                    // response or a missing RealVersion is treated like "up to date".
                    if (versionDetails?.RealVersion == null || currentRunningVersion.CompareTo(versionDetails.RealVersion) > -1)
                    {
                        // Remove-then-add leaves exactly one subscription in both cases: after the
                        // startup call there was none, and after a resume call there already is
                        // one.
                        App.OnResumeChanged -= SetupAppVersionCheck;
                        App.OnResumeChanged += SetupAppVersionCheck;
                        return;
                    }
                    // Once a newer version is found, no later resume runs this check again.
                    App.OnResumeChanged -= SetupAppVersionCheck;
                    if (versionDetails.IsMandatory)
                    {
                        // For a mandatory update, every page that disappears makes the current
                        // page's navigation pop all of its popups. This handler is never detached.
                        Xamarin.Forms.Application.Current.PageDisappearing += async (s, e) =>
                         {
                             await DrawerPage.GetCurrentPage().Navigation.PopAllPopupAsync().ConfigureAwait(false);
                         };
                    }
                    // The popup is built through the factory inside ShowNewVersionPopup and pushed
                    // on the main thread.
                    ShowNewVersionPopup(DrawerPage.GetCurrentPage(), () => new NewVersionAvailable(versionDetails));
                    // Blocks this pool thread for 300 ms before the appearing handler below is
                    // attached.
                    Task.Delay(300).Wait();
                    if (versionDetails.IsMandatory)
                    {
                        // Each later page appearance pushes a fresh popup, so a mandatory update
                        // keeps coming back after navigation.
                        Xamarin.Forms.Application.Current.PageAppearing += CurrentPageAppearing;

                        void CurrentPageAppearing(object s, Page e)
                        {
                            // Container pages and the popup page itself are skipped, so only
                            // content pages push a new popup and the popup's own appearance never
                            // queues another copy.
                            if (e is NavigationPage || e is NewVersionAvailable || e is MasterDetailPage)
                                return;
                            ShowNewVersionPopup(DrawerPage.GetCurrentPage(), () => new NewVersionAvailable(versionDetails));
                        }
                    }

                });
            }
        }
        /// <summary>
        /// The factory runs at once on the caller's thread; only the push is moved to the main
        /// thread. Push failures are tracked and not rethrown, so the caller never sees them.
        /// </summary>
        private static void ShowNewVersionPopup(Page _currentPage, Func<PopupPage> GetInsertPage)
        {
            var insertPage = GetInsertPage();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // The check can answer before the app has its first page; the page is then
                    // looked up here, on the main thread, once the app has set it.
                    await (_currentPage ?? DrawerPage.GetCurrentPage()).Navigation.PushPopupAsync(insertPage);
                }
                catch (Exception e)
                {
                    e.TrackError();
                }
            });
        }
        #endregion

        #region DownloadFileMethods
        /// <summary>
        /// Rejects strings that do not form even a relative URI. On Android it requires storage
        /// permission, picks a file name and hands the download to the platform IDownloader on the
        /// main thread. On other platforms it opens the link in the browser instead.
        /// </summary>
        public static async Task DownloadFileUsingNatve(this string link, string fileName = null)
        {
            if (!Uri.TryCreate(link, UriKind.RelativeOrAbsolute, out Uri uri))
            {
                AlertMessages.ShowAlertFromTask("Link is not valid.");
                return;
            }
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                var checker = await PermissionChecker(Permission.Storage, "Permission is required to download the file.");
                if (!checker)
                    return;
                // The name defaults to the link's last path segment. Example:
                // ".../files/report.pdf" gives "report.pdf"; a link ending in "/" gives an empty
                // name, so a random file name is used.
                if (string.IsNullOrEmpty(fileName)) fileName = Path.GetFileName(link) is var name && string.IsNullOrEmpty(name) ? Path.GetRandomFileName() : name;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The null-conditional call does nothing when no IDownloader implementation is
                    // returned.
                    DependencyService.Get<IDownloader>()?.DownloadFile(link, fileName);
                });
            }
            else
            {
                // Browser errors are tracked here and not passed on to the caller.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        await Browser.OpenAsync(link).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        e.TrackError();
                    }
                }).ConfigureAwait(false);
            }
        }
        #endregion

        #region UI Handler
        /// <summary>
        /// Moves every view in the list to the named visual state; a null list is ignored.
        /// </summary>
        public static void ChangeState(this List<View> childrens, string state)
        {
            if (childrens == null)
                return;
            childrens.ForEach(x => VisualStateManager.GoToState(x, state));
        }
        /// <summary>
        /// Returns true straight away when the permission is already granted, without prompting.
        /// Otherwise it requests it and returns true only if the user grants it; on refusal it
        /// shows MessageIfDenied and returns false. Any exception is tracked and also gives false.
        /// </summary>
        public static async Task<bool> PermissionChecker(Permission permission, string MessageIfDenied)
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                    // The request result is a dictionary keyed by permission, read here for the
                    // one permission that was requested.
                    if (results[permission] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        AlertMessages.ShowAlertFromTask(MessageIfDenied);
                        return false;
                    }
                    return true;
                }

                return true;
            }
            catch (Exception e)
            {

                e.TrackError();
                return false;
            }
        }

        /// <summary>
        /// Null or empty lists put the placeholder in the footer; non-empty lists clear the footer.
        /// Both touch the ListView directly, so this must run on the main thread.
        /// </summary>
        public static void ApplyNoRecord<T>(this IList<T> list, ListView MainList, string Source = "NoRecord.png", string Text = "No Records Found") where T : class
        {
            if (list == null || !list.Any())
            {
                CreateHeaderOrFooterStack(MainList, Source, Text, true);
            }
            else
            {
                MainList.Footer = null;
            }
        }
        /// <summary>
        /// Same test as ApplyNoRecord&lt;T&gt;, but both the placeholder and the footer clearing
        /// are moved to the main thread, so it can be called from a background task.
        /// </summary>
        public static void ApplyNoRecordFromAnotherThread<T>(this IList<T> list, ListView MainList) where T : class
        {
            if (list == null || !list.Any())
            {
                CreateHeaderOrFooterStackFromBackGroundThread(MainList, "NoRecord.png", "No Records Found", true);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        MainList.Footer = null;
                    }
                    catch (Exception e)
                    {

                        e.TrackError();
                    }
                });
            }
        }
        /// <summary>
        /// Decides emptiness from the ListView's own ItemsSource. The callback gets the result
        /// before any placeholder is placed, and OnFooter chooses footer or header for the
        /// placeholder.
        /// </summary>
        public static void ApplyNoRecord(this ListView MainList, bool OnFooter = true, Action<bool> OnAddingNoRecord = null)
        {
            bool IsEmpty = false;
            // Starts an enumeration to see whether there is at least one item. A null ItemsSource
            // gives null, which is not true, so it also counts as empty.
            if (MainList.ItemsSource?.GetEnumerator().MoveNext() != true)
            {
                IsEmpty = true;
            }
            OnAddingNoRecord?.Invoke(IsEmpty);
            if (IsEmpty)
            {
                CreateHeaderOrFooterStack(MainList, "NoRecord.png", "No Records Found", OnFooter);
            }
            else
            {
                MainList.Footer = null;
            }
        }
        /// <summary>
        /// Builds a centered 80x80 image with a label below it and puts it in the footer or header.
        /// A null ListView is ignored. It sets the slot directly, so it must run on the main
        /// thread.
        /// </summary>
        public static void CreateHeaderOrFooterStack(Xamarin.Forms.ListView sender, string Source = "NoRecord.png", string Text = "No Records Found", bool OnFooter = true)
        {
            if (sender == null)
                return;
            StackLayout NoRecordDefaultView = new StackLayout
            {

                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = 20,
                Children =
                {
                    new StorageImage
                    {
                        Source=Source,
                        HorizontalOptions=LayoutOptions.Center,
                        HeightRequest=80,
                        WidthRequest=80,
                        Aspect=Aspect.AspectFit
                    },
                    new Label
                    {
                        Text=Text,
                       HorizontalOptions=LayoutOptions.Center
                    }
                }
            };
            if (OnFooter)
            {
                sender.Footer = NoRecordDefaultView;
            }
            else
            {
                sender.Header = NoRecordDefaultView;
            }
        }
        /// <summary>
        /// Builds the same placeholder layout as CreateHeaderOrFooterStack and returns a new
        /// instance on each call, for the caller to place.
        /// </summary>
        public static View GetNoRecordView(string Source = "NoRecord.png", string Text = "No Records Found")
        {
            StackLayout NoRecordDefaultView = new StackLayout
            {

                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = 20,
                Children =
                {
                    new StorageImage
                    {
                        Source=Source,
                        HorizontalOptions=LayoutOptions.Center,
                        HeightRequest=80,
                        WidthRequest=80,
                        Aspect=Aspect.AspectFit
                    },
                    new Label
                    {
                        Text=Text,
                       HorizontalOptions=LayoutOptions.Center
                    }
                }
            };
            return NoRecordDefaultView;
        }
        /// <summary>
        /// Builds the placeholder on the calling thread and assigns it to the header or footer on
        /// the main thread.
        /// </summary>
        public static void CreateHeaderOrFooterStackFromBackGroundThread(Xamarin.Forms.ListView sender, string Source = "NoRecord.png", string Text = "No Records Found", bool OnFooter = true)
        {
            if (sender == null)
                return;
            StackLayout NoRecordDefaultView = new StackLayout
            {

                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = 20,
                Children =
                {
                    new StorageImage
                    {
                        Source=Source,
                        HorizontalOptions=LayoutOptions.Center,
                        HeightRequest=80,
                        WidthRequest=80,
                        Aspect=Aspect.AspectFit
                    },
                    new Label
                    {
                        Text=Text,
                       HorizontalOptions=LayoutOptions.Center
                    }
                }
            };
            Device.BeginInvokeOnMainThread(() =>
            {
                if (OnFooter)
                {
                    sender.Footer = NoRecordDefaultView;
                }
                else
                {
                    sender.Header = NoRecordDefaultView;
                }
            });

        }
        #endregion

        #region NotificationType
        public static void PlayLikeSound()
        {
        }
        #endregion


        #region Attachment
        /// <summary>
        /// Gets storage permission, lets the user pick a file with no type filter, and returns
        /// (file name, Base64 of its bytes). Refusal or cancel returns null; an exception is
        /// tracked, shows the generic error alert and also returns null.
        /// </summary>
        public static async Task<Tuple<string, string>> OpenForAttachment()
        {
            try
            {
                var PermissionCheck = await PermissionChecker(Permission.Storage, StoragePermission);
                if (!PermissionCheck)
                    return null;
                var data = await CrossFilePicker.Current.PickFile(null);
                if (data == null) return null;
                var fileExt = Path.GetExtension(data.FilePath).ToLower();
                // Base64 grows the data by about a third: every 3 bytes become 4 characters, so
                // 300 KB becomes about 400 KB of text.
                return new Tuple<string, string>(data.FileName, Convert.ToBase64String(data.DataArray));
            }
            catch (Exception e)
            {

                e.TrackError();
                AlertMessages.ShowAlert(CommonData.commonData.CustomError);
                return null;
            }
        }
        /// <returns>fileName and file bytes</returns>
        public static async Task<(string, byte[])> OpenForAttachmentV2()
        {
            try
            {
                var PermissionCheck = await PermissionChecker(Permission.Storage, StoragePermission);
                if (!PermissionCheck)
                    return (null, null);
                var data = await CrossFilePicker.Current.PickFile(null);
                if (data == null) return (null, null);
                var fileExt = Path.GetExtension(data.FilePath).ToLower();
                return (data.FileName, data.DataArray);
            }
            catch (Exception e)
            {

                e.TrackError();
                AlertMessages.ShowAlert(CommonData.commonData.CustomError);
                return (null, null);
            }
        }
        /// <summary>
        /// Downloads the bytes on a pool thread and returns (Base64, name). This is the reverse
        /// order of OpenForAttachment's (name, Base64). Any failure gives null, and the exception
        /// is not tracked.
        /// </summary>
        public static Task<Tuple<string, string>> LinkToGetStringyASync(string uri, string name)
        {
            return Task.Run(() =>
            {
                try
                {
                    HttpClient httpClient = new HttpClient();
                    // Inside Task.Run the blocking Result is on a pool thread; a failed request
                    // surfaces as an exception that the catch below turns into null.
                    var img = httpClient.GetByteArrayAsync(uri).Result;
                    return new Tuple<string, string>(Convert.ToBase64String(img), name);
                }
                catch (Exception)
                {

                    return null;
                }
            });
        }
        /// <summary>
        /// Same as LinkToGetStringyASync, but returns the raw bytes, or null on any failure.
        /// </summary>
        public static Task<byte[]> LinkToGetbyteArrayASync(string uri)
        {
            return Task.Run(() =>
            {
                try
                {
                    HttpClient httpClient = new HttpClient();
                    var img = httpClient.GetByteArrayAsync(uri).Result;
                    return img;
                }
                catch (Exception)
                {

                    return null;
                }
            });
        }

        #endregion
        #region Location
        /// <summary>
        /// Reuses the last known fix when it is at most 30 minutes old; otherwise it requests a new
        /// fix. It then reverse-geocodes the fix and returns the locality of the first placemark,
        /// which may be null. Any failure shows an alert and returns null.
        /// </summary>
        public static async Task<string> GetLocation()
        {
            try
            {
                Location location = await Geolocation.GetLastKnownLocationAsync().ConfigureAwait(false);
                // Example: at 10:45 a fix from 10:00 is older than the cutoff of 10:15, so a new
                // fix is requested; a fix from 10:20 is reused.
                if (location == null || location.Timestamp.LocalDateTime < DateTime.Now.AddMinutes(-30))
                {
                    // Only the locality is read below, so the lowest accuracy is requested.
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Lowest)).ConfigureAwait(false);
                    if (location == null)
                        throw new Exception("GeoLocator Exception");
                }
                var address = await Geocoding.GetPlacemarksAsync(location).ConfigureAwait(false);
                var placemark = address?.FirstOrDefault();
                return placemark?.Locality;
            }
            catch (Exception e)
            {
                AlertMessages.ShowAlertFromTask("Unable to get the location.");
                e.TrackError();
                return null;
            }
        }
        #endregion
        #region gallery and camera
        /// <summary>
        /// Initializes the media plugin, checks that picking is supported and gets storage
        /// permission, then returns (bytes, file name). It returns null when anything is
        /// unavailable or refused, when the user cancels, or on error. Errors are tracked but show
        /// no alert.
        /// </summary>
        public static async Task<Tuple<byte[], string>> OpenGallery()
        {
            try
            {
                if (await CrossMedia.Current.Initialize())
                {
                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                        AlertMessages.ShowAlert("Gallery not available");
                        return null;
                    }
                    var PermissionCheck = await PermissionChecker(Permission.Storage, StoragePermission);
                    if (!PermissionCheck)
                        return null;
                    // The picked image is scaled so its longer side is at most 1000 px. Example:
                    // 4000x3000 becomes 1000x750. Metadata is not kept.
                    var data = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { MaxWidthHeight = 1000, PhotoSize = PhotoSize.MaxWidthHeight, SaveMetaData = false });
                    if (data == null) return null;
                    using (MemoryStream memory = new MemoryStream())
                    {
                        // GIF files are copied from the file at data.Path instead of from
                        // data.GetStream(), so the file's own bytes are returned.
                        if (Path.GetExtension(data.Path).ToLower().Equals(".gif", StringComparison.OrdinalIgnoreCase))
                        {
                            await new FileInfo(data.Path)?.OpenRead().CopyToAsync(memory);
                        }
                        else
                        {
                            await data.GetStream().CopyToAsync(memory);
                        }
                        var byteArray = memory.ToArray();
                        memory.Dispose();
                        return new Tuple<byte[], string>(byteArray, Path.GetFileName(data.Path));
                    }
                }
                else
                {
                    AlertMessages.ShowAlert(CommonData.commonData.CustomError);
                    return null;
                }
            }
            catch (Exception e)
            {
                e.TrackError();
                return null;
            }
        }
        /// <summary>
        /// Same flow as OpenGallery for a new photo, without the storage-permission step. The photo
        /// is also saved to the album, can be cropped, and is scaled to at most 1000 px on its
        /// longer side.
        /// </summary>
        public static async Task<Tuple<byte[], string>> OpenCamera()
        {
            try
            {
                if (await CrossMedia.Current.Initialize())
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        AlertMessages.ShowAlert("Camera is not available");
                        return null;
                    }
                    var data = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { SaveToAlbum = true, AllowCropping = true, PhotoSize = PhotoSize.MaxWidthHeight, SaveMetaData = false, MaxWidthHeight = 1000 });
                    if (data == null) return null;
                    using (MemoryStream memory = new MemoryStream())
                    {
                        data.GetStream().CopyTo(memory);
                        return new Tuple<byte[], string>(memory.ToArray(), Path.GetFileName(data.Path));
                    }
                }
                else
                {
                    AlertMessages.ShowAlert(CommonData.commonData.CustomError);
                    return null;
                }
            }
            catch (MediaPermissionException)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Please allow all the permissions in the settings", "Okay");
                    CrossPermissions.Current.OpenAppSettings();
                }
                return null;
            }
            catch (Exception e)
            {
                e.TrackError();
                return null;
            }
        }
        #endregion

        #region Animations
        /// <summary>
        /// Toggles visibility. iOS switches at once; other platforms fade out over 250 ms and then
        /// hide, or make the view visible and fade it in.
        /// </summary>
        public static void HideOrShowTheView(this View view)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                view.IsVisible = !view.IsVisible;
                return;
            }
            if (view.IsVisible)
            {
                // The ContinueWith continuation may run off the UI thread, so the hide step is
                // moved back to the main thread.
                view.FadeTo(0, 250, Easing.SpringIn).ContinueWith(t =>
               {
                   Device.BeginInvokeOnMainThread(() =>
                   {
                       view.IsVisible = false;
                   });
               });
            }
            else
            {
                // Starting from opacity 0 makes the fade-in begin fully transparent, whatever
                // opacity the view was left with.
                view.Opacity = 0;
                view.IsVisible = true;
                view.FadeTo(1, 250, Easing.SpringOut);
            }

        }
        /// <summary>
        /// Pulses the view to 1.25x over 300 ms and back to 1x over 300 ms. Precondition: sender
        /// must be a View, because the cast result is used without a null check.
        /// </summary>
        public static void AnimateView(object sender)
        {
            var view = sender as View;
            view.ScaleTo(1.25, 300, Easing.Linear)
               .ContinueWith(t => view.ScaleTo(1, 300, Easing.Linear));
        }
        #endregion
        /// <summary>
        /// Precondition: type must be non-null. Matching ignores case: "chat" and "groupchat" map
        /// to Chat, "cast" maps to LiveCast, and every other value maps to Notifications.
        /// </summary>
        public static MenuItemType NotificationConditions(string type)
        {
            switch (type.ToLower())
            {
                case "chat":
                case "groupchat":
                    return MenuItemType.Chat;
                case "cast":
                    return MenuItemType.LiveCast;
                default:
                    return MenuItemType.Notifications;
            }
        }
        /// <summary>
        /// Returns the target page type together with a factory, so the type is known without
        /// building the page. The page, wrapped in a NavigationPage, is only built when GetPage is
        /// called. The type is trimmed and lowercased, and a null parameter object or null type
        /// falls through to the notifications page.
        /// </summary>
        public static (Type Type, Func<NavigationPage> GetPage) NavigationConditions(NotificationParamaters notificationParamaters, string Title = null)
        {
            switch (notificationParamaters?.Type?.Trim().ToLower())
            {
                case "chat":
                    // Chat and group chat open the same page for GroupId and differ only in the
                    // final flag.
                    return (typeof(ConversationPage),
                        () => new NavigationPage(new ConversationPage(Title, "", notificationParamaters.GroupId, false)));
                case "groupchat":
                    return (typeof(ConversationPage),
                        () => new NavigationPage(new ConversationPage(Title, "", notificationParamaters.GroupId, true)));

                case "wallcomment":
                    // Both ids must parse as integers, with GroupId used as the comment id.
                    // Example: Id "12", GroupId "7" gives DetailPage(12, 7); Id "abc" falls
                    // through to the notifications page.
                    if (int.TryParse(notificationParamaters.Id, out int actualId) && int.TryParse(notificationParamaters.GroupId, out int actualCommentId))
                        return (typeof(DetailPage),
                            () => new NavigationPage(new DetailPage(actualId,
                                             actualCommentId)));
                    break;
                case "cast":
                    // A numeric Id opens that cast in the web view page; any other Id opens the
                    // cast list page.
                    if (int.TryParse(notificationParamaters.Id, out int actualCastId))
                    {
                        return (typeof(FullWebViewPage), () => new NavigationPage(new FullWebViewPage(actualCastId)));
                    }
                    return (typeof(LiveCastPage), () => new NavigationPage(new LiveCastPage()));
                default:
                    break;
            }
            // Fallback: the notifications menu item, its mapped page type and the page DrawerPage
            // builds for it.
            var menuItem = DrawerPage.GetMenuItemType(MenuItemType.Notifications);
            return (DrawerPage.MenuPagesMapping[menuItem.Id], () => DrawerPage.GetPage(menuItem));
        }
        #region Device Id Helper
        public static string GetDeviceId()
        {
            // Null when DependencyService returns no IDeviceId implementation.
            return DependencyService.Get<IDeviceId>()?.GetDeviceId();
        }
        #endregion
        #region Add or remove items in list
        /// <summary>
        /// Toggles membership. Remove deletes the first equal item and reports it; otherwise the
        /// item is appended. Example: [1,2] with 2 gives [1], and with 3 gives [1,2,3].
        /// </summary>
        public static void AddOrRemoveItem<T>(this IList<T> list, T item)
        {
            if (!list.Remove(item))
                list.Add(item);
        }
        #endregion

        #region On Action Extenstions
        /// <summary>
        /// Null or empty numbers are ignored; anything else is passed to the phone dialer as is.
        /// </summary>
        public static void DialPhoneNumber(this string number)
        {
            if (string.IsNullOrEmpty(number))
                return;
            PhoneDialer.Open(number);
        }
        public static Task OpenMap(double latitude, double longitude)
        {
            return Map.OpenAsync(latitude, longitude);
        }
        /// <summary>
        /// Null or empty addresses are ignored. The compose task is started and not awaited, so
        /// this returns before the mail composer opens.
        /// </summary>
        public static void OpenMailToSend(this string mailId)
        {
            if (string.IsNullOrEmpty(mailId))
                return;
            Xamarin.Essentials.Email.ComposeAsync(new EmailMessage
            {
                To = new List<string>() { mailId }
            });
        }
        #endregion
        /// <summary>
        /// Removes the page from its own Navigation stack.
        /// </summary>
        public static void RemovePageFromStack(this Page page)
        {
            page.Navigation.RemovePage(page);
        }

        #region Analytical Track methods

        /// <summary>
        /// Always uses the event name "Event". Without a dictionary, data is sent under "Message";
        /// when a dictionary is given it is sent as is and data is not added. Example:
        /// TrackEvent("Login") sends {Message: "Login"}.
        /// </summary>
        public static void TrackEvent(string data, Dictionary<string, string> eventDicit = null)
        {
            if (eventDicit == null)
                eventDicit = new Dictionary<string, string>
                {
                    { "Message", data }
                };
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Event", eventDicit);
        }
        #endregion

        #region Change Event With Out Raising Event
        /// <summary>
        /// Detaches the handler, sets the value and re-attaches it, so this handler is not called
        /// for this change while other subscribers still are. Removing an unsubscribed handler does
        /// nothing, so passing a handler that was never attached ends with it attached.
        /// </summary>
        public static void ChangeCheckbox_wihtout_RaisingEvent(this CustomRenderers.CustomCheckBox.CheckBox checkBox, EventHandler<EventArgs<bool>> @event, bool value)
        {
            checkBox.CheckedChanged -= @event;
            checkBox.Checked = value;
            checkBox.CheckedChanged += @event;
        }
        /// <summary>
        /// Same detach-set-reattach sequence for the Xamarin.Forms CheckBox and its IsChecked
        /// property.
        /// </summary>
        public static void ChangeCheckbox_wihtout_RaisingEvent(this Xamarin.Forms.CheckBox checkbox, EventHandler<CheckedChangedEventArgs> @event, bool value)
        {
            checkbox.CheckedChanged -= @event;
            checkbox.IsChecked = value;
            checkbox.CheckedChanged += @event;
        }
        #endregion


        #region String Methods

        /// <summary>
        /// Joins the strings with newlines; null or empty input returns defaultText. Example:
        /// ["a","b"] gives "a\nb".
        /// </summary>
        public static string StringJoin(IEnumerable<string> list, string defaultText = "")
        {
            return list?.Any() == true ? string.Join("\n", list) : defaultText;
        }

        #region Get Free Space Path

        /// <summary>
        /// Trims the path, collapses each run of two or more spaces into one, then encodes each
        /// space as %20. Only spaces are affected, not tabs. Example: "  my  file name.pdf " gives
        /// "my%20file%20name.pdf". A null path throws.
        /// </summary>
        public static string GetFreeSpacePath(string path)
        {
            RegexOptions options = RegexOptions.None;
            Regex regex = new Regex("[ ]{2,}", options);
            var cleanedText = regex.Replace(path.Trim(), " ").Replace(" ", "%20");
            return cleanedText;
        }

        #endregion
        #endregion
        /// <summary>
        /// Uses case-sensitive substring tests, so "report.pdf" and "pdf" match, but ".PDF" does
        /// not.
        /// </summary>
        public static bool ExtensionCheck(this string extension)
        {
            return extension.Contains("png") || extension.Contains("jpg") || extension.Contains("doc") || extension.Contains("pdf") || extension.Contains("docx") || extension.Contains("ppt") || extension.Contains("jpeg") || extension.Contains("pptx");
        }
        /// <summary>
        /// Spaces are escaped only on iOS before the link is handed to the system. An invalid link
        /// makes the Uri constructor throw; otherwise true is returned once OpenUri has been
        /// called.
        /// </summary>
        public static async Task<bool> ViewAttachment(string FileLink, string FileName, string extension)
        {
            if (Device.RuntimePlatform == Device.iOS)
                FileLink = FileLink.Replace(" ", "%20");
            Device.OpenUri(new Uri(FileLink));
            return true;
        }

        public static void OpenLink(string url)
        {
            try
            {
                // Starts the browser without awaiting it; the catch handles exceptions raised
                // while starting the call.
                Browser.OpenAsync(url);
            }
            catch (Exception e)
            {

                e.TrackError();
            }
        }

        #region Methods of Assests

        /// <summary>
        /// Asks the server when the assets last changed for this display density. When that time is
        /// not later than the saved check date and the local file count equals the server's count,
        /// only the date is saved. Otherwise the new assets are downloaded, and the date is saved
        /// through the download callback. Faults in any step fault the returned task, which lets
        /// SetupAssetCheck re-subscribe.
        /// </summary>
        private static Task DownloadAssestMethod(IProgress<string> progress)
        {
            try
            {
                // A check still in progress is returned rather than started again, so overlapping
                // callers await the same work.
                if (DownloadAssestMethodTask?.IsCompleted == false)
                    return DownloadAssestMethodTask;
                var density = DeviceDisplay.MainDisplayInfo.Density;
                var downloadAssetDate = Helpers.Settings.DownloadAssestDate.ToUniversalTime();
                // Captured before the request, so a server change made while this check runs is
                // later than the saved date and is found by the next check.
                var currentDate = DateTime.Now.ToUniversalTime();
                progress?.Report("Checking any changes in assets...");
                return DownloadAssestMethodTask = GeneralAPIs.ChangedAssestDateTimeWithLink(density).ContinueWith(t =>
                 {
                     if (t.Status != TaskStatus.RanToCompletion || t.Result == null)
                         throw t.Exception;
                     try
                     {
                         // Example: saved 09:00 UTC and server 10:00 UTC gives true, so assets are
                         // downloaded. With server 08:00 the file counts decide: 40 local and 40
                         // on the server saves only the date, while 38 local starts a download.
                         var compare = t.Result.LastUpdatedDateTime.ToUniversalTime() > downloadAssetDate;
                         CommonData.Logger.Write($"{Environment.NewLine} t.Result.LastUpdatedDateTime.ToUniversalTime() > downloadAssetDate = {compare}" + $"{Environment.NewLine} t.Result.LastUpdatedDateTime.ToUniversalTime()= {t.Result.LastUpdatedDateTime.ToUniversalTime()}" + $"{Environment.NewLine} downloadAssetDate = {downloadAssetDate}");
                         if (!compare)
                         {
                             var FileCount = FileZipper.TotalNumberFilesInFolder(CommonData.AssestFolderFullName);
                             var ServerFileCount = t.Result.FileCount;
                             if (FileCount == ServerFileCount)
                             {
                                 // Saving the date is left to a separate task; the continuation
                                 // returns without waiting for it.
                                 Task.Run(() =>
                                                      {
                                                          SaveAssetCheckDate();
                                                      });
                                 return;
                             }
                         }
                         CommonData.Logger.Write($"Download of assets started");
                         progress?.Report("Downloading the new assets...");
                         // Blocks the continuation until the download ends, so the returned task
                         // completes only after the download. The callback reports whether files
                         // were downloaded.
                         GeneralAPIs.DownloadFileAsync(t.Result.Link, progress, (IsDowloaded) => SaveAssetCheckDate(IsDowloaded)).GetAwaiter().GetResult();
                     }
                     catch (Exception e)
                     {
                         e.TrackError();
                         throw;
                     }
                     // Stores the date captured at the start of the check. After an actual
                     // download it clears the cached image sources so images load from the new
                     // files; otherwise it logs that no download was needed.
                     void SaveAssetCheckDate(bool IsDowloaded = false)
                     {
                         Helpers.Settings.DownloadAssestDate = currentDate;
                         if (IsDowloaded)
                             ImagesExtensions.ClearCachedImageSources();
                         else
                             CommonData.Logger.Write($"Asset download not required");
                         CommonData.Logger.Write($"Setting the DownloadAssestDate to {currentDate}");
                     }
                 });
            }
            catch (Exception e)
            {
                e.TrackError();
                // Synchronous failures, such as reading the settings, come back as a faulted task,
                // so callers see them the same way as download failures.
                return Task.FromException(e);
            }
        }

        /// <summary>
        /// Reads the named file from the asset folder and embeds it as a Base64 data URI in an img
        /// tag at full width. A missing file makes File.OpenRead throw.
        /// </summary>
        public static string GetImageHtml(string imageName)
        {
            string path = Path.Combine(CommonData.AssestFolderFullName, imageName);
            using (MemoryStream ms = new MemoryStream())
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    fs.CopyTo(ms);
                    string img = Convert.ToBase64String(ms.ToArray());

                    return "<img src='data:image/png;base64, " + img + "'   width='100%'>";
                }
            }
        }

        #endregion
        /// <summary>
        /// This method is added to work on iOS as resizing will not be perform for the first page on iOS
        /// </summary>
        /// <param name="page">Page to get width</param>
        public static void SetAppWidthWithProperty(this Page page)
        {
            // Records the first positive page width into App.Width and then unsubscribes itself,
            // so only the first layout with a real width is used.
            page.PropertyChanged += CheckForWidth;
            void CheckForWidth(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                //width>0 is for iOS to get the correct width
                if (e.PropertyName == Page.WidthProperty.PropertyName && page.Width > 0)
                {
                    App.Width = page.Width;
                    page.PropertyChanged -= CheckForWidth;
                }
            }
        }
        #region Common Validations for all Bindings
        #region String Extenstions
        /// <summary>
        /// Keeps only Unicode letters and digits. Example: "A-b 1!" gives "Ab1".
        /// </summary>
        public static string RemoveSpecialAndWhiteSpaceCharacter(this string text)
        {
            return new string(text.Where(x => char.IsLetterOrDigit(x))
                              .ToArray());
        }
        #endregion
        #region Dictionary Extenstions
        /// <summary>
        /// Returns null for a missing key instead of throwing; otherwise returns the stored value.
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> data, TKey key) where TValue : class, new()
        {
            if (!data.ContainsKey(key))
                return null;
            return data[key];
        }
        /// <summary>
        /// Missing keys and values that are not strings both give null.
        /// </summary>
        public static string GetValue(this IDictionary<string, object> data, string key)
        {
            if (!data.ContainsKey(key))
                return null;
            return data[key] as string;
        }
        public static string GetValue(this IDictionary<string, string> data, string key)
        {
            if (!data.ContainsKey(key))
                return null;
            return data[key];
        }

        #endregion
        #endregion
        #region Notification messages
        /// <summary>
        /// Acts on the page now shown. The conversation list gets the message but the result is
        /// false. An open conversation with this contact gets it and the result is true. Any other
        /// page gets an empty notification and the result is false. Errors are tracked and give
        /// false.
        /// </summary>
        public static bool ChatNotificationValidator(string ContactId, string WholeBody)
        {
            try
            {
                var currentPage = DrawerPage.GetCurrentPage();
                switch (currentPage)
                {
                    case ConversationMaster _:
                        CreateMessage(ContactId, WholeBody);
                        return false;
                    case ConversationPage page:
                        if (page.ChatModel.ToContactId == ContactId)
                        {
                            CreateMessage(ContactId, WholeBody);
                            return true;
                        }
                        CreateMessage(null, null);
                        return false;
                    default:
                        CreateMessage(null, null);
                        return false;
                }
            }
            catch (Exception e)
            {
                e.TrackError();
                return false;
            }
        }
        /// <summary>
        /// Builds the notification on a pool thread, parsing the body as ChatDetail JSON, and sends
        /// it as "MessageReceived" through MessagingCenter on the main thread. An empty contact
        /// gives empty args. Errors, including malformed JSON, are tracked and nothing is sent.
        /// </summary>
        private static void CreateMessage(string ContactId, string WholeBody)
        {
            Task.Run(() =>
            {
                try
                {
                    MessageNotificationArgs messageNotification = null;
                    if (string.IsNullOrEmpty(ContactId))
                        messageNotification = new MessageNotificationArgs();
                    else
                    {
                        ChatDetail chatDetail = null;
                        // A null body leaves Message null while ContactID is still set.
                        if (WholeBody != null)
                            chatDetail = JsonConvert.DeserializeObject<ChatDetail>(WholeBody);
                        messageNotification = new MessageNotificationArgs()
                        {
                            Message = chatDetail,
                            ContactID = ContactId
                        };
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Xamarin.Forms.MessagingCenter.Send(messageNotification, "MessageReceived");
                    });

                }
                catch (Exception e)
                {
                    e.TrackError();
                }
            });
        }
        #endregion

        #region Validations

        /// <summary>
        /// Validation for the mail
        /// </summary>
        /// <param name="Email">Email Id</param>
        /// <returns>IsValid</returns>
        public static bool EmailIsValid(string Email)
        {
            string expression = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$";
            // A null Email makes Regex.Match throw, so callers should pass a string.
            Match isValid = Regex.Match(Email, expression);
            return isValid.Success;
        }



        #endregion
    }
}
