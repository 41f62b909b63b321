// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): issues the device token, fetches the pushes the
// Server stand-in queued for it (GET _standin/pushes, ../shared/api.md 3.4 and 5) and hands each to the app's
// messaging service, found as Android finds it: the FirebaseMessagingService subclass with the MESSAGING_EVENT
// intent filter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification)
        {
            Data = data;
            this.notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    /// <summary>The device's messaging client: token, topics and the delivery loop.</summary>
    public static class CloudMessaging
    {
        private const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        private static readonly object sync = new object();
        private static readonly HttpClient client = new HttpClient();
        private static State state;
        private static CancellationTokenSource loop;

        /// <summary>Raised with the new token when one is issued.</summary>
        public static event Action<string> TokenIssued;

        public static string Token => Load().Token;

        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "fcm.json");

        /// <summary>Returns the device's token, issuing one first when there is none, and starts delivery.</summary>
        public static string GetToken()
        {
            string issued = null;
            lock (sync)
            {
                var current = Load();
                if (string.IsNullOrEmpty(current.Token))
                {
                    // The token is made locally as a 32-digit hex GUID, where FCM gets one from
                    // its servers. In this stub nothing replaces it until DeleteToken clears it.
                    current.Token = Guid.NewGuid().ToString("N");
                    issued = current.Token;
                    Save();
                }
            }
            StartDelivery();
            if (issued != null)
                TokenIssued?.Invoke(issued);
            return Token;
        }

        public static void DeleteToken()
        {
            lock (sync)
            {
                Load().Token = null;
                Save();
            }
            loop?.Cancel();
        }

        public static void Subscribe(string topic)
        {
            lock (sync)
            {
                if (!Load().Topics.Contains(topic))
                    Load().Topics.Add(topic);
                Save();
            }
        }

        public static void Unsubscribe(string topic)
        {
            lock (sync)
            {
                Load().Topics.Remove(topic);
                Save();
            }
        }

        public static void UnsubscribeAll()
        {
            lock (sync)
            {
                Load().Topics.Clear();
                Save();
            }
        }

        private static State Load()
        {
            lock (sync)
                return state ?? (state = File.Exists(FilePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(FilePath)) : new State());
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(state));
        }

        private static void StartDelivery()
        {
            lock (sync)
            {
                if (loop != null && !loop.IsCancellationRequested)
                    return;
                loop = new CancellationTokenSource();
                var token = loop.Token;
                Task.Run(() => DeliverAsync(token));
            }
        }

        private static async Task DeliverAsync(CancellationToken cancel)
        {
            while (!cancel.IsCancellationRequested)
            {
                try
                {
                    if (Phone.ServerUrl != null && Phone.NetworkOn)
                        await FetchAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine($"FCM: {e.Message}");
                }
                try
                {
                    await Task.Delay(300, cancel).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        private static async Task FetchAsync()
        {
            var json = await client.GetStringAsync($"{Phone.ServerUrl}_standin/pushes?after={Load().LastSeq}").ConfigureAwait(false);
            foreach (var push in JArray.Parse(json).OfType<JObject>())
            {
                var seq = push.Value<long>("Seq");
                bool mine;
                lock (sync)
                {
                    if (seq <= state.LastSeq)
                        continue;
                    state.LastSeq = seq;
                    Save();
                    var tokens = push["DeviceTokens"]?.Values<string>().ToList() ?? new List<string>();
                    // A push counts for this device only when its DeviceTokens include this token,
                    // or when it names no person and the topic list holds the exact name checked
                    // here. FCM, by contrast, delivers a topic message to every device subscribed
                    // to that topic, whatever the topic is called.
                    mine = !string.IsNullOrEmpty(state.Token) &&
                        (tokens.Contains(state.Token) || (push["ToPersonId"]?.Type == JTokenType.Null && state.Topics.Contains("loogedIn")));
                }
                if (mine)
                    Deliver(push);
            }
        }

        private static void Deliver(JObject push)
        {
            var data = (push["Data"] as JObject)?.Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.Null ? null : p.Value.ToString())
                ?? new Dictionary<string, string>();
            var block = push["Notification"] as JObject;
            var notification = block == null ? null : new RemoteMessage.Notification(block.Value<string>("Title"), block.Value<string>("Body"));
            var service = FindService();
            // Here every fetched message reaches OnMessageReceived, with or without a notification
            // block. On Android, FCM itself puts a notification message in the tray without
            // calling this method while the app is in the background.
            service?.OnMessageReceived(new RemoteMessage(data, notification));
        }

        private static FirebaseMessagingService FindService()
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly =>
                {
                    try
                    {
                        return assembly.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .FirstOrDefault(t => !t.IsAbstract && typeof(FirebaseMessagingService).IsAssignableFrom(t) &&
                    t.GetCustomAttributes(false).Any(a => a.GetType().Name == "IntentFilterAttribute" &&
                        ((a.GetType().GetProperty("Actions")?.GetValue(a) as IEnumerable<string>) ?? Enumerable.Empty<string>()).Contains(MessagingEvent)));
            return type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type, true);
        }

        private class State
        {
            public string Token { get; set; }

            public long LastSeq { get; set; }

            public List<string> Topics { get; set; } = new List<string>();
        }
    }
}
