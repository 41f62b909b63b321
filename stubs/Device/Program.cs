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
            Console.WriteLine(session.Screen.Print());
            while (true)
            {
                if (!Console.IsInputRedirected)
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
