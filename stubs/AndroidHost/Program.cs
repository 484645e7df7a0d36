// Stand-in for the Android host: runs GarriTix headless; commands come from stdin, what the phone shows goes to stdout.
using AndroidHost;

var data = "./.garritix";
for (var i = 0; i < args.Length - 1; i++)
    if (args[i] == "--data")
        data = args[i + 1];

using var host = new HostRuntime(Console.Out);
host.Start(GarriTix.MauiProgram.CreateMauiApp, data);
for (var line = Console.ReadLine(); line != null && host.Running; line = host.Running ? Console.ReadLine() : null)
    host.Execute(line);
if (host.Running)
    host.WaitIdle();
