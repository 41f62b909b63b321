using Android.App;
using Android.Content;
using Android.Database;

namespace GarviRo.Droid.DependencyImplementations
{
    /// <summary>
    /// Reads the download a DOWNLOAD_COMPLETE broadcast reports and opens its file.
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// The download's row from DownloadManager, or null when the intent names no known download.
        /// </summary>
        public static ICursor GetCursor(Context context, Intent intent)
        {
            long downloadId = intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1);
            if (downloadId == -1)
                return null;
            var manager = (DownloadManager)context.GetSystemService(Context.DownloadService);
            var cursor = manager.InvokeQuery(new DownloadManager.Query().SetFilterById(downloadId));
            if (cursor != null && !cursor.MoveToFirst())
            {
                cursor.Close();
                return null;
            }
            return cursor;
        }

        /// <summary>
        /// Opens the downloaded file in the app that views its type.
        /// </summary>
        public void OpenFile(Context context, Intent intent, ICursor cursor)
        {
            var localUri = cursor.GetString(cursor.GetColumnIndex(DownloadManager.ColumnLocalUri));
            var mediaType = cursor.GetString(cursor.GetColumnIndex(DownloadManager.ColumnMediaType));
            var viewIntent = new Intent(Intent.ActionView);
            viewIntent.SetDataAndType(Android.Net.Uri.Parse(localUri), mediaType);
            context.StartActivity(viewIntent);
        }
    }
}
