/*
 * Reacts to DownloadManager completion broadcasts: it looks up the finished download's row through
 * FileHelper and, on success, offers an alert whose Open action opens the file, while a failure
 * shows a toast.
 */
using Android.App;
using Android.Content;
using GarviRo.Droid.DependencyImplementations;
using GarviRo.Helpers;
using System;

namespace GarviRo.Droid
{
    public class MyDownloadReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                var cursor = FileHelper.GetCursor(context, intent);
                if(cursor != null)
                {
                    var downloadStatus = (DownloadStatus)cursor.GetInt(cursor.GetColumnIndex(DownloadManager.ColumnStatus));
                    if (downloadStatus == DownloadStatus.Successful)
                    {
                        AlertMessageImplementation alert = new AlertMessageImplementation();
                        alert.ShowAlertWithAction("File is downloaded.", "Open", () => 
                        {
                            new FileHelper().OpenFile(context, intent, cursor);            
                            // On success the cursor stays open until the user taps Open, since
                            // OpenFile still reads it.
                            cursor.Close();
                        });
                    }
                    else if (downloadStatus == DownloadStatus.Failed)
                    {
                        AlertMessageImplementation.ShowToastMessage("Downloading failed");
                    }
                    // Every other status, including pending or running ones, closes the cursor
                    // right away.
                    if (downloadStatus != DownloadStatus.Successful)
                    {
                        cursor.Close();
                    }
                }                
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown.
                e.TrackError();
            }
        }
    }
}
