// Stand-in for the Android host: the Android.App manifest attributes.
using System;
using Android.Content.PM;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public string Name { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public bool Exported { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
		public LaunchMode LaunchMode { get; set; }
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3,
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ServiceAttribute : Attribute
	{
		public string Label { get; set; }
		public string Name { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Exported { get; set; }
		public string Permission { get; set; }
		public string Process { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; private set; }
		public string[] Categories { get; set; }
		public string DataScheme { get; set; }
		public string DataHost { get; set; }
		public string DataPath { get; set; }
		public string DataPathPattern { get; set; }
		public string DataPathPrefix { get; set; }
		public string DataMimeType { get; set; }
		public int Priority { get; set; }
		public string Label { get; set; }
		public string Icon { get; set; }
	}
}
