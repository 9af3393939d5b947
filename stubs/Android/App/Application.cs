// Stand-in for the Android host: Android.App.Application and the main thread it posts to.
using System;
using System.Threading;
using Android.Content;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
	}

	public class Application : ContextWrapper
	{
		static Application current;

		public Application() { }

		/// <summary>The running app's Application; a plain one until the device creates the app's own.</summary>
		public static Context Context
		{
			get
			{
				if (current == null)
					Interlocked.CompareExchange(ref current, new Application(), null);
				return current;
			}
		}

		/// <summary>Makes this the running app's Application (the device calls it when it starts the app).</summary>
		public void Attach() { current = this; }

		public override Context ApplicationContext { get { return this; } }

		/// <summary>The main thread's context (the device's looper sets it); null means: run in place.</summary>
		public static SynchronizationContext SynchronizationContext { get; set; }

		public virtual void OnCreate() { }

		public virtual void OnTerminate() { }

		/// <summary>Queues the action on the main thread, or runs it in place when there is no main thread.</summary>
		internal static void PostToMainThread(Action action)
		{
			var main = SynchronizationContext;
			if (main != null)
				main.Post(_ => action(), null);
			else
				action();
		}

		/// <summary>Runs the action on the main thread: in place when already on it (or when there is none), else queued.
		/// Like every call into Java, it throws StackOverflowError when the thread's stack is (nearly) used up.</summary>
		internal static void RunOnMainThread(Action action)
		{
			if (!System.Runtime.CompilerServices.RuntimeHelpers.TryEnsureSufficientExecutionStack())
				throw new Java.Lang.StackOverflowError("stack size exhausted in runOnUiThread");
			var main = SynchronizationContext;
			if (main == null || main == SynchronizationContext.Current)
				action();
			else
				main.Post(_ => action(), null);
		}
	}
}
