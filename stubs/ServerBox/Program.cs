// The ServerBox stand-in: start line and typed commands. Stands in for the ServerBox in front of
// the fire alarm panel; the app connects to it at 127.0.0.1:PORT with https off.
//   dotnet run --project stubs/ServerBox -- --port 8080 [--data FILE]
// Commands on standard input, one a line:
//   event LEVEL BMZ GROUP DETECTOR TEXT   a new event arrives
//   clear ID                              the event goes
//   state                                 prints the box's state
//   stop / start                          takes the box offline / back online (same port)
//   quit
using System;
using System.IO;
using System.Linq;

namespace ServerBox
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			string data = Path.Combine(AppContext.BaseDirectory, "box.json");
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[++i]);
				else if (args[i] == "--data") data = args[++i];
			}
			var box = new Box(data);
			var http = new BoxHttp(box);
			Console.WriteLine("ServerBox listening on 127.0.0.1:" + http.Start(port));
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				Console.WriteLine(Run(box, http, line));
			}
			http.Stop();
			return 0;
		}

		/// <summary>One typed command; returns what to print.</summary>
		public static string Run(Box box, BoxHttp http, string line)
		{
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (w.FirstOrDefault())
				{
					case "event" when w.Length >= 6:
						return "event " + box.NewEvent(int.Parse(w[1]), int.Parse(w[2]), long.Parse(w[3]), int.Parse(w[4]), string.Join(" ", w.Skip(5)));
					case "clear" when w.Length == 2:
						return box.Clear(int.Parse(w[1])) ? "cleared " + w[1] : "no event " + w[1];
					case "state":
						return box.State();
					case "stop":
						http.Stop();
						return "offline";
					case "start":
						return "ServerBox listening on 127.0.0.1:" + (http.Running ? http.Port : http.Start(0));
					case null:
						return "";
				}
			}
			catch (FormatException)
			{
			}
			return "commands: event LEVEL BMZ GROUP DETECTOR TEXT | clear ID | state | stop | start | quit";
		}
	}
}
