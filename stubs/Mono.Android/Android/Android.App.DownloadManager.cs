// Stand-in for Android.App.DownloadManager, Android.Database.ICursor and Android.Net.Uri (part of the Mono.Android
// stand-in). Enqueue downloads the URL with HttpClient into the phone's shared storage (Phone.DataFolder), waiting
// while the network is off, then broadcasts ACTION_DOWNLOAD_COMPLETE with the download id; Query gives a cursor
// over the download's row (status, local uri, media type).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.StandIn;

namespace Android.App
{
    public enum DownloadStatus
    {
        Pending = 1,
        Running = 2,
        Paused = 4,
        Successful = 8,
        Failed = 16,
    }

    public class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";
        public const string ColumnStatus = "status";
        public const string ColumnLocalUri = "local_uri";
        public const string ColumnMediaType = "media_type";

        private static readonly string[] Columns = { "_id", "title", "uri", ColumnStatus, "reason", ColumnLocalUri, ColumnMediaType };
        private static readonly HttpClient client = new HttpClient();
        private readonly object sync = new object();
        private readonly Dictionary<long, object[]> downloads = new Dictionary<long, object[]>();
        private long lastId;

        internal static DownloadManager Instance { get; } = new DownloadManager();

        private DownloadManager()
        {
        }

        public long Enqueue(Request request)
        {
            long id;
            lock (sync)
            {
                id = ++lastId;
                downloads[id] = new object[] { id, request.Title ?? request.Uri.LastPathSegment, request.Uri.ToString(), (int)DownloadStatus.Pending, 0, null, null };
            }
            Task.Run(() => DownloadAsync(id, request));
            return id;
        }

        public Android.Database.ICursor InvokeQuery(Query query)
        {
            lock (sync)
                return new Cursor(Columns, downloads.Where(d => query.Ids == null || query.Ids.Contains(d.Key)).Select(d => (object[])d.Value.Clone()).ToList());
        }

        private async Task DownloadAsync(long id, Request request)
        {
            var status = DownloadStatus.Failed;
            int reason = 0;
            string path = null, localUri = null, mediaType = null;
            try
            {
                while (!Phone.NetworkOn)
                {
                    Set(id, DownloadStatus.Paused, 2, null, null); // PAUSED_WAITING_FOR_NETWORK
                    await Task.Delay(200).ConfigureAwait(false);
                }
                Set(id, DownloadStatus.Running, 0, null, null);
                using (var response = await client.GetAsync(request.Uri.ToString()).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // Without SetDestinationInExternalPublicDir, this stub saves into the
                        // shared storage's Download folder under the URL's last segment. Android's
                        // DownloadManager instead puts such a download in its own download cache
                        // under a generated name.
                        var target = request.DestinationPath ?? Path.Combine(Phone.DataFolder, Android.OS.Environment.DirectoryDownloads, request.Uri.LastPathSegment);
                        using (var file = CreateFree(ref target))
                        {
                            path = target;
                            await response.Content.CopyToAsync(file).ConfigureAwait(false);
                        }
                        localUri = new System.Uri(path).AbsoluteUri;
                        mediaType = response.Content.Headers.ContentType?.MediaType;
                        status = DownloadStatus.Successful;
                    }
                    else
                    {
                        reason = (int)response.StatusCode;
                    }
                }
            }
            catch (Exception)
            {
                reason = 1000; // ERROR_UNKNOWN
                if (path != null && status != DownloadStatus.Successful)
                    File.Delete(path);
            }
            Set(id, status, reason, localUri, mediaType);
            Phone.SendBroadcast(new Intent(ActionDownloadComplete).PutExtra(ExtraDownloadId, id));
        }

        private void Set(long id, DownloadStatus status, int reason, string localUri, string mediaType)
        {
            lock (sync)
            {
                var row = downloads[id];
                row[3] = (int)status;
                row[4] = reason;
                row[5] = localUri;
                row[6] = mediaType;
            }
        }

        /// <summary>Creates the download's file; an existing file is kept: the download gets "name-1.ext", "name-2.ext", ... as Android names it.</summary>
        private FileStream CreateFree(ref string path)
        {
            var folder = Path.GetDirectoryName(path);
            var name = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);
            Directory.CreateDirectory(folder);
            lock (sync)
            {
                for (int i = 1; File.Exists(path); i++)
                    path = Path.Combine(folder, $"{name}-{i}{extension}");
                return new FileStream(path, FileMode.CreateNew);
            }
        }

        public class Request : Java.Lang.Object
        {
            /// <summary>
            /// The uri is not checked here. Android's Request constructor throws for a null uri and
            /// for any scheme other than http or https.
            /// </summary>
            public Request(Android.Net.Uri uri) => Uri = uri;

            internal Android.Net.Uri Uri { get; }
            internal string Title { get; private set; }
                        internal string DestinationPath { get; private set; }

            public Request SetTitle(string title)
            {
                Title = title;
                return this;
            }

            /// <summary>The file goes to the shared storage's public folder of that type (e.g. Download).</summary>
            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                DestinationPath = Path.Combine(Phone.DataFolder, dirType, subPath);
                return this;
            }
        }

        public class Query : Java.Lang.Object
        {
            internal long[] Ids { get; private set; }

            public Query SetFilterById(params long[] ids)
            {
                Ids = ids;
                return this;
            }
        }

        private sealed class Cursor : Java.Lang.Object, Android.Database.ICursor
        {
            private readonly string[] columns;
            private readonly List<object[]> rows;
            private int position = -1;

            public Cursor(string[] columns, List<object[]> rows)
            {
                this.columns = columns;
                this.rows = rows;
            }

            public bool MoveToFirst()
            {
                position = 0;
                return rows.Count > 0;
            }

            public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);

            public int GetInt(int columnIndex) => Convert.ToInt32(Value(columnIndex));

            public string GetString(int columnIndex) => Value(columnIndex)?.ToString();

            /// <summary>
            /// Close does nothing here, so the rows stay readable afterwards. A closed Android
            /// cursor can no longer be read.
            /// </summary>
            public void Close()
            {
            }

            private object Value(int columnIndex)
            {
                if (position < 0 || position >= rows.Count)
                    throw new InvalidOperationException("The cursor is not on a row (call MoveToFirst).");
                return rows[position][columnIndex];
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        /// <summary>The last segment of the path, without the query.</summary>
        public string LastPathSegment =>
            System.Uri.TryCreate(text, UriKind.Absolute, out var uri) ? System.Uri.UnescapeDataString(uri.Segments.Last().TrimEnd('/')) : text;

        public override string ToString() => text;
    }
}
