/*
 * Gathers small shared helpers: starting actions on new tasks, with or without a prior wait
 * through Database.SleepBetweenTries, formatting a request URL, an int comparer, a JSON loader
 * that reports success through an out flag, and a singleton Logger. Logger creates its one
 * instance on first access to Instance. Start must run before anything is queued, because it
 * creates the queue and the endless loop that dequeues under the shared lock and passes each
 * message to HandleMessage. BuildMessage and Combine lay out byte messages, and Escape wraps and
 * escapes a byte array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using A;
using IrasBasic.Api;

namespace IrasBasic
{
	internal static class Common
	{
		public static JSONRevisionOverviewElement revisionElement;

		public static int LO_VERSION = 0;

		/// <summary>
		/// Unlike the delayed overload, this one returns the started task, so the caller can wait
		/// on it or observe its faults.
		/// </summary>
		internal static Task Do(Action action)
		{
			Task task = new Task(action);
			task.Start();
			return task;
		}

		/// <summary>
		/// The task runs Database.SleepBetweenTries with the delay before the action, so the action always
		/// follows that call on the same task.
		/// </summary>
		internal static void Do(int delay, Action action)
		{
			Task task = new Task(() =>
			{
				Database.SleepBetweenTries(delay);

				action();
			});

			task.Start();
		}

		public static string GetGCMRequestUrl(int intervalInSecons, uint AppID, int KeyId)
		{
			// The format string comes from HI.C, and the interval, app id and key id fill its
			// arguments in that order.
			return string.Format(HI.C(36293), intervalInSecons, AppID, KeyId);
		}
		internal sealed class IntComparer : IComparer<int>
		{
			/// <summary>
			/// The result values come from II.C. Comparing instead of subtracting avoids overflow
			/// for extreme inputs such as int.MinValue against 1.
			/// </summary>
			public int Compare(int x, int y)
			{
				if (x < y)
				{
					return II.C(25432);
				}

				if (x > y)
				{
					return II.C(25436);
				}

				return II.C(25440);
			}
		}
	}

	/// <summary>
	/// Loads objects from JSON text.
	/// </summary>
	internal static class JsonLoader
	{
		/// <summary>
		/// Discards the success flag, so the caller cannot tell a failed load from a default
		/// instance.
		/// </summary>
		internal static T JDeserialize<T>(this string source) where T : new()
		{
			bool _;
			return JDeserialize<T>(source, out _);
		}

		/// <summary>
		/// Tries to load.
		/// </summary>
		/// <returns>The loaded instance.</returns>
		/// <param name="source">Source.</param>
		/// <param name="deserialized">Deserialized.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		internal static T JDeserialize<T>(this string source, out bool deserialized) where T : new()
		{
			// Created before the try, so the empty and marker paths return a default-constructed
			// instance rather than null.
			T t = new T();
			deserialized = false;
			try
			{
				// Empty text is logged but still counts as deserialized.
				if (source == string.Empty)
				{
					Logger.Write((LogChannel)II.C(12517), HI.C(36316));
					deserialized = true;
					return t;
				}

				if (source == HI.C(36339))
				{
					deserialized = true;
					return t;
				}

				// Only a source without this marker is handed to Json.NET.
				if (!source.Contains(HI.C(36344)))
				{
					// Json.NET can yield null here, for example for the text "null". That replaces
					// the default instance, is logged, and is still reported as deserialized.
					t = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(source);
					deserialized = true;

					if (t == null)
					{
						Logger.Write((LogChannel)II.C(12525), HI.C(36359) + source);
					}

					return t;
				}
				// Text containing the marker is never parsed and returns the default instance,
				// flagged as success.
				deserialized = true;
				return t;
			}
			catch (Exception ex)
			{
				// If Json.NET throws, the assignment never happens, so the default-constructed
				// instance is returned with the flag false.
				Logger.Write((LogChannel)II.C(12533), HI.C(36410) + ex);
				Logger.Write((LogChannel)II.C(12537), HI.C(36471) + source);

				if (t == null)
				{
					Logger.Write((LogChannel)II.C(12541), HI.C(36504) + ex.Message + HI.C(36541) + ex.StackTrace);
					Logger.Write((LogChannel)II.C(12545), HI.C(36359) + source);
				}

				deserialized = false;
				return t;
			}
		}
	}

	internal sealed class Logger
	{
		/// <summary>
		/// Stays null until Start runs.
		/// </summary>
		private static Queue<byte[]> logQueue;

		private bool started;
		private string activeTag;
		private int intervalSeconds;
		private Task task;
		private bool hasThreadDispose;
		private static Logger self;
		private static int inBytePool;
		private bool active;
		private object baselogsLock;
		private bool writeToCloud;
		private bool writeLocalLog;
		private string dataLogging;
		private bool fileLogging;
		private List<LogChannel> logWriters;
		private static byte marker;

		/// <summary>
		/// The first access builds the instance with its lock, two flags taken from II.C and an
		/// empty writer list. Every later access reuses it.
		/// </summary>
		private static Logger Instance
		{
			get
			{
				if (self == null)
				{
					self = new Logger();
					self.baselogsLock = new object();
					self.active = II.C(12577) != 0;
					self.writeLocalLog = II.C(12581) != 0;
					self.logWriters = new List<LogChannel>();
				}

				return self;
			}
		}

		/// <summary>
		/// The tag and interval are overwritten on every call, even after the logger has started.
		/// </summary>
		internal static void Start(string debugTag, int debugIntervalSeconds)
		{
			Logger.Instance.activeTag = debugTag;
			Logger.Instance.intervalSeconds = debugIntervalSeconds;

			// The started flag guards against a second start; the worker tasks and queue are
			// created only once.
			if (!Logger.Instance.started)
			{
				Logger.Instance.started = true;

				Logger.Instance.task = new Task(Logger.Instance.Run);
				Logger.Instance.task.Start();

				logQueue = new Queue<byte[]>();

				Task queueTask = new Task(() =>
					{
						// Count is read outside the lock and Dequeue runs inside it. The loop
						// sleeps after every pass, whether or not a message was handled.
						while (true)
						{
							if (logQueue.Count > 0)
							{
								byte[] message = null;

								lock (Logger.Instance.baselogsLock)
								{
									message = logQueue.Dequeue();
								}

								if (message != null)
								{
									Logger.Instance.HandleMessage(message);
								}
							}

							Database.SleepBetweenTries(II.C(25452));
						}
					});

				queueTask.Start();
			}
		}

		private void Run()
		{
		}

		/// <summary>
		/// Sets active to true whatever the value Instance first gave it.
		/// </summary>
		internal static void EnableDelay(string dataLogging, bool fileLogging)
		{
			Logger.Instance.fileLogging = fileLogging;
			Logger.Instance.active = true;
			Logger.Instance.dataLogging = dataLogging;
		}

		internal static void WriteToCloud()
		{
			Logger.Instance.writeToCloud = true;
			Write(II.C(12565), HI.C(36578));
		}

		internal static void WriteLocalLogg()
		{
			Logger.Instance.writeLocalLog = true;
			Write(II.C(12573), HI.C(36617));
		}

		internal static void Write(object index, string str, params object[] param)
		{
			Write(index, string.Format(str, param));
		}

		internal static void AddLogWriter(LogChannel logWriter)
		{
			Logger.Instance.logWriters.Add(logWriter);
		}

		internal static void RemoveLogWriters()
		{
			Logger.Instance.logWriters.Clear();
		}

		internal static void Write(object index, string str)
		{
		}

		internal static void Write(object index, string str, string str2)
		{
			// The second string is UTF-8 encoded and then Base64 encoded. A null value becomes a
			// fixed text from HI.C.
			string msg = (str2 != null) ? System.Convert.ToBase64String(Encoding.UTF8.GetBytes(str2)) : HI.C(36656);

			Write(index, str + HI.C(36675) + msg);
		}

		private void HandleMessage(byte[] msgbase)
		{
			return;
		}

		internal byte[] Escape(byte[] byteData)
		{
			// Sized for the worst case: every input byte expanded, plus room for the opening and
			// closing bytes. The array is trimmed to the used length at the end.
			byte[] ret = new byte[byteData.Length * II.C(12585) + II.C(12589)];
			int retindex = 0;

			ret[retindex++] = (byte)II.C(12601);
			for (int i = 0; i < byteData.Length; i += 1)
			{
				// A byte that matches the masked test is written as a prefix byte followed by a
				// masked copy. Any other byte is copied unchanged.
				if ((byte)(II.C(12609) & (byteData[i] & II.C(12613))) == II.C(12617))
				{
					ret[retindex++] = (byte)II.C(12625);
					ret[retindex++] = (byte)(II.C(12633) & (byteData[i] & II.C(12637)));
				}
				else
				{
					ret[retindex++] = byteData[i];
				}
			}
			ret[retindex++] = (byte)II.C(12653);

			byte[] result = new byte[retindex];
			System.Buffer.BlockCopy(ret, 0, result, 0, retindex);
			return result;
		}

		/// <summary>
		/// Layout: one type byte (the enum truncated to its low byte), eight bytes of local
		/// DateTime ticks and four bytes of sender, all in machine byte order, then the payload if
		/// present. A 10-byte payload gives 23 bytes.
		/// </summary>
		private static byte[] BuildMessage(MessageType msgType, int sender, byte[] msg)
		{
			if (msg != null)
			{
				return Combine(
					new byte[] { (byte)msgType },
					BitConverter.GetBytes(DateTime.Now.Ticks),
					BitConverter.GetBytes(sender),
					msg);
			}
			else
			{
				return Combine(
					new byte[] { (byte)msgType },
					BitConverter.GetBytes(DateTime.Now.Ticks),
					BitConverter.GetBytes(sender));
			}
		}

		/// <summary>
		/// Each part is copied at a running offset. For parts of 1, 8 and 4 bytes, the offsets are
		/// 0, 1 and 9, for 13 bytes in total.
		/// </summary>
		private static byte[] Combine(params byte[][] parts)
		{
			byte[] message = new byte[parts.Sum(part => part.Length)];

			int indexer = 0;
			for (int i = 0; i < parts.Length; i += 1)
			{
				byte[] single = parts[i];
				Buffer.BlockCopy(single, 0, message, indexer, single.Length);
				indexer += single.Length;
			}

			return message;
		}

		private enum MessageType : int
		{
			Nested = 1,
			InnerNested = 2
		}

		private enum EscapeByte : int
		{
			UTF_B1 = 207,
			UTF_B2 = 239,
			UTF_B3 = 255,
		}

		private enum Slot : int
		{
			CTArr = 0,
			First = 1,
			Second = 2,
		}
	}

	/// <summary>
	/// Plain holder for two switches and a layer id.
	/// </summary>
	internal sealed class LayerFilterCell
	{
		private Xamarin.Forms.Switch comming;
		private Xamarin.Forms.Switch going;
		private int layerid;

		internal Xamarin.Forms.Switch Comming { get { return comming; } set { comming = value; } }

		internal Xamarin.Forms.Switch Going { get { return going; } set { going = value; } }

		internal int Layerid { get { return layerid; } set { layerid = value; } }
	}
}
