// Stand-in for Microsoft.AppCenter (Analytics, Crashes, Distribute): once started, events, errors and custom
// properties are written to the phone's log (appcenter.log under the phone's local application data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
        None = 99,
    }

    public static class AppCenter
    {
        private static readonly object sync = new object();

        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        internal static bool Started { get; private set; }

        /// <summary>
        /// appSecret is ignored and nothing is sent over the network, while the SDK uses the secret
        /// to send data to the App Center backend.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
            Log("Start", string.Join(", ", services.Select(service => service.Name)));
        }

        public static void SetCustomProperties(CustomProperties customProperties) =>
            Log("CustomProperties", string.Join(", ", customProperties.Values.Select(p => $"{p.Key}={p.Value ?? "(cleared)"}")));

        /// <summary>Writes one line to the phone's log, as the SDK sends it; nothing before Start.</summary>
        internal static void Log(string kind, string text)
        {
            if (!Started)
                return;
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(folder);
            lock (sync)
                File.AppendAllText(Path.Combine(folder, "appcenter.log"), $"{DateTime.Now:O} {kind}: {text}{Environment.NewLine}");
        }
    }

    public class CustomProperties
    {
        internal Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public CustomProperties Set(string key, string value)
        {
            Values[key] = value;
            return this;
        }

        public CustomProperties Clear(string key)
        {
            Values[key] = null;
            return this;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AppCenter.Log("Event", name + (properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"))));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public ErrorReport(Exception exception) => Exception = exception;

        public Exception Exception { get; }
    }

    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }

        public string Text { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public class Crashes
    {
        /// <summary>Asked for attachments whenever an error report is sent.</summary>
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        /// <summary>
        /// GetErrorAttachments is asked here even for a handled error, while the SDK calls it only
        /// for crash reports.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var all = attachments.Concat(GetErrorAttachments?.Invoke(new ErrorReport(exception)) ?? Enumerable.Empty<ErrorAttachmentLog>());
            AppCenter.Log("Error", $"{exception.GetType().Name}: {exception.Message}" +
                (properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"))) +
                string.Concat(all.Select(a => $" [{a.FileName}: {a.Text}]")));
        }
    }
}

namespace Microsoft.AppCenter.Distribute
{
    public class Distribute
    {
    }
}
