/*
 * Shows the app's log file on a new page. OpenLogs starts a background task that waits ten
 * seconds, reads the log through a temporary copy and puts the text into a scrollable label. On
 * the main thread it then pushes that page if the main page is a NavigationPage, or otherwise
 * makes it the main page. A call made while the previous task is still running is ignored.
 */
using GarviRo.CommonUtilities;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GarviRo.Helpers
{
    static class LogHelper
    {
        static Task OpenLogTask;
        public static void OpenLogs()
        {
            if (OpenLogTask?.Status == TaskStatus.Running) return;

            OpenLogTask = Task.Run(() =>
            {
                Task.Delay(10000).Wait();
                var page = new ContentPage();
                var logFilePath = CommonData.Logger.GetLogFilePath();
                // With no log file path, nothing is shown.
                if (string.IsNullOrEmpty(logFilePath)) return;
                var tempFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.GetRandomFileName() + ".txt");
                // The copy gets a random name in local app data and is deleted in finally even if
                // reading fails; a failed read leaves the label text null.
                File.Copy(logFilePath, tempFile);
                
                string logtext = null;
                try
                {
                    logtext = File.ReadAllText(tempFile);
                }
                catch (Exception )
                {
                }
                finally
                {
                    File.Delete(tempFile);
                }

                page.Content = new ScrollView
                {
                    Content = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        Text = logtext,
                        TextColor = Color.Black,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    }
                };
                var currentpage = Xamarin.Forms.Application.Current.MainPage;

                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Pushing needs a navigation stack; without one the log page replaces the
                        // main page.
                        if (currentpage is NavigationPage)
                        {
                            currentpage.Navigation.PushAsync(page);
                        }
                        else
                        {
                            Xamarin.Forms.Application.Current.MainPage = page;
                        }
                    }
                    catch (Exception e)
                    {
                        AppCenterMethods.TrackError(e);
                    }
                });

            });
        }
    }
}
