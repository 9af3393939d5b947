using System.Collections.Generic;

namespace IrasBasic
{
	/// <summary>
	/// App-wide settings of the protocol layer.
	/// </summary>
	public sealed class IrasBasicSettings
	{
		private static readonly IrasBasicSettings defaultSettings = new IrasBasicSettings();

		private readonly SerialChecker serailChecker = new SerialChecker();

		public static IrasBasicSettings Default
		{
			get { return defaultSettings; }
		}

		/// <summary>
		/// Configuration version last seen per box identifier.
		/// </summary>
		public SerialChecker SerailChecker
		{
			get { return serailChecker; }
		}

		public sealed class SerialChecker
		{
			private readonly Dictionary<string, int> configVersions = new Dictionary<string, int>();

			public void SetBoxId(string boxIdentifier, int configVersion)
			{
				lock (configVersions)
				{
					configVersions[boxIdentifier] = configVersion;
				}
			}
		}
	}
}
