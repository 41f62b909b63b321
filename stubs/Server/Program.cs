// Stand-in for the app's backend, run alone: dotnet run --project stubs/Server [-- --port N] (or env GARVIRO_PORT; default 5080).
using System.Runtime.InteropServices;
using GarviRo.Server;

var port = 5080;
var i = Array.IndexOf(args, "--port");
if (i >= 0 && i + 1 < args.Length)
{
    port = int.Parse(args[i + 1]);
}
else if (int.TryParse(Environment.GetEnvironmentVariable("GARVIRO_PORT"), out var fromEnv))
{
    port = fromEnv;
}
using var host = ServerHost.Start(port);
Console.WriteLine(host.BaseUrl);
var stop = new ManualResetEventSlim();
void Stop(PosixSignalContext signal)
{
    signal.Cancel = true;
    stop.Set();
}
using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);
stop.Wait();
