// Stand-in for the Android host: Android.App dialogs (not drawn: they keep what they would show).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		public Dialog(Context context) { Context = context; }

		/// <summary>Raised whenever any dialog is shown (the device prints it).</summary>
		public static event EventHandler DialogShown;

		public Context Context { get; private set; }

		public bool IsShowing { get; private set; }

		public string Title { get; private set; }

		public View ContentView { get; protected set; }

		public bool Cancelable { get; private set; } = true;

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;

		public void SetTitle(string title) { Title = title; }

		public void SetContentView(View view) { ContentView = view; }

		public void SetCancelable(bool flag) { Cancelable = flag; }

		public View FindViewById(int id) { return ContentView?.FindViewById(id); }

		public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

		public virtual void Show()
		{
			IsShowing = true;
			DialogShown?.Invoke(this, EventArgs.Empty);
		}

		public void Hide() { IsShowing = false; }

		public virtual void Dismiss()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			DismissEvent?.Invoke(this, EventArgs.Empty);
		}

		public virtual void Cancel()
		{
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		/// <summary>The "which" a button click passes, as DialogInterface names them.</summary>
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;
		public const int ButtonNeutral = -3;

		readonly Dictionary<int, string> buttonTexts = new Dictionary<int, string>();
		readonly Dictionary<int, EventHandler<DialogClickEventArgs>> buttonHandlers = new Dictionary<int, EventHandler<DialogClickEventArgs>>();
		EventHandler<DialogClickEventArgs> itemsHandler;

		protected AlertDialog(Context context) : base(context) { }

		public string Message { get; private set; }

		/// <summary>The list of choices, or null.</summary>
		public IList<string> Items { get; private set; }

		public IListAdapter ListAdapter { get; private set; }

		public int IconAttribute { get; private set; }

		public int ThemeResource { get; private set; }

		public void SetMessage(string message) { Message = message; }

		/// <summary>The text of a button (ButtonPositive, ButtonNegative, ButtonNeutral), or null when it has none.</summary>
		public string GetButtonText(int whichButton) { return buttonTexts.TryGetValue(whichButton, out string text) ? text : null; }

		/// <summary>Does what a tap on a button or a list choice does: the handler runs with the dialog as sender, then the dialog closes.</summary>
		public void Click(int which)
		{
			EventHandler<DialogClickEventArgs> handler;
			if (which >= 0)
				handler = itemsHandler;
			else if (!buttonHandlers.TryGetValue(which, out handler) && !buttonTexts.ContainsKey(which))
				throw new ArgumentOutOfRangeException(nameof(which), "the dialog has no such button");
			handler?.Invoke(this, new DialogClickEventArgs(which));
			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder(Context context) { dialog = new AlertDialog(context); }

			public Builder(Context context, int themeResId) : this(context) { dialog.ThemeResource = themeResId; }

			public Context Context { get { return dialog.Context; } }

			public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }

			public Builder SetTitle(int titleId) { dialog.SetTitle(dialog.Context.GetString(titleId)); return this; }

			public Builder SetMessage(string message) { dialog.Message = message; return this; }

			public Builder SetView(View view) { dialog.ContentView = view; return this; }

			public Builder SetIconAttribute(int attrId) { dialog.IconAttribute = attrId; return this; }

			public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }

			Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.buttonTexts[which] = text;
				if (handler != null)
					dialog.buttonHandlers[which] = handler;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return SetButton(ButtonPositive, text, handler); }

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return SetButton(ButtonNegative, text, handler); }

			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return SetButton(ButtonNeutral, text, handler); }

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Items = items;
				dialog.itemsHandler = handler;
				return this;
			}

			public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.ListAdapter = adapter;
				dialog.itemsHandler = handler;
				return this;
			}

			/// <summary>
			/// Gives back the builder's single dialog, so repeated Create or Show calls return the
			/// same object and later Builder calls still change it; Android's Builder makes a new
			/// AlertDialog on each create.
			/// </summary>
			public AlertDialog Create() { return dialog; }

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}
}
