// Stand-in for the Android device: the app's main thread, one looper that runs what is posted to it in turn.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace AndroidDevice
{
	public sealed class Looper : SynchronizationContext
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		readonly Thread thread;
		int pending;

		public Looper()
		{
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		/// <summary>Raised on the main thread for an exception that nothing in the app caught.</summary>
		public event Action<Exception> Crashed;

		public bool IsCurrent { get { return Thread.CurrentThread == thread; } }

		public override void Post(SendOrPostCallback d, object state)
		{
			Interlocked.Increment(ref pending);
			queue.Add(() => d(state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (IsCurrent)
			{
				d(state);
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(_ =>
				{
					try { d(state); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				}, null);
				done.Wait();
			}
			if (error != null)
				throw new AggregateException(error);
		}

		public override SynchronizationContext CreateCopy() { return this; }

		/// <summary>Runs the action on the main thread and waits for it.</summary>
		public void Run(Action action) { Send(_ => action(), null); }

		/// <summary>Waits until the main thread has had nothing to do for a short while (at most the timeout).</summary>
		public void WaitIdle(int timeoutMs = 15000)
		{
			var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			int quiet = 0;
			while (quiet < 3 && DateTime.UtcNow < until)
			{
				Thread.Sleep(50);
				quiet = Volatile.Read(ref pending) == 0 ? quiet + 1 : 0;
			}
		}

		void Loop()
		{
			SetSynchronizationContext(this);
			foreach (var action in queue.GetConsumingEnumerable())
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Crashed?.Invoke(e);
				}
				finally
				{
					Interlocked.Decrement(ref pending);
				}
			}
		}
	}
}
