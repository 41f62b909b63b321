using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GarviRo.StandIn;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace GarviRo.Tests
{
    /// <summary>
    /// Starts the backend stand-in in this process (127.0.0.1, a free port) and the app on the phone stand-in
    /// through the Device program's start-up, with the phone's data in a fresh folder of its own.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        public PhoneFixture()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "garviro-phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(DataFolder, ".local", "share"));
            Environment.SetEnvironmentVariable("GARVIRO_SERVICE_URL", null);
            Session = PhoneSession.Start();
            Screen.Print();
        }

        /// <summary>The phone user's home folder for this run.</summary>
        public string DataFolder { get; }

        public PhoneSession Session { get; }

        public PhoneScreen Screen => Session.Screen;

        /// <summary>Prints the screen until it shows <paramref name="text"/> (as a user waits for a page), or fails.</summary>
        public string WaitFor(string text, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            var screen = Screen.Print();
            while (!screen.Contains(text))
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, $"the screen never showed '{text}':\n{screen}");
                Thread.Sleep(200);
                screen = Screen.Print();
            }
            return screen;
        }

        public void Dispose()
        {
            Session.Dispose();
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }

    /// <summary>The app runs once in the test process (it has static state): its tests share one phone, one at a time.</summary>
    [CollectionDefinition("Phone")]
    public sealed class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }
}
