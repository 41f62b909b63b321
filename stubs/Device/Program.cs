// The program a user starts: the GarviRo app on the phone stand-in against the backend stand-in. It prints the
// phone's screen, then reads one command a line from standard input and prints the screen after each.
using System;
using GarviRo.StandIn;
using Xamarin.Forms.Platform.Android;

namespace GarviRo.StandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var session = PhoneSession.Start();
            Console.WriteLine("GarviRo on the phone stand-in (backend: " + session.ServiceUrl + ")");
            Console.WriteLine("commands: " + PhoneScreen.Help);
            // The first frame (the splash at work), then the screen once the start-up has settled.
            Console.WriteLine(session.FirstFrame);
            Console.WriteLine(session.Screen.Print());
            while (true)
            {
                // The prompt; a script (or a test) that feeds the commands reads it as the end of each screen.
                if (Console.IsInputRedirected)
                    Console.WriteLine(">");
                else
                    Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null)
                    break;
                var text = session.Screen.Run(line);
                if (session.Screen.HasQuit)
                    break;
                Console.WriteLine(text);
            }
            session.Dispose();
            Environment.Exit(0);
            return 0;
        }
    }
}
