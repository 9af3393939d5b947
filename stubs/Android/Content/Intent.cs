// Stand-in for the Android host: Android.Content.Intent, IntentFilter and ComponentName.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		ClearWhenTaskReset = 0x00080000,
		NoHistory = 0x40000000,
		ClearTask = 0x00008000,
		GrantReadUriPermission = 0x00000001,
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionEdit = "android.intent.action.EDIT";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
		public const string ActionLocaleChanged = "android.intent.action.LOCALE_CHANGED";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraReferrer = "android.intent.extra.REFERRER";

		Bundle extras;
		readonly List<string> categories = new List<string>();

		public Intent() { }

		public Intent(string action) { Action = action; }

		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

		public Intent(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext, type);
		}

		public Intent(Intent other)
		{
			Action = other.Action;
			Data = other.Data;
			Type = other.Type;
			Flags = other.Flags;
			Component = other.Component;
			categories.AddRange(other.categories);
			if (other.extras != null)
				extras = new Bundle(other.extras);
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string DataString { get { return Data?.ToString(); } }
		public string Scheme { get { return Data?.Scheme; } }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public ComponentName Component { get; set; }
		/// <summary>
		/// Empty rather than null when no category was added, unlike Android's getCategories.
		/// </summary>
		public ICollection<string> Categories { get { return categories; } }

		/// <summary>A copy of the extras, or null when there are none (as on Android).</summary>
		public Bundle Extras { get { return extras == null ? null : new Bundle(extras); } }

		Bundle Values { get { return extras ?? (extras = new Bundle()); } }

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
		public Intent SetType(string type) { Type = type; Data = null; return this; }
		public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		/// <summary>
		/// Kept in a list, so adding a category twice keeps both, where Android's intent holds a
		/// set.
		/// </summary>
		public Intent AddCategory(string category) { categories.Add(category); return this; }
		public Intent SetClass(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); return this; }
		public Intent SetComponent(ComponentName component) { Component = component; return this; }

		public Intent PutExtra(string name, string value) { Values.PutString(name, value); return this; }
		public Intent PutExtra(string name, string[] value) { Values.PutStringArray(name, value); return this; }
		public Intent PutExtra(string name, int value) { Values.PutInt(name, value); return this; }
		public Intent PutExtra(string name, long value) { Values.PutLong(name, value); return this; }
		public Intent PutExtra(string name, bool value) { Values.PutBoolean(name, value); return this; }
		public Intent PutExtra(string name, float value) { Values.PutFloat(name, value); return this; }
		public Intent PutExtra(string name, double value) { Values.PutDouble(name, value); return this; }
		public Intent PutExtra(string name, Bundle value) { Values.PutBundle(name, value); return this; }
		public Intent PutExtra(string name, Java.Lang.Object value) { Values.Put(name, value); return this; }
		public Intent PutExtras(Bundle values) { Values.PutAll(values); return this; }

		public bool HasExtra(string name) { return extras != null && extras.ContainsKey(name); }
		public string GetStringExtra(string name) { return extras?.GetString(name); }
		public string[] GetStringArrayExtra(string name) { return extras?.GetStringArray(name); }
		public int GetIntExtra(string name, int defaultValue) { return extras == null ? defaultValue : extras.GetInt(name, defaultValue); }
		public long GetLongExtra(string name, long defaultValue) { return extras == null ? defaultValue : extras.GetLong(name, defaultValue); }
		public bool GetBooleanExtra(string name, bool defaultValue) { return extras == null ? defaultValue : extras.GetBoolean(name, defaultValue); }
		public Bundle GetBundleExtra(string name) { return extras?.GetBundle(name); }

		/// <summary>A chooser intent around the target, as Android builds it.</summary>
		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.Values.Put(ExtraIntent, target);
			if (title != null)
				chooser.Values.PutString(ExtraTitle, title);
			return chooser;
		}

		public override string ToString()
		{
			// Unlike Android, this prints act= even with no action, leaves out flags and
			// categories, and shows only the class name after cmp= instead of the package/class
			// form.
			return "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Type != null ? " typ=" + Type : "") + (Component != null ? " cmp=" + Component.ClassName : "") + " }";
		}
	}

	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string>();
		readonly List<string> categories = new List<string>();

		public IntentFilter() { }

		public IntentFilter(string action) { AddAction(action); }

		public int Priority { get; set; }

		/// <summary>
		/// Duplicates are added, so CountActions counts a repeated action twice, while Android's
		/// IntentFilter skips an action it already has.
		/// </summary>
		public void AddAction(string action) { actions.Add(action); }

		public void AddCategory(string category) { categories.Add(category); }

		public bool HasAction(string action) { return action != null && actions.Contains(action); }

		public int CountActions() { return actions.Count; }
	}

	public sealed class ComponentName : Java.Lang.Object
	{
		public ComponentName(string packageName, string className)
		{
			PackageName = packageName;
			ClassName = className;
		}

		public ComponentName(Context packageContext, Type type)
		{
			// A null context falls back to AppPackageName, where Android fails on a null context.
			PackageName = packageContext?.PackageName ?? Context.AppPackageName;
			ClassName = Java.Lang.Class.FromType(type).Name;
			Type = type;
		}

		public string PackageName { get; private set; }
		public string ClassName { get; private set; }
		public string ShortClassName { get { return ClassName.StartsWith(PackageName + ".") ? ClassName.Substring(PackageName.Length) : ClassName; } }

		/// <summary>The managed class behind the component, when it is one of the app's classes.</summary>
		public Type Type { get; private set; }

		public override string ToString() { return "ComponentInfo{" + PackageName + "/" + ClassName + "}"; }
	}
}
