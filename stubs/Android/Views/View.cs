// Stand-in for the Android host: Android.Views.View and ViewGroup, a plain tree of views.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public interface IViewParent { }

	public class View : Java.Lang.Object
	{
		public View(Context context) { Context = context; }

		public Context Context { get; private set; }

		public virtual Android.Content.Res.Resources Resources { get { return Context != null ? Context.Resources : Android.Content.Res.Resources.System; } }

		public int Id { get; set; } = -1;

		public Java.Lang.Object Tag { get; set; }

		public ViewStates Visibility { get; set; }

		public bool Enabled { get; set; } = true;

		public bool Clickable { get; set; }

		public bool Focusable { get; set; }

		public bool Selected { get; set; }

		public float Alpha { get; set; } = 1f;

		public bool SoundEffectsEnabled { get; set; } = true;

		public string ContentDescription { get; set; }

		public int ScrollX { get; private set; }
		public int ScrollY { get; private set; }

		public void ScrollTo(int x, int y)
		{
			ScrollX = x;
			ScrollY = y;
		}

		public IViewParent Parent { get; internal set; }

		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		public Drawable Background { get; set; }

		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }

		/// <summary>The size the view was laid out with (the device sets it; 0 until then).</summary>
		public int Width { get; set; }
		public int Height { get; set; }

		/// <summary>The window the view is attached to; every view shares the one screen here.</summary>
		public Android.OS.IBinder WindowToken { get; } = new Android.OS.Binder();

		public bool IsFocused { get; private set; }

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;

		public bool HasOnClickListeners { get { return Click != null; } }

		public bool HasOnLongClickListeners { get { return LongClick != null; } }

		/// <summary>Does what a user's tap does: raises Click.</summary>
		public virtual bool PerformClick()
		{
			var handler = Click;
			if (handler == null)
				return false;
			handler(this, EventArgs.Empty);
			return true;
		}

		/// <summary>Does what a user's long press does: raises LongClick.</summary>
		public virtual bool PerformLongClick()
		{
			var handler = LongClick;
			if (handler == null)
				return false;
			var args = new LongClickEventArgs(true);
			handler(this, args);
			return args.Handled;
		}

		public virtual View FindViewById(int id)
		{
			// With an id of -1 this matches a view whose Id was never set, while Android returns
			// null for NO_ID (-1).
			return Id == id ? this : null;
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		public View FindFocus()
		{
			if (IsFocused)
				return this;
			if (this is ViewGroup group)
				foreach (var child in group.Children)
				{
					var focused = child.FindFocus();
					if (focused != null)
						return focused;
				}
			return null;
		}

		public bool RequestFocus()
		{
			View root = this;
			while (root.Parent is View parent)
				root = parent;
			root.ClearFocusInTree();
			// Focus is taken and true returned even for a view that is not focusable, hidden or
			// disabled; Android refuses focus to such a view and returns false.
			IsFocused = true;
			return true;
		}

		public void ClearFocus() { IsFocused = false; }

		void ClearFocusInTree()
		{
			IsFocused = false;
			if (this is ViewGroup group)
				foreach (var child in group.Children)
					child.ClearFocusInTree();
		}

		public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }

		public void SetBackgroundResource(int resid) { Background = new ResourceDrawable(resid); }

		[Obsolete("deprecated")]
		public void SetBackgroundDrawable(Drawable background) { Background = background; }

		public virtual void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}

		/// <summary>
		/// Empty body in this stub; Android schedules a redraw of the view.
		/// </summary>
		public void Invalidate() { }

		/// <summary>Runs the action on the main thread, after what is already queued there.</summary>
		public bool Post(Action action)
		{
			Android.App.Application.PostToMainThread(action);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => Android.App.Application.PostToMainThread(action));
			return true;
		}

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		internal List<View> Children { get { return children; } }

		public int ChildCount { get { return children.Count; } }

		public View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }

		public int IndexOfChild(View child) { return children.IndexOf(child); }

		protected virtual LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }

		public virtual void AddView(View child) { AddView(child, -1, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }

		public virtual void AddView(View child, int index) { AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }

		public virtual void AddView(View child, LayoutParams parameters) { AddView(child, -1, parameters); }

		public virtual void AddView(View child, int index, LayoutParams parameters)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.LayoutParameters = parameters;
			child.Parent = this;
			if (index < 0 || index > children.Count)
				children.Add(child);
			else
				children.Insert(index, child);
		}

		public virtual void RemoveView(View view)
		{
			if (children.Remove(view))
				view.Parent = null;
		}

		public virtual void RemoveViewAt(int index) { RemoveView(children[index]); }

		public virtual void RemoveAllViews()
		{
			foreach (var child in children)
				child.Parent = null;
			children.Clear();
		}

		public override View FindViewById(int id)
		{
			if (Id == id)
				return this;
			foreach (var child in children)
			{
				var found = child.FindViewById(id);
				if (found != null)
					return found;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }

			public MarginLayoutParams(LayoutParams source) : base(source) { }

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}
}
