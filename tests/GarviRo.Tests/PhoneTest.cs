using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using GarviRo.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarviRo.Tests
{
    /// <summary>
    /// Each test gets the backend stand-in in this process (127.0.0.1, a free port, fresh seed) and a phone of its own:
    /// the Device program, started as a user starts it, pointed at that server, with the phone's data in a fresh folder.
    /// The app has static state, so it runs in its own process, as on a phone; Restart closes and starts it again.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected PhoneTest()
        {
            Server = ServerHost.Start();
            Home = Path.Combine(Path.GetTempPath(), "garviro-phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Phone = new Phone(Server.BaseUrl, Home);
        }

        protected ServerHost Server { get; }

        /// <summary>The phone user's home folder: the app's data stays there across restarts.</summary>
        protected string Home { get; }

        protected Phone Phone { get; private set; }

        /// <summary>Closes the app and starts it again, with the phone's <paramref name="settings"/> (environment) if given.</summary>
        protected void Restart(IDictionary<string, string> settings = null)
        {
            Phone.Dispose();
            Phone = new Phone(Server.BaseUrl, Home, settings);
        }

        /// <summary>Another person acting through the server's API with their token, as their own app would.</summary>
        protected JToken Api(string token, string relativeUrl, object body = null)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("callfor", "app");
                if (token != null)
                    client.DefaultRequestHeaders.Add("Token", token);
                var url = Server.BaseUrl + relativeUrl;
                var response = body == null
                    ? client.GetAsync(url).Result
                    : client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
                var text = response.Content.ReadAsStringAsync().Result;
                Assert.True(response.IsSuccessStatusCode, $"{relativeUrl}: {(int)response.StatusCode} {text}");
                return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
            }
        }

        public void Dispose()
        {
            Phone.Dispose();
            Server.Dispose();
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }

    /// <summary>The Device program, driven through its console: a command a line, the screen after each.</summary>
    public sealed class Phone : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder errors = new StringBuilder();

        public Phone(string serviceUrl, string home, IDictionary<string, string> settings = null)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "GarviRo.Device.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = home,
            };
            start.Environment["HOME"] = home;
            start.Environment["XDG_DATA_HOME"] = Path.Combine(home, ".local", "share");
            start.Environment["GARVIRO_SERVICE_URL"] = serviceUrl;
            foreach (var setting in settings ?? new Dictionary<string, string>())
                start.Environment[setting.Key] = setting.Value;
            process = Process.Start(start);
            process.ErrorDataReceived += (s, e) =>
            {
                lock (errors)
                    errors.AppendLine(e.Data);
            };
            process.BeginErrorReadLine();
            Screen = ReadScreen();
        }

        /// <summary>What the phone printed after the last command.</summary>
        public string Screen { get; private set; }

        /// <summary>Everything the phone printed, for failure messages.</summary>
        public string Log { get; private set; } = "";

        public string Run(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            Screen = ReadScreen();
            Assert.DoesNotContain("[crash]", Screen);
            return Screen;
        }

        public string Tap(string text) => Run("tap " + text);

        /// <summary>Looks at the screen again until it shows <paramref name="text"/>, as a user waits for a page.</summary>
        public string WaitFor(string text, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!Screen.Contains(text))
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, $"the screen never showed '{text}':\n{Screen}");
                Run("show");
            }
            return Screen;
        }

        private string ReadScreen()
        {
            var lines = new List<string>();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != ">")
                lines.Add(line);
            var text = string.Join("\n", lines);
            Log += text + "\n";
            if (line == null)
                lock (errors)
                    Assert.Fail($"the phone's program ended:\n{text}\n{errors}");
            return text;
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.StandardInput.WriteLine("quit");
                    process.StandardInput.Flush();
                    if (!process.WaitForExit(10000))
                        process.Kill(true);
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (IOException)
            {
            }
            process.Dispose();
        }
    }
}
