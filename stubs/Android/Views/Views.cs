// Stand-in for the Android host: the rest of Android.Views (inflater, menus, gravity, window flags).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		Left = 3,
		Right = 5,
		Top = 48,
		Bottom = 80,
		CenterHorizontal = 1,
		CenterVertical = 16,
		Center = 17,
		Start = 8388611,
		End = 8388613,
		FillHorizontal = 7,
		FillVertical = 112,
		Fill = 119,
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		AdjustResize = 16,
		AdjustPan = 32,
	}

	/// <summary>Creates views from layout resources. Reading the layout files is the device's part; until
	/// it is there, a layout id gives an empty view group that keeps the id it was inflated from.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		public LayoutInflater(Context context) { Context = context; }

		public Context Context { get; private set; }

		public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

		/// <summary>Builds the view tree of a layout resource (the device sets it).</summary>
		public static Func<Context, int, View> LayoutFactory { get; set; }

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			View view = LayoutFactory != null ? LayoutFactory(Context, resource) : new InflatedLayout(Context, resource);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		/// <summary>What a layout id inflates to while no layout factory is set.</summary>
		public sealed class InflatedLayout : ViewGroup
		{
			public InflatedLayout(Context context, int layoutResource) : base(context) { LayoutResource = layoutResource; }
			public int LayoutResource { get; private set; }
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		int GroupId { get; }
		string TitleFormatted { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetTitle(string title);
	}

	public interface IMenu
	{
		int Size();
		IMenuItem GetItem(int index);
		IMenuItem FindItem(int id);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		void RemoveItem(int id);
		void Clear();
	}

	/// <summary>An options menu: its items in order.</summary>
	public class Menu : Java.Lang.Object, IMenu
	{
		readonly List<MenuItem> items = new List<MenuItem>();

		public int Size() { return items.Count; }
		public IMenuItem GetItem(int index) { return items[index]; }
		public IMenuItem FindItem(int id) { return items.Find(i => i.ItemId == id); }

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem(groupId, itemId, title);
			items.Add(item);
			return item;
		}

		public void RemoveItem(int id) { items.RemoveAll(i => i.ItemId == id); }
		public void Clear() { items.Clear(); }

		sealed class MenuItem : Java.Lang.Object, IMenuItem
		{
			public MenuItem(int groupId, int itemId, string title) { GroupId = groupId; ItemId = itemId; TitleFormatted = title; }
			public int ItemId { get; private set; }
			public int GroupId { get; private set; }
			public string TitleFormatted { get; private set; }
			public bool IsVisible { get; private set; } = true;
			public bool IsEnabled { get; private set; } = true;
			public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
			public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
			public IMenuItem SetTitle(string title) { TitleFormatted = title; return this; }
		}
	}
}

namespace Android.Views
{
	/// <summary>What LayoutInflater throws for a layout element it cannot make a view of.</summary>
	public class InflateException : Exception
	{
		public InflateException(string message) : base(message) { }
	}
}
