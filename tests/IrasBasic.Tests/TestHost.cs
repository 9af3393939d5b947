using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

// The app keeps its project store and database in singletons: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IrasBasic.Tests
{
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
	}
}
