// Stand-in for the game's servers and Kakao's API, started by: dotnet run --project stubs/Servers -- --port 8765 --data DIR
using System;
using System.Threading;
using Servers;

int port = 8765;
string data = "server-data";
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--data") data = args[i + 1];
}
using (new StandInServer(port, data))
{
    Console.WriteLine("Serving on http://127.0.0.1:" + port + "/ with data in " + data);
    Thread.Sleep(Timeout.Infinite);
}
