using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using A;
using Newtonsoft.Json.Linq;
using ServerBox;
using Xunit;
using ZenteRen;

// The app keeps its project store and database in singletons: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IrasBasic.Tests
{
	/// <summary>What the tests share: the box stand-in in-process, a fresh store, projects pointing at the box, waiting.</summary>
	internal static class TestHost
	{
		/// <summary>
		/// The app waits for its requests in pool threads (.Result), the poll and the levels with
		/// 255 ms; on a two-core host the pool grows too slowly for that, as a phone's does not.
		/// </summary>
		[ModuleInitializer]
		internal static void Init()
		{
			ThreadPool.SetMinThreads(16, 16);
		}

		/// <summary>The box stand-in (its data from box.json, or from file), served on a free loopback port.</summary>
		internal static BoxHttp StartBox(out Box box, string file = null)
		{
			box = new Box(file ?? Path.Combine(AppContext.BaseDirectory, "box.json"));
			var http = new BoxHttp(box);
			http.Start(0);
			return http;
		}

		internal static BoxHttp StartBox()
		{
			return StartBox(out Box _);
		}

		/// <summary>
		/// A fresh store: its database in a new folder (returned), the language English as MainActivity
		/// sets it at start; reload: the store's project list is read anew from it (empty).
		/// </summary>
		internal static string NewStore(bool reload = false)
		{
			Txt.CurrentLanguage = Txt.CurrentLanguageEN;
			string folder = Path.Combine(Path.GetTempPath(), "iras-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			LocalStorage.SetFileName(Path.Combine(folder, "IrasCacheDB.db3"));
			LocalStorage.CheckTables();
			if (reload)
			{
				ProjectStore.Instance.ReloadProjects();
			}
			return folder;
		}

		/// <summary>A project pointing at the box on port (push off: registering a token needs the background service).</summary>
		internal static IrasProject Project(int port, string password = "iras", bool pushOff = false)
		{
			return new IrasProject(new IrasProjectUserSettings { ServerUrl = "127.0.0.1:" + port, UserName = "admin", Password = password, IsHttpsEnabled = false, PushNotificationOff = pushOff });
		}

		/// <summary>A project of a fresh store whose list was read anew, pointing at the box.</summary>
		internal static IrasProject NewProject(int port, string password = "iras")
		{
			NewStore(true);
			return Project(port, password);
		}

		/// <summary>The project added to the store and selected, as the drawer leaves it.</summary>
		internal static IrasProject Selected(IrasProject project)
		{
			ProjectStore.Instance.AddProject(project);
			ProjectStore.Instance.SelectedProject = project;
			return project;
		}

		/// <summary>A project of a fresh store (push off), logged in to the box as the store's first polls leave it (the login brings board-cfg).</summary>
		internal static IrasProject Connected(BoxHttp http, int polls)
		{
			NewStore();
			var project = Project(http.Port, pushOff: true);
			for (int i = 0; i < polls; i++)
			{
				project.DoWork();
			}
			return project;
		}

		internal static void WaitFor(Func<bool> condition, int interval = 50)
		{
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Thread.Sleep(interval);
			}
		}

		/// <summary>What runs after DoWork's awaits (it is async void) stays on this context instead of the pool.</summary>
		private sealed class InPlace : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				try { d(state); } catch (Exception) { }
			}
		}

		/// <summary>A poll, as ProjectStore's loop makes it: what DoWork runs after its awaits stays on this thread, what it throws there is kept from the test process.</summary>
		internal static void Poll(IrasProject project)
		{
			SynchronizationContext.SetSynchronizationContext(new InPlace());
			project.DoWork();
			SynchronizationContext.SetSynchronizationContext(null);
		}

		internal static int BoxRevisionMode(Box box)
		{
			return (int)JObject.Parse(box.State())["revision"]["mode"];
		}
	}
}
