// Stand-in for Xamarin.Forms.Platform.Android: Xamarin.Forms.Forms, which starts Forms on the Android host.
using System;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		/// <summary>The activity Forms was started from.</summary>
		[Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
		public static global::Android.Content.Context Context { get; private set; }

		public static bool IsInitialized { get; private set; }

		/// <summary>Raised when a renderer has made the native view of a Forms element.</summary>
		public static event EventHandler<ViewInitializedEventArgs> ViewInitialized;

		internal static void SendViewInitialized(VisualElement self, global::Android.Views.View nativeView)
		{
			ViewInitialized?.Invoke(self, new ViewInitializedEventArgs { View = self, NativeView = nativeView });
		}

		/// <summary>Sets the platform services (runtime platform "Android", main-thread dispatch, timers),
		/// the device info and idiom, and the system resources that Forms' Application needs.</summary>
		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
#pragma warning disable CS0618
			Context = activity;
#pragma warning restore CS0618
			Device.PlatformServices = new AndroidPlatformServices(activity);
			var info = new AndroidDeviceInfo(activity);
			Device.Info = info;
			Device.SetIdiom(info.ScaledScreenSize.Width >= 600 && info.ScaledScreenSize.Height >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
			if (!IsInitialized)
				DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
			IsInitialized = true;
		}
	}
}
