// Stand-in for the Android host: Android.App.Activity (the device drives its lifecycle).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1,
	}

	public class Activity : ContextWrapper
	{
		readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();
		FragmentManager fragmentManager;
		LayoutInflater layoutInflater;

		public Activity() { }

		/// <summary>Raised when an activity asks to start another one for a result: the activity, the intent, the request code.</summary>
		public static event Action<Activity, Intent, int> ActivityForResultRequested;

		/// <summary>Raised when an activity finishes (the device returns to the one below).</summary>
		public static event EventHandler FinishRequested;

		/// <summary>The intent this activity was started with.</summary>
		public Intent Intent { get; set; }

		public string Title { get; set; }

		public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

		public bool IsFinishing { get; private set; }

		/// <summary>The result handed back to the activity that started this one for a result.</summary>
		public Result ResultCode { get; private set; } = Result.Canceled;
		public Intent ResultData { get; private set; }

		/// <summary>The layout resource given to SetContentView(int), or 0.</summary>
		public int ContentLayoutId { get; private set; }

		/// <summary>The root of the activity's view tree.</summary>
		public View ContentView { get; private set; }

		/// <summary>The two animation resources given to the last OverridePendingTransition.</summary>
		public int EnterAnimation { get; private set; }
		public int ExitAnimation { get; private set; }

		public LayoutInflater LayoutInflater { get { return layoutInflater ?? (layoutInflater = new LayoutInflater(this)); } }

		public FragmentManager FragmentManager { get { return fragmentManager ?? (fragmentManager = new FragmentManager(this)); } }

		public virtual void SetContentView(int layoutResID)
		{
			ContentLayoutId = layoutResID;
			ContentView = LayoutInflater.Inflate(layoutResID, null);
		}

		public virtual void SetContentView(View view)
		{
			ContentLayoutId = 0;
			ContentView = view;
		}

		/// <summary>The view in the activity's tree that has the focus, or null.</summary>
		public View CurrentFocus { get { return ContentView?.FindFocus(); } }

		/// <summary>The theme resource given to SetTheme, or 0.</summary>
		public int ThemeResource { get; private set; }

		public void SetTheme(int resid) { ThemeResource = resid; }

		public View FindViewById(int id) { return ContentView?.FindViewById(id); }

		public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

		public void RunOnUiThread(Action action) { Application.RunOnMainThread(action); }

		public virtual void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			FinishRequested?.Invoke(this, EventArgs.Empty);
		}

		public void SetResult(Result resultCode) { SetResult(resultCode, null); }

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public virtual void StartActivityForResult(Intent intent, int requestCode)
		{
			ActivityForResultRequested?.Invoke(this, intent, requestCode);
		}

		public void OverridePendingTransition(int enterAnim, int exitAnim)
		{
			EnterAnimation = enterAnim;
			ExitAnimation = exitAnim;
		}

		/// <summary>The lifecycle as the system drives it (the device calls these in Android's order).</summary>
		public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
		public void PerformStart() { OnStart(); }
		public void PerformPostCreate(Bundle savedInstanceState) { OnPostCreate(savedInstanceState); }
		public void PerformRestart() { OnRestart(); }
		public void PerformResume() { OnResume(); }
		public void PerformPause() { OnPause(); }
		public void PerformStop() { OnStop(); }
		public void PerformDestroy() { OnDestroy(); }
		public void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
		public void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		public virtual void OnBackPressed() { Finish(); }

		public virtual void OnConfigurationChanged(Configuration newConfig) { }

		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }

		public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }

		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

		protected virtual Dialog OnCreateDialog(int id) { return null; }

		protected virtual Dialog OnCreateDialog(int id, Bundle args) { return OnCreateDialog(id); }

		protected virtual void OnPrepareDialog(int id, Dialog dialog) { }

		public void ShowDialog(int id) { ShowDialog(id, null); }

		/// <summary>Shows the managed dialog of that id, creating it through OnCreateDialog the first time.</summary>
		public bool ShowDialog(int id, Bundle args)
		{
			if (!managedDialogs.TryGetValue(id, out Dialog dialog))
			{
				dialog = OnCreateDialog(id, args);
				if (dialog == null)
					return false;
				managedDialogs[id] = dialog;
			}
			OnPrepareDialog(id, dialog);
			dialog.Show();
			return true;
		}

		public void DismissDialog(int id)
		{
			if (!managedDialogs.TryGetValue(id, out Dialog dialog))
				throw new ArgumentException("no dialog with id " + id + " was ever shown via Activity#showDialog");
			dialog.Dismiss();
		}

		/// <summary>Forgets the managed dialog of that id (dismissing it), so the next ShowDialog creates it again.</summary>
		public void RemoveDialog(int id)
		{
			if (managedDialogs.TryGetValue(id, out Dialog dialog))
			{
				dialog.Dismiss();
				managedDialogs.Remove(id);
			}
		}
	}
}
