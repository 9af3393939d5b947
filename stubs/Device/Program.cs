// Stand-in for the Android device: the console program. Starts the app, then reads the user's commands,
// one a line, and prints the screen after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace AndroidDevice
{
	public static class Program
	{
		const string Help = "commands: tap N | longtap N | type N TEXT | item N POS | back | menu | wait MS | start ACTIVITY [key=value…] [--ei|--el KEY N] [-a ACTION] [-d URI] | push key=value… | token | broadcast ACTION [-d URI] | locale LANG | notification N | screen | quit";

		public static int Main(string[] args)
		{
			string data = Path.Combine(Path.GetTempPath(), "android-device");
			for (int i = 0; i < args.Length; i++)
				if (args[i] == "--data" && i + 1 < args.Length)
					data = args[++i];
			// The screen and what the device shows go to standard output; the app's own console
			// writes go to standard error, as an app's output goes to logcat.
			// The app waits for its requests on pool threads (.Result) with timeouts of 255 ms; a
			// two-core host grows the pool too slowly for that, as a phone's does not.
			ThreadPool.SetMinThreads(16, 16);
			var output = Console.Out;
			Console.SetOut(Console.Error);
			Action<string> print = line => { lock (output) output.WriteLine(line); };

			var phone = new Phone(data, print);
			phone.Boot();
			var screen = new Screen(phone);
			print(screen.Render());

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0)
					continue;
				if (line == "quit")
					break;
				try
				{
					Do(phone, screen, line, print);
				}
				catch (Exception e)
				{
					print("! " + (e is System.Reflection.TargetInvocationException || e is AggregateException ? e.InnerException ?? e : e).Message);
				}
				phone.Main.WaitIdle();
				print(screen.Render());
			}
			print("* quit");
			return 0;
		}

		static void Do(Phone phone, Screen screen, string line, Action<string> print)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int Number(int i) { return int.Parse(words[i]); }
			switch (words[0])
			{
				case "tap": screen.Tap(Number(1)); break;
				case "longtap": screen.LongTap(Number(1)); break;
				case "type": screen.Type(Number(1), words.Length > 2 ? line.Substring(line.IndexOf(words[2], line.IndexOf(words[1]) + words[1].Length)) : ""); break;
				case "item": screen.Item(Number(1), Number(2)); break;
				case "back": screen.Back(); break;
				case "menu": screen.Menu(); break;
				case "wait": Thread.Sleep(Number(1)); break;
				case "screen": break;
				case "start": Start(phone, words); break;
				case "push": phone.Push(Pairs(words.Skip(1))); break;
				case "token": phone.RefreshToken(); break;
				case "broadcast": phone.Broadcast(words[1], words.Length > 3 && words[2] == "-d" ? words[3] : null); break;
				case "locale": phone.SetLocale(words[1]); break;
				case "notification": phone.OpenNotification(Number(1)); break;
				default: print("! " + Help); break;
			}
		}

		static Dictionary<string, string> Pairs(IEnumerable<string> words)
		{
			return words.Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
		}

		/// <summary>As `am start -n`: the activity of that (simple or full) class name, with string extras;
		/// `--ei KEY N` and `--el KEY N` give an int and a long extra, `-a ACTION` and `-d URI` the action and
		/// the data, as am's options do.</summary>
		static void Start(Phone phone, string[] words)
		{
			var type = phone.App.GetTypes().FirstOrDefault(t => typeof(Android.App.Activity).IsAssignableFrom(t) && (t.Name == words[1] || t.FullName == words[1]))
				?? throw new ArgumentException("the app has no activity " + words[1]);
			var intent = new Android.Content.Intent(phone.Application, type);
			var rest = new List<string>();
			for (int i = 2; i < words.Length; i++)
			{
				if ((words[i] == "--ei" || words[i] == "--el") && i + 2 < words.Length)
				{
					if (words[i] == "--ei")
						intent.PutExtra(words[i + 1], int.Parse(words[i + 2]));
					else
						intent.PutExtra(words[i + 1], long.Parse(words[i + 2]));
					i += 2;
				}
				else if ((words[i] == "-a" || words[i] == "-d") && i + 1 < words.Length)
				{
					if (words[i] == "-a")
						intent.SetAction(words[i + 1]);
					else
						intent.SetData(Android.Net.Uri.Parse(words[i + 1]));
					i += 1;
				}
				else
					rest.Add(words[i]);
			}
			foreach (var pair in Pairs(rest))
				intent.PutExtra(pair.Key, pair.Value);
			phone.Main.Run(() => phone.Launch(intent, null, null, -1));
		}
	}
}
