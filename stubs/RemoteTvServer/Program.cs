// Stand-in for the remote TV server the program talks to (the server itself is not part of this
// project). Serves the remote TV protocol over HTTP on 127.0.0.1 from the files in its Data folder
// and answers the SSDP search for StreamingServer devices on a UDP port of 127.0.0.1.
//
//   mono RemoteTvServer.exe [-port 8000] [-ssdpport 1900] [-name <friendly name>] [-data <folder>]
//
// Stops on SIGINT (Ctrl+C) or SIGTERM, sending ssdp:byebye to every client that searched.
using System;
using Mono.Unix;
using Mono.Unix.Native;

namespace RemoteTvServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = 8000;
			int ssdpPort = 1900;
			string name = Environment.MachineName;
			string dataFolder = Server.DefaultDataFolder;

			for (int i = 0; i < args.Length; i += 2)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i].TrimStart('-', '/').ToLowerInvariant())
				{
					case "port": port = int.Parse(value); break;
					case "ssdpport": ssdpPort = int.Parse(value); break;
					case "name": name = value; break;
					case "data": dataFolder = value; break;
					default:
						Console.Error.WriteLine("usage: RemoteTvServer.exe [-port 8000] [-ssdpport 1900] [-name <name>] [-data <folder>]");
						return 1;
				}
			}

			Server server = Server.Start(dataFolder, port, ssdpPort, name);
			UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
			server.Stop();
			return 0;
		}
	}
}
