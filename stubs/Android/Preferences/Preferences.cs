// Stand-in for the Android host: Android.Preferences (preference screens; reading their XML is the device's part).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Preferences
{
	public class PreferenceManager : Java.Lang.Object
	{
		internal PreferenceManager(Context context) { SharedPreferences = GetDefaultSharedPreferences(context); }

		public ISharedPreferences SharedPreferences { get; private set; }

		/// <summary>The app's default preferences: the store named "&lt;package&gt;_preferences".</summary>
		public static ISharedPreferences GetDefaultSharedPreferences(Context context)
		{
			return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
		}
	}

	public class Preference : Java.Lang.Object
	{
		public Preference(Context context) { Context = context; }

		public Context Context { get; private set; }
		public string Key { get; set; }
		public string Title { get; set; }
		public string Summary { get; set; }
		public bool Enabled { get; set; } = true;

		/// <summary>The manager of the screen the preference is on.</summary>
		public PreferenceManager PreferenceManager { get; internal set; }
	}

	/// <summary>A preference that is on or off: its key's stored boolean.</summary>
	public class TwoStatePreference : Preference
	{
		public TwoStatePreference(Context context) : base(context) { }

		public bool Checked
		{
			get { return PreferenceManager != null && PreferenceManager.SharedPreferences.GetBoolean(Key, false); }
			set { PreferenceManager?.SharedPreferences.Edit().PutBoolean(Key, value).Commit(); }
		}
	}

	public class CheckBoxPreference : TwoStatePreference
	{
		public CheckBoxPreference(Context context) : base(context) { }
	}

	public class DialogPreference : Preference
	{
		public DialogPreference(Context context) : base(context) { }

		public string DialogTitle { get; set; }
	}

	public class EditTextPreference : DialogPreference
	{
		public EditTextPreference(Context context) : base(context) { }

		/// <summary>The stored text of the preference's key.</summary>
		public string Text
		{
			get { return PreferenceManager?.SharedPreferences.GetString(Key, null); }
			set { PreferenceManager?.SharedPreferences.Edit().PutString(Key, value).Commit(); }
		}
	}

	public class PreferenceFragment : Fragment
	{
		PreferenceManager preferenceManager;
		readonly List<Preference> preferences = new List<Preference>();
		readonly List<int> resources = new List<int>();

		public PreferenceFragment() { }

		/// <summary>Turns a preference XML resource into its preferences (the device sets it).</summary>
		public static Func<Context, int, IEnumerable<Preference>> PreferenceFactory { get; set; }

		public PreferenceManager PreferenceManager
		{
			get { return preferenceManager ?? (preferenceManager = new PreferenceManager(Activity ?? Application.Context)); }
		}

		/// <summary>The XML resources added so far, in order.</summary>
		public IList<int> PreferenceResources { get { return resources; } }

		public IList<Preference> PreferenceList { get { return preferences; } }

		public void AddPreferencesFromResource(int preferencesResId)
		{
			resources.Add(preferencesResId);
			if (PreferenceFactory == null)
				return;
			foreach (var preference in PreferenceFactory(Activity ?? Application.Context, preferencesResId))
			{
				preference.PreferenceManager = PreferenceManager;
				preferences.Add(preference);
			}
		}

		public Preference FindPreference(string key) { return preferences.Find(p => p.Key == key); }
	}

	public class ListActivity : Activity
	{
	}

	public abstract class PreferenceActivity : ListActivity
	{
		/// <summary>The extra that makes the activity show one fragment instead of its headers (as a header click does).</summary>
		public const string ExtraShowFragment = ":android:show_fragment";

		readonly List<Header> headers = new List<Header>();

		/// <summary>The headers the screen lists (OnBuildHeaders fills them in OnCreate).</summary>
		public IList<Header> Headers { get { return headers; } }

		/// <summary>Builds the header list, or, when started for one fragment, shows that fragment.</summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			string fragmentName = Intent?.GetStringExtra(ExtraShowFragment);
			if (fragmentName == null)
			{
				headers.Clear();
				OnBuildHeaders(headers);
				return;
			}
			if (!IsValidFragment(fragmentName))
				throw new ArgumentException("Invalid fragment for this activity: " + fragmentName);
			Type type = null;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (var candidate in assembly.GetTypes())
					if (typeof(Fragment).IsAssignableFrom(candidate) && Java.Lang.Class.FromType(candidate).Name == fragmentName)
						type = candidate;
			var fragment = (Fragment)Activator.CreateInstance(type);
			FragmentManager.BeginTransaction().Replace(0, fragment).Commit();
		}

		/// <summary>Reads a preference-headers XML resource into headers (the device sets it).</summary>
		public static Func<Context, int, IEnumerable<Header>> HeaderFactory { get; set; }

		public virtual void OnBuildHeaders(IList<Header> target) { }

		public void LoadHeadersFromResource(int resid, IList<Header> target)
		{
			if (HeaderFactory == null)
				return;
			foreach (var header in HeaderFactory(this, resid))
				target.Add(header);
		}

		/// <summary>Opens what the header points at: its fragment (in this activity started anew for it, as on a
		/// phone, if IsValidFragment allows it), else its intent.</summary>
		public virtual void OnHeaderClick(Header header, int position)
		{
			if (header.Fragment != null)
			{
				if (!IsValidFragment(header.Fragment))
					throw new ArgumentException("Invalid fragment for this activity: " + header.Fragment);
				StartActivity(new Intent(this, GetType()).PutExtra(ExtraShowFragment, header.Fragment));
				return;
			}
			if (header.Intent != null)
				StartActivity(header.Intent);
		}

		protected virtual bool IsValidFragment(string fragmentName)
		{
			return false;
		}

		public class Header : Java.Lang.Object
		{
			public long Id = -1;
			public int TitleRes;
			public int SummaryRes;
			public string Title;
			public string Summary;
			public string Fragment;
			public Bundle FragmentArguments;
			public Intent Intent;
		}
	}
}
