using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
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

        // ------------------------------------------------------------------ reading the screen

        /// <summary>A numbered screen line: its number, two spaces, its indent (two spaces a level) and its text.</summary>
        private static readonly Regex NumberedLine = new Regex(@"^ *(\d+)  ( *)(.*)$");

        private static readonly Regex RowHeader = new Regex(@"^ +row (\d+):$");

        /// <summary>
        /// The numbered lines of <paramref name="screen"/>: number, text (without its indent) and the list row they stand in
        /// (-1 outside rows: a line at the top level ends a list's rows).
        /// </summary>
        protected static List<(int Number, string Text, int Row)> Lines(string screen)
        {
            var result = new List<(int, string, int)>();
            var row = -1;
            foreach (var line in screen.Split('\n'))
            {
                var header = RowHeader.Match(line);
                if (header.Success)
                {
                    row = int.Parse(header.Groups[1].Value);
                    continue;
                }
                var m = NumberedLine.Match(line);
                if (!m.Success)
                    continue;
                if (m.Groups[2].Length == 0)
                    row = -1;
                result.Add((int.Parse(m.Groups[1].Value), m.Groups[3].Value, row));
            }
            return result;
        }

        /// <summary>The numbered lines of the phone's screen (see <see cref="Lines(string)"/>).</summary>
        protected List<(int Number, string Text, int Row)> Lines() => Lines(Phone.Screen);

        /// <summary>The texts of the screen's label lines, in order.</summary>
        protected static IEnumerable<string> Labels(string screen) =>
            Lines(screen).Where(l => l.Text.StartsWith("label: ", StringComparison.Ordinal)).Select(l => l.Text.Substring(7));

        /// <summary>
        /// The number of the <paramref name="nth"/> screen line that contains <paramref name="text"/>; a negative
        /// <paramref name="nth"/> counts from the end (-1 is the last).
        /// </summary>
        protected int Line(string text, int nth = 1)
        {
            var found = Lines().Where(l => l.Text.Contains(text)).Select(l => l.Number).ToList();
            var i = nth > 0 ? nth - 1 : found.Count + nth;
            Assert.True(i >= 0 && i < found.Count, $"no line reads '{text}' (nth {nth}):\n{Phone.Screen}");
            return found[i];
        }

        /// <summary>Types <paramref name="text"/> into the field on the first line that shows <paramref name="field"/>.</summary>
        protected string Type(string field, string text) => Phone.Run($"type {Line(field)} {text}");

        // ------------------------------------------------------------------ signing in

        /// <summary>Guest login from the user-selection page, until the landing page shows its tiles.</summary>
        protected void Guest()
        {
            Phone.WaitFor("[UserSelectionPage]");
            Phone.Tap("GUEST LOGIN");
            Phone.WaitFor("label: CONTACT US");
        }

        /// <summary>B2B LOGIN from the user-selection page: the LogIn page.</summary>
        protected string OpenLogIn()
        {
            Phone.WaitFor("[UserSelectionPage]");
            Phone.Tap("B2B LOGIN");
            return Phone.WaitFor("entry: [E-mail]");
        }

        /// <summary>Fills the LogIn page (once it shows) and taps LOGIN; returns the screen after the tap.</summary>
        protected string LogIn(string email, string password)
        {
            Phone.WaitFor("[LogIn]");
            Phone.WaitFor("entry: [E-mail]");
            Type("entry: [E-mail]", email);
            Type("entry: [Password]", password);
            return Phone.Tap("LOGIN");
        }

        /// <summary>Signs in from the user-selection page and waits for <paramref name="landed"/> (the landing page unless given).</summary>
        protected string SignIn(string email, string password, string landed = "[LandingPage]")
        {
            OpenLogIn();
            LogIn(email, password);
            return Phone.WaitFor(landed);
        }

        // ------------------------------------------------------------------ waiting

        /// <summary>Waits until <paramref name="done"/> holds for the server's state (the app's calls are not awaited).</summary>
        protected static void Eventually(Func<bool> done, string what, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    if (done())
                        return;
                }
                catch (InvalidOperationException)
                {
                    // The server changed a collection while it was read: look again.
                }
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "never: " + what);
                Thread.Sleep(200);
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
        public string WaitFor(string text, int seconds = 30) => WaitFor(screen => screen.Contains(text), $"'{text}'", seconds);

        /// <summary>Looks at the screen again until <paramref name="done"/> holds for it, as a user waits.</summary>
        public string WaitFor(Func<string, bool> done, string what, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done(Screen))
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, $"the screen never showed {what}:\n{Screen}");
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
            {
                // Waits for the rest of its error output too.
                process.WaitForExit();
                lock (errors)
                    Assert.Fail($"the phone's program ended:\n{text}\n{errors}");
            }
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
