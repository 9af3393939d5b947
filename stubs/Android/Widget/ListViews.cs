// Stand-in for the Android host: Android.Widget list views (AdapterView, AbsListView, ListView, ExpandableListView).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
	public enum ChoiceMode
	{
		None = 0,
		Single = 1,
		Multiple = 2,
	}

	public enum ScrollState
	{
		Idle = 0,
		TouchScroll = 1,
		Fling = 2,
	}

	public abstract class AdapterView : ViewGroup
	{
		public const int InvalidPosition = -1;

		protected AdapterView(Context context) : base(context) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

		public int SelectedItemPosition { get; protected set; } = InvalidPosition;

		public virtual void SetSelection(int position) { SelectedItemPosition = position; }

		/// <summary>Does what a tap on a row does: raises ItemClick.</summary>
		public virtual bool PerformItemClick(View view, int position, long id)
		{
			var handler = ItemClick;
			if (handler == null)
				return false;
			handler(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		/// <summary>Does what a long press on a row does: raises ItemLongClick.</summary>
		public virtual bool PerformItemLongClick(View view, int position, long id)
		{
			var handler = ItemLongClick;
			if (handler == null)
				return false;
			var args = new ItemLongClickEventArgs(true, this, view, position, id);
			handler(this, args);
			return args.Handled;
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}

		public class ItemLongClickEventArgs : ItemClickEventArgs
		{
			public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
			public bool Handled { get; set; }
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : IAdapter
	{
		protected AdapterView(Context context) : base(context) { }

		public abstract T Adapter { get; set; }
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		readonly HashSet<int> checkedPositions = new HashSet<int>();

		protected AbsListView(Context context) : base(context) { }

		public event EventHandler<ScrollEventArgs> Scroll;
		public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

		public ChoiceMode ChoiceMode { get; set; }

		public int FirstVisiblePosition { get; protected set; }

		/// <summary>The checked row in single-choice mode, else InvalidPosition.</summary>
		public int CheckedItemPosition
		{
			get
			{
				if (ChoiceMode == ChoiceMode.Single)
					foreach (int position in checkedPositions)
						return position;
				return InvalidPosition;
			}
		}

		public bool IsItemChecked(int position) { return checkedPositions.Contains(position); }

		public void SetItemChecked(int position, bool value)
		{
			if (ChoiceMode == ChoiceMode.None)
				return;
			if (value && ChoiceMode == ChoiceMode.Single)
				checkedPositions.Clear();
			if (value)
				checkedPositions.Add(position);
			else
				checkedPositions.Remove(position);
		}

		public void ClearChoices() { checkedPositions.Clear(); }

		/// <summary>Asks the adapter for its rows again when the list is next shown.</summary>
		public void DeferNotifyDataSetChanged() { DataSetChangeDeferred = true; }

		public bool DataSetChangeDeferred { get; set; }

		/// <summary>
		/// Jumps at once and raises neither Scroll nor ScrollStateChanged, while Android scrolls
		/// step by step and reports scroll events to its listeners.
		/// </summary>
		public void SmoothScrollToPosition(int position) { FirstVisiblePosition = position < 0 ? 0 : position; }

		public class ScrollEventArgs : EventArgs
		{
			public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
			{
				View = view;
				FirstVisibleItem = firstVisibleItem;
				VisibleItemCount = visibleItemCount;
				TotalItemCount = totalItemCount;
			}

			public AbsListView View { get; private set; }
			public int FirstVisibleItem { get; private set; }
			public int VisibleItemCount { get; private set; }
			public int TotalItemCount { get; private set; }
		}

		public class ScrollStateChangedEventArgs : EventArgs
		{
			public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
			public AbsListView View { get; private set; }
			public ScrollState ScrollState { get; private set; }
		}
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }

		/// <summary>
		/// A plain property in this stub: setting it leaves checked positions as they were, while
		/// Android's setAdapter clears the choices.
		/// </summary>
		public override IListAdapter Adapter { get; set; }

		public override void SetSelection(int position)
		{
			base.SetSelection(position);
			FirstVisiblePosition = position < 0 ? 0 : position;
		}

		public Drawable Divider { get; set; }

		public int DividerHeight { get; set; }
	}

	public class ExpandableListView : ListView
	{
		const long PackedPositionValueNull = 0x00000000FFFFFFFFL;
		readonly HashSet<int> expanded = new HashSet<int>();
		IExpandableListAdapter expandableAdapter;

		public ExpandableListView(Context context) : base(context) { }

		public event EventHandler<GroupClickEventArgs> GroupClick;
		public event EventHandler<ChildClickEventArgs> ChildClick;
		public event EventHandler<GroupExpandEventArgs> GroupExpand;
		public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

		public IExpandableListAdapter ExpandableListAdapter { get { return expandableAdapter; } }

		public void SetAdapter(IExpandableListAdapter adapter)
		{
			// Leaves the inherited Adapter unset, while Android wraps the expandable adapter and
			// installs the wrapper as the list's adapter.
			expandableAdapter = adapter;
			expanded.Clear();
		}

		public Drawable GroupIndicator { get; private set; }

		public void SetGroupIndicator(Drawable groupIndicator) { GroupIndicator = groupIndicator; }

		public bool IsGroupExpanded(int groupPosition) { return expanded.Contains(groupPosition); }

		public bool ExpandGroup(int groupPosition)
		{
			if (!expanded.Add(groupPosition))
				return false;
			GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
			return true;
		}

		public bool CollapseGroup(int groupPosition)
		{
			if (!expanded.Remove(groupPosition))
				return false;
			GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPosition));
			return true;
		}

		public bool SetSelectedChild(int groupPosition, int childPosition, bool shouldExpandGroup)
		{
			if (shouldExpandGroup)
				ExpandGroup(groupPosition);
			else if (!IsGroupExpanded(groupPosition))
				return false;
			SetSelection(GetFlatListPosition(GetPackedPositionForChild(groupPosition, childPosition)));
			return true;
		}

		public void SetSelectedGroup(int groupPosition)
		{
			SetSelection(GetFlatListPosition(GetPackedPositionForGroup(groupPosition)));
		}

		public static long GetPackedPositionForGroup(int groupPosition)
		{
			return ((long)groupPosition & 0x7FFFFFFFL) << 32;
		}

		public static long GetPackedPositionForChild(int groupPosition, int childPosition)
		{
			return (1L << 63) | (((long)groupPosition & 0x7FFFFFFFL) << 32) | ((long)childPosition & 0xFFFFFFFFL);
		}

		public static int GetPackedPositionGroup(long packedPosition)
		{
			return packedPosition == PackedPositionValueNull ? -1 : (int)((packedPosition & 0x7FFFFFFF00000000L) >> 32);
		}

		public static int GetPackedPositionChild(long packedPosition)
		{
			return packedPosition == PackedPositionValueNull || (packedPosition & (1L << 63)) == 0 ? -1 : (int)(packedPosition & 0xFFFFFFFFL);
		}

		/// <summary>The row of a group or child in the flat list: each group is one row, followed by its
		/// children while it is expanded. -1 for a position that is not shown.</summary>
		public int GetFlatListPosition(long packedPosition)
		{
			if (expandableAdapter == null || packedPosition == PackedPositionValueNull)
				return -1;
			int group = GetPackedPositionGroup(packedPosition);
			int child = GetPackedPositionChild(packedPosition);
			if (group >= expandableAdapter.GroupCount)
				return -1;
			int flat = 0;
			for (int g = 0; g < group; g++)
				flat += 1 + (IsGroupExpanded(g) ? expandableAdapter.GetChildrenCount(g) : 0);
			if (child < 0)
				return flat;
			if (!IsGroupExpanded(group) || child >= expandableAdapter.GetChildrenCount(group))
				return -1;
			return flat + 1 + child;
		}

		/// <summary>The packed group/child position of a row in the flat list.</summary>
		public long GetExpandableListPosition(int flatListPosition)
		{
			if (expandableAdapter == null || flatListPosition < 0)
				return PackedPositionValueNull;
			int flat = 0;
			for (int g = 0; g < expandableAdapter.GroupCount; g++)
			{
				if (flat == flatListPosition)
					return GetPackedPositionForGroup(g);
				flat++;
				if (IsGroupExpanded(g))
				{
					int children = expandableAdapter.GetChildrenCount(g);
					if (flatListPosition < flat + children)
						return GetPackedPositionForChild(g, flatListPosition - flat);
					flat += children;
				}
			}
			return PackedPositionValueNull;
		}

		/// <summary>Does what a tap on a group row does: GroupClick if handled, else the group expands or collapses.</summary>
		public bool PerformGroupClick(View view, int groupPosition)
		{
			var handler = GroupClick;
			if (handler != null)
			{
				var args = new GroupClickEventArgs(this, view, groupPosition, expandableAdapter?.GetGroupId(groupPosition) ?? groupPosition);
				handler(this, args);
				if (args.Handled)
					return true;
			}
			return IsGroupExpanded(groupPosition) ? CollapseGroup(groupPosition) : ExpandGroup(groupPosition);
		}

		/// <summary>Does what a tap on a child row does: raises ChildClick.</summary>
		public bool PerformChildClick(View view, int groupPosition, int childPosition)
		{
			var handler = ChildClick;
			if (handler == null)
				return false;
			var args = new ChildClickEventArgs(this, view, groupPosition, childPosition, expandableAdapter?.GetChildId(groupPosition, childPosition) ?? childPosition);
			handler(this, args);
			return args.Handled;
		}

		public class GroupClickEventArgs : EventArgs
		{
			public GroupClickEventArgs(ExpandableListView parent, View clickedView, int groupPosition, long id)
			{
				Parent = parent;
				ClickedView = clickedView;
				GroupPosition = groupPosition;
				Id = id;
			}

			public ExpandableListView Parent { get; private set; }
			public View ClickedView { get; private set; }
			public int GroupPosition { get; private set; }
			public long Id { get; private set; }
			public bool Handled { get; set; } = true;
		}

		public class ChildClickEventArgs : EventArgs
		{
			public ChildClickEventArgs(ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
			{
				Parent = parent;
				ClickedView = clickedView;
				GroupPosition = groupPosition;
				ChildPosition = childPosition;
				Id = id;
			}

			public ExpandableListView Parent { get; private set; }
			public View ClickedView { get; private set; }
			public int GroupPosition { get; private set; }
			public int ChildPosition { get; private set; }
			public long Id { get; private set; }
			public bool Handled { get; set; } = true;
		}

		public class GroupExpandEventArgs : EventArgs
		{
			public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }
			public int GroupPosition { get; private set; }
		}

		public class GroupCollapseEventArgs : EventArgs
		{
			public GroupCollapseEventArgs(int groupPosition) { GroupPosition = groupPosition; }
			public int GroupPosition { get; private set; }
		}
	}
}
