// Stand-in for the Android host: Android.Net (uris, connectivity).
using System;

namespace Android.Net
{
	/// <summary>An Android uri: the string it was parsed from, split as RFC 3986 says.</summary>
	public sealed class Uri : Java.Lang.Object
	{
		readonly string text;
		readonly System.Uri parsed;

		Uri(string text)
		{
			this.text = text;
			System.Uri.TryCreate(text, UriKind.Absolute, out parsed);
		}

		public static Uri Parse(string uriString) { return new Uri(uriString); }

		public static Uri FromFile(Java.IO.File file) { return new Uri("file://" + file.AbsolutePath); }

		public string Scheme { get { int colon = text.IndexOf(':'); return colon > 0 ? text.Substring(0, colon) : null; } }
		/// <summary>What follows the scheme's colon, up to a fragment.</summary>
		public string SchemeSpecificPart
		{
			get
			{
				int colon = text.IndexOf(':');
				string rest = colon < 0 ? text : text.Substring(colon + 1);
				int hash = rest.IndexOf('#');
				return System.Uri.UnescapeDataString(hash < 0 ? rest : rest.Substring(0, hash));
			}
		}

		public string Host { get { return parsed?.Host; } }
		public int Port { get { return parsed == null || parsed.IsDefaultPort ? -1 : parsed.Port; } }
		public string EncodedPath { get { return parsed?.AbsolutePath; } }
		public string Path { get { return parsed == null ? null : System.Uri.UnescapeDataString(parsed.AbsolutePath); } }
		public string Query { get { return parsed == null || parsed.Query.Length == 0 ? null : System.Uri.UnescapeDataString(parsed.Query.Substring(1)); } }
		/// <summary>
		/// A path ending in a slash, such as /a/, gives an empty string here, where Android skips
		/// the empty segment and gives a.
		/// </summary>
		public string LastPathSegment { get { string path = Path; return path == null ? null : path.Substring(path.LastIndexOf('/') + 1); } }

		public override string ToString() { return text; }

		public override bool Equals(object obj) { return obj is Uri other && other.text == text; }

		public override int GetHashCode() { return text.GetHashCode(); }
	}

	public enum ConnectivityType
	{
		Mobile = 0,
		Wifi = 1,
		Ethernet = 9,
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public NetworkInfo(ConnectivityType type) { Type = type; }
		public ConnectivityType Type { get; private set; }
		public bool IsConnected { get; set; } = true;
		public bool IsAvailable { get; set; } = true;
		public bool IsConnectedOrConnecting { get { return IsConnected; } }
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		/// <summary>The device's networks; Wi-Fi is connected unless the device says otherwise.</summary>
		public NetworkInfo Wifi { get; } = new NetworkInfo(ConnectivityType.Wifi);
		public NetworkInfo Mobile { get; } = new NetworkInfo(ConnectivityType.Mobile) { IsConnected = false };

		public NetworkInfo ActiveNetworkInfo { get { return Wifi.IsConnected ? Wifi : Mobile.IsConnected ? Mobile : null; } }

		public NetworkInfo GetNetworkInfo(ConnectivityType networkType)
		{
			return networkType == ConnectivityType.Wifi ? Wifi : networkType == ConnectivityType.Mobile ? Mobile : null;
		}
	}
}
