// Stand-in for Xamarin.Forms.Platform.Android: the platform services, ticker, device info and system resources Forms runs on.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public class AndroidPlatformServices : IPlatformServices
	{
		static readonly HttpClient http = new HttpClient();
		readonly global::Android.Content.Context context;

		public AndroidPlatformServices(global::Android.Content.Context context) { this.context = context; }

		/// <summary>
		/// Always false here, so callers run actions inline from any thread; Xamarin.Forms on
		/// Android answers true when the caller is off the main looper.
		/// </summary>
		public bool IsInvokeRequired { get { return false; } }

		public string RuntimePlatform { get { return Device.Android; } }

		/// <summary>
		/// Fixed to Light; Xamarin.Forms reads the night mode of the current configuration instead.
		/// </summary>
		public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }

		public void BeginInvokeOnMainThread(Action action) { global::Android.App.Application.PostToMainThread(action); }

		/// <summary>Calls the callback on the main thread every interval until it returns false.</summary>
		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => BeginInvokeOnMainThread(() =>
			{
				if (callback())
					timer.Change(interval, Timeout.InfiniteTimeSpan);
				else
					timer.Dispose();
			}), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
			timer.Change(interval, Timeout.InfiniteTimeSpan);
		}

		public Ticker CreateTicker() { return new AndroidTicker(); }

		public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }

		public string GetHash(string input) { return GetMD5Hash(input); }

		public string GetMD5Hash(string input)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
			var hex = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
				hex.Append(b.ToString("x2"));
			return hex.ToString();
		}

		/// <summary>The Android font sizes (sp) of the named sizes.</summary>
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Body: return 16;
				case NamedSize.Caption: return 12;
				case NamedSize.Header: return 96;
				case NamedSize.Subtitle: return 16;
				case NamedSize.Title: return 24;
				default:
					if (targetElementType != null && (typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) || typeof(Picker).IsAssignableFrom(targetElementType)))
						return 18;
					return 14;
			}
		}

		public Color GetNamedColor(string name) { return Color.Default; }

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
			if (!response.IsSuccessStatusCode)
				return null;
			return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
		}

		public IIsolatedStorageFile GetUserStoreForApplication() { return new IsolatedStorage(context.FilesDir.Path); }

		public void OpenUriAction(Uri uri)
		{
			var intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString()));
			intent.AddFlags(global::Android.Content.ActivityFlags.NewTask);
			context.StartActivity(intent);
		}

		/// <summary>Nothing is drawn, so a native view has no size of its own.</summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			// Xamarin.Forms measures the element's native view here; this stub gives 0 by 0 for
			// every element.
			return new SizeRequest(new Size(0, 0));
		}

		public void QuitApplication()
		{
			if (context is global::Android.App.Activity activity)
				activity.Finish();
		}

		sealed class IsolatedStorage : IIsolatedStorageFile
		{
			readonly string root;

			public IsolatedStorage(string root) { this.root = root; }

			string Full(string path) { return Path.Combine(root, path); }

			public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
			public Task<bool> GetDirectoryExistsAsync(string path) { return Task.FromResult(Directory.Exists(Full(path))); }
			public Task<bool> GetFileExistsAsync(string path) { return Task.FromResult(File.Exists(Full(path))); }
			public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) { return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path)))); }
			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) { return Task.FromResult<Stream>(new FileStream(Full(path), mode, access)); }
			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) { return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share)); }
		}
	}

	/// <summary>Drives Forms animations: a signal every 16 ms on the main thread while enabled.</summary>
	public class AndroidTicker : Ticker
	{
		Timer timer;

		protected override void EnableTimer()
		{
			// A fixed 16 ms timer; the Xamarin.Forms ticker is driven by a ValueAnimator instead.
			timer = new Timer(_ => global::Android.App.Application.PostToMainThread(() => SendSignals()), null, 16, 16);
		}

		protected override void DisableTimer()
		{
			timer?.Dispose();
			timer = null;
		}
	}

	/// <summary>The screen's size and density, from the display metrics.</summary>
	public class AndroidDeviceInfo : DeviceInfo
	{
		readonly global::Android.Util.DisplayMetrics metrics;

		public AndroidDeviceInfo(global::Android.Content.Context context)
		{
			metrics = context.Resources.DisplayMetrics;
			// Orientation is set only once here; Xamarin.Forms updates it when the configuration
			// changes, so turning the device leaves this value as it was.
			CurrentOrientation = metrics.WidthPixels >= metrics.HeightPixels ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
		}

		public override Size PixelScreenSize { get { return new Size(metrics.WidthPixels, metrics.HeightPixels); } }

		public override Size ScaledScreenSize { get { return new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density); } }

		public override double ScalingFactor { get { return metrics.Density; } }
	}

	/// <summary>The system styles Forms asks for (Device.Styles), as the Android platform gives them.</summary>
	public class AndroidSystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			var resources = new ResourceDictionary();
			// Fixed font sizes; Xamarin.Forms builds these styles from the Android theme's text
			// appearances.
			resources[Device.Styles.TitleStyleKey] = LabelStyle(22);
			resources[Device.Styles.SubtitleStyleKey] = LabelStyle(17);
			resources[Device.Styles.BodyStyleKey] = LabelStyle(14);
			resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
			resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(17);
			resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
			return resources;
		}

		static Style LabelStyle(double fontSize)
		{
			var style = new Style(typeof(Label));
			style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
			return style;
		}
	}
}
