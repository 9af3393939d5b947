/*
 * Settings screen built on Android's header-based PreferenceActivity. Headers come from an XML
 * resource, and OnBuildHeaders gives them summaries and browser intents. OnHeaderClick handles the
 * close, import and licenses headers itself. Each nested fragment loads one preferences XML; the
 * server settings fragment also keeps its text summaries current and pushes changed ports into
 * ProjectStore.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using IrasBasic.Api;
using IrasBasic.Utility;
using System.Diagnostics;
using Android.Net;
using Android.Graphics;
using A;

namespace IrasBasic.Activitys
{
	/// <summary>
	/// This intent filter lets the screen be started with the main action and this custom category.
	/// </summary>
	[IntentFilter(new [] {Intent.ActionMain}, Categories = new [] {"sylelia.iras.basic"})]	
	[Activity(Label = "@string/irasbasicsettings"
		, Icon = "@drawable/ic_launcher")]
	public class Preferences : PreferenceActivity
	{
		public Preferences() {
		}

        protected override void OnCreate (Bundle savedInstanceState){
            
            // The skin is applied first. On API 17 and later the theme is set before
            // base.OnCreate, because a theme has to be in place before the activity builds its
            // views.
            MainActivity.Instance.ApplySkin(this);

            try
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
                {
                    SetTheme(global::Android.Resource.Style.ThemeDeviceDefaultLightDarkActionBar);
                }

                base.OnCreate(savedInstanceState);
            }
            catch (Exception ex)
            {
                // The error is written to the console and then rethrown, so a failed start still
                // reaches Android.
                Console.WriteLine(ex.Message);
                throw;
            }
        }

		protected override bool IsValidFragment(string fragmentName)
		{
			// PreferenceActivity calls this to check a fragment class name before creating the
			// fragment. The names compared are Java class names, which the Register attribute
			// fixes for the server settings fragment. Every other name, including the debug and
			// autostart fragments, is refused.
			if (fragmentName == Java.Lang.Class.FromType(typeof(AllgemeinFragment)).Name || fragmentName == Java.Lang.Class.FromType(typeof(NotificationsFragment)).Name || fragmentName == Java.Lang.Class.FromType(typeof(ServereinstellungenFragment)).Name)
			{ 
				return true; 
			}
			return false;
		}

		public override void OnBuildHeaders(IList<Header> target) {

			// The headers are loaded first so that the loop below can fill in summaries and
			// intents, matched by each header's title resource.
			LoadHeadersFromResource(Resource.Xml.preference_headers, target);						

			foreach(Header h in target) {

				//not possible with switch
				//https://stackoverflow.com/questions/46134809/cannot-resolve-symbol-resourceattributeraccess-in-a-switch-statement
				if (h.TitleRes == Resource.String.preferences_header_moreapps) {
					h.SummaryRes = Resource.String.preferences_header_moreapps_summary;
					// A header with an Intent opens its URL, taken from a string resource, in a
					// viewer instead of showing a fragment.
					h.Intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Resources.GetString(Resource.String.otheapp_url)));
				}
				if (h.TitleRes == Resource.String.preferences_header_iras_play) {
					h.SummaryRes = Resource.String.preferences_header_iras_play_summary;
					h.Intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Resources.GetString(Resource.String.owinvest_url)));
				}		
				// Import only gets a summary here; its click is handled in OnHeaderClick.
				if (h.TitleRes == Resource.String.header_import) {										
					h.SummaryRes = Resource.String.preferences_header_import_summary;											
				}
				if (h.TitleRes == Resource.String.header_help) {					
					h.SummaryRes = Resource.String.preferences_header_help_summary;
					h.Intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Resources.GetString(Resource.String.gitmd_url)));
				}
			}
		}
					

		public override void OnHeaderClick(PreferenceActivity.Header header, int position)	{
			// The base handler runs first, and only then do the id checks below take their own
			// actions.
			base.OnHeaderClick(header, position); 			

			/**** exit **/
			if (header.Id == Resource.Id.headerclose)
			{	
				string closeMessage = "";
				// The stopwatch times MainActivity.KillAll. The elapsed milliseconds are appended
				// to the closing message, which is logged under LogCategory.Preferences.
				Stopwatch stopWatch = new Stopwatch();
				stopWatch.Start ();

				MainActivity.KillAll();

				closeMessage = Resources.GetString(Resource.String.general_beende_hinweis_ende_nachricht) + stopWatch.ElapsedMilliseconds + " ms";

				Logger.Write(LogCategory.Preferences, closeMessage);
			}

			if (header.Id == Resource.Id.headerimport) {
				Intent i = new Intent(this, typeof(ImportActivity));				
				// The referrer extra passes the package name string on to ImportActivity.
				i.PutExtra(Intent.ExtraReferrer, Resources.GetString(Resource.String.general_packagename));
				StartActivity(i);
			}			
			if (header.Id == Resource.Id.headerlicenses) {
				Intent i = new Intent(this, typeof(LicencesPageActivity));
				StartActivity(i);
			}			
		}


		public class NotificationsFragment : PreferenceFragment 
		{
			public override void OnCreate(Bundle savedInstanceState)
			{
				base.OnCreate(savedInstanceState);

				AddPreferencesFromResource(Resource.Xml.preferences_notifications);
			}
		}		


		[Register("irasbasic.activitys.Preferences_DebuginformationsFragment")]
		public class DebuginformationsFragment : PreferenceFragment, ISharedPreferencesOnSharedPreferenceChangeListener
		{

			public override void OnCreate(Bundle savedInstanceState)
			{
				base.OnCreate(savedInstanceState);

				AddPreferencesFromResource(Resource.Xml.preferences_debuginformation);

				// Registering the fragment as a listener makes OnSharedPreferenceChanged run on
				// every preference change.
				this.PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
			}

			public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
			{
				try 
				{
					ISharedPreferences prefs = IrasBasicApp.GetInstance().Preferences;

					if (key == MainActivity.Instance.Resources.GetString(Resource.String.irasbasic_key_debuginformations)) {
						bool b = prefs.GetBoolean(MainActivity.Instance.Resources.GetString(Resource.String.irasbasic_key_debuginformations), false);
					}
				}
				catch (Exception ex) {
					// An error raised while reacting to a change is written to the console with
					// its stack trace instead of escaping the listener.
					Console.WriteLine("OnSharedPreferenceChanged(DebuginformationsFragment) " + ex.Message + " - StackTrace: " + ex.StackTrace);
				}
			}
		}


		[Register("irasbasic.activitys.Preferences_AutostartFragment")]
		public class AutostartFragment : PreferenceFragment, ISharedPreferencesOnSharedPreferenceChangeListener
		{
			public override void OnCreate(Bundle savedInstanceState)
			{
				base.OnCreate(savedInstanceState);

				AddPreferencesFromResource(Resource.Xml.preferences_autostart);

				this.PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
			}

			public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
			{
				try
				{
					ISharedPreferences prefs = IrasBasicApp.GetInstance().Preferences;

					if (key == MainActivity.Instance.Resources.GetString(Resource.String.irasbasic_key_start_boot))
					{
					     bool b = prefs.GetBoolean(MainActivity.Instance.Resources.GetString(Resource.String.irasbasic_key_start_boot), false);
					}
				}
				catch (Exception ex) {
					Console.WriteLine("OnSharedPreferenceChanged(AutostartFragment) " + ex.Message + " - StackTrace: " + ex.StackTrace);
				}

			}
		}

		public class AllgemeinFragment : PreferenceFragment
		{		

			public override void OnCreate(Bundle savedInstanceState)
			{
				base.OnCreate(savedInstanceState);

				AddPreferencesFromResource(Resource.Xml.preferences_services);
			}
		}
		

		// The Java name registered here is the one IsValidFragment accepts for this fragment.
		[Register("irasbasic.activitys.Preferences_ServereinstellungenFragment")]
		public class ServereinstellungenFragment : PreferenceFragment, ISharedPreferencesOnSharedPreferenceChangeListener
		{

			public override void OnCreate(Bundle savedInstanceState)
			{
				base.OnCreate(savedInstanceState);

				AddPreferencesFromResource(Resource.Xml.preferences_servereinstellungen);

				this.PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);

				// The summaries are filled once at start; later changes refresh them through
				// OnSharedPreferenceChanged.
				SummaryRefresh();							
			}

			/// <summary>
			/// Walks every key stored in the shared preferences and, for each one shown on this
			/// screen as a text field, uses the stored value as its summary. FindPreference returns
			/// null for keys that are not on this screen, and the is test skips them. A key that
			/// contains the password key text shows the hidden-section string instead, so the
			/// password itself is never displayed.
			/// </summary>
			private void SummaryRefresh() {

				ISharedPreferences prefs = this.PreferenceManager.SharedPreferences;
				IDictionary<string, object> map = prefs.All;

				foreach (string key in map.Keys)
				{
					Preference p = FindPreference(key);
					if (p is EditTextPreference)
					{
						EditTextPreference editor = (EditTextPreference) p;
						if (key.Contains(GetString(Resource.String.temper_prefs_password))) {	
							editor.Summary = GetString(Resource.String.section_header_hidden);
						} else {
							// If the key holds no string value, the summary falls back to the
							// literal default given here.
							editor.Summary = editor.PreferenceManager.SharedPreferences.GetString(key, "idle new");
						}
					}
				}
			}

			public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
			{
			    // Summaries are refreshed on every change, and only after that are the port keys
			    // handled.
			    SummaryRefresh();

				ISharedPreferences prefs = IrasBasicApp.GetInstance().Preferences;
				// The port is read back from the app-wide preferences, with the default port
				// string from resources used when the key is unset. For example, an entry of 2323
				// sets ProjectStore.Instance.TelnetPort to 2323.
				if (key == MainActivity.Instance.GetString(Resource.String.temper_prefs_telnet)) {
					Int32 telnetport;

					// A non-numeric entry makes TryParse fail, and the telnet port in use is kept.
					Boolean success = Int32.TryParse(prefs.GetString(MainActivity.Instance.GetString(Resource.String.temper_prefs_telnet), Application.Context.Resources.GetString(Resource.String.tmp_default_telnet_port)), out telnetport);
					if (success)
						ProjectStore.Instance.TelnetPort = telnetport;
				}

				if (key == MainActivity.Instance.GetString(Resource.String.temper_prefs_https)) {
					Int32 _port;

					Boolean success = Int32.TryParse(prefs.GetString(MainActivity.Instance.GetString(Resource.String.temper_prefs_https), Application.Context.Resources.GetString(Resource.String.tmp_default_telnet_port)), out _port);
                    ProjectStore.Instance.HttpsPort = _port;
				}
			}
		}
	}
}
