// Stand-in for the Android host: Android.App.Fragment and its FragmentManager.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Fragment : Java.Lang.Object
	{
		public Fragment() { }

		/// <summary>The activity the fragment is attached to (set when a transaction adds it).</summary>
		public Activity Activity { get; internal set; }

		public Context Context { get { return Activity; } }

		public Android.Content.Res.Resources Resources { get { return (Activity ?? Application.Context).Resources; } }

		public bool IsAdded { get { return Activity != null; } }

		public Bundle Arguments { get; set; }

		/// <summary>The view OnCreateView returned (the device sets it).</summary>
		public View View { get; set; }

		/// <summary>The container view id the fragment was placed in.</summary>
		public int ContainerId { get; internal set; }

		public FragmentManager FragmentManager { get { return Activity?.FragmentManager; } }

		public string GetString(int resId) { return Resources.GetString(resId); }

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		public void StartActivity(Intent intent) { Activity.StartActivity(intent); }

		/// <summary>Starts an activity for a result through the hosting activity; the result comes back to this fragment.</summary>
		public void StartActivityForResult(Intent intent, int requestCode)
		{
			FragmentForResultRequested?.Invoke(this, intent, requestCode);
		}

		/// <summary>Raised when a fragment asks to start an activity for a result: the fragment, the intent, the request code.</summary>
		public static event Action<Fragment, Intent, int> FragmentForResultRequested;
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly Activity activity;
		readonly List<Action> pending = new List<Action>();
		readonly Dictionary<int, Fragment> placed = new Dictionary<int, Fragment>();

		public FragmentManager(Activity activity) { this.activity = activity; }

		/// <summary>Raised when a transaction puts a fragment into a container (the device runs its lifecycle).</summary>
		public event EventHandler<Fragment> FragmentPlaced;

		/// <summary>Raised when a transaction takes a fragment out of its container (the device ends its lifecycle).</summary>
		public event EventHandler<Fragment> FragmentRemoved;

		public IEnumerable<Fragment> Fragments { get { return placed.Values; } }

		public Fragment FindFragmentById(int id) { return placed.TryGetValue(id, out Fragment fragment) ? fragment : null; }

		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

		internal void Enqueue(List<Action> operations)
		{
			lock (pending)
				pending.AddRange(operations);
			Application.PostToMainThread(() => ExecutePendingTransactions());
		}

		internal void Place(int containerViewId, Fragment fragment)
		{
			fragment.Activity = activity;
			fragment.ContainerId = containerViewId;
			placed[containerViewId] = fragment;
			FragmentPlaced?.Invoke(this, fragment);
		}

		internal void Take(Fragment fragment)
		{
			if (placed.TryGetValue(fragment.ContainerId, out Fragment current) && current == fragment)
				placed.Remove(fragment.ContainerId);
			FragmentRemoved?.Invoke(this, fragment);
			fragment.Activity = null;
		}

		/// <summary>Carries out the committed transactions; true if there were any.</summary>
		public bool ExecutePendingTransactions()
		{
			Action[] operations;
			lock (pending)
			{
				operations = pending.ToArray();
				pending.Clear();
			}
			foreach (var operation in operations)
				operation();
			return operations.Length > 0;
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		static int nextId;
		readonly FragmentManager manager;
		readonly List<Action> operations = new List<Action>();

		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			operations.Add(() => manager.Place(containerViewId, fragment));
			return this;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			operations.Add(() =>
			{
				var current = manager.FindFragmentById(containerViewId);
				if (current != null)
					manager.Take(current);
				manager.Place(containerViewId, fragment);
			});
			return this;
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			operations.Add(() => manager.Take(fragment));
			return this;
		}

		/// <summary>Queues the transaction; it runs at ExecutePendingTransactions, or from the main thread's queue.</summary>
		public int Commit()
		{
			manager.Enqueue(operations);
			return System.Threading.Interlocked.Increment(ref nextId);
		}

		public int CommitAllowingStateLoss() { return Commit(); }
	}
}
