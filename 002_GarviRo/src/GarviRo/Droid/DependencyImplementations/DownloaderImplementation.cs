using System.Threading.Tasks;
using Android.App;
using Android.Content;
using GarviRo.Droid.DependencyImplementations;
using GarviRo.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(DownloaderImplementation))]
namespace GarviRo.Droid.DependencyImplementations
{
    public class DownloaderImplementation : IDownloader
    {
        /// <summary>
        /// Hands the link to DownloadManager, which saves it as fileName in the public Download folder and
        /// broadcasts DOWNLOAD_COMPLETE when it ends (MyDownloadReceiver).
        /// </summary>
        public Task DownloadFile(string link, string fileName)
        {
            var manager = (DownloadManager)Application.Context.GetSystemService(Context.DownloadService);
            var request = new DownloadManager.Request(Android.Net.Uri.Parse(link));
            request.SetTitle(fileName);
            request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, fileName);
            manager.Enqueue(request);
            return Task.CompletedTask;
        }
    }
}
