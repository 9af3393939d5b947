// Stand-in for the Android support library (Android.Support.V4.*): the parts the app uses.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Support.V4.App
{
	public class NotificationCompat : Java.Lang.Object
	{
		public const int PriorityDefault = 0;
		public const int PriorityHigh = 1;
		public const int PriorityMax = 2;

		/// <summary>Collects what the notification shows; Build hands it out as a Notification.</summary>
		public class Builder : Java.Lang.Object
		{
			readonly Notification notification = new Notification();

			public Builder(Context context) { Context = context; notification.When = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

			public Builder(Context context, string channelId) : this(context) { ChannelId = channelId; }

			public Context Context { get; private set; }

			public string ChannelId { get; private set; }

			public Builder SetOngoing(bool ongoing) { notification.Ongoing = ongoing; return this; }
			public Builder SetSmallIcon(int icon) { notification.Icon = icon; return this; }
			public Builder SetLargeIcon(Bitmap icon) { notification.LargeIcon = icon; return this; }
			public Builder SetTicker(string tickerText) { notification.Ticker = tickerText; return this; }
			public Builder SetContentTitle(string title) { notification.Title = title; return this; }
			public Builder SetContentText(string text) { notification.Text = text; return this; }
			public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
			public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
			public Builder SetSound(Android.Net.Uri sound) { notification.Sound = sound; return this; }
			public Builder SetDefaults(int defaults) { notification.Defaults = (NotificationDefaults)defaults; return this; }
			public Builder SetWhen(long when) { notification.When = when; return this; }

			public Notification Build()
			{
				return new Notification
				{
					Title = notification.Title,
					Text = notification.Text,
					Ticker = notification.Ticker,
					Icon = notification.Icon,
					LargeIcon = notification.LargeIcon,
					ContentIntent = notification.ContentIntent,
					Ongoing = notification.Ongoing,
					AutoCancel = notification.AutoCancel,
					Sound = notification.Sound,
					Defaults = notification.Defaults,
					When = notification.When,
				};
			}
		}
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		/// <summary>
		/// The context is ignored and any id gives a drawable; Android throws
		/// Resources.NotFoundException for an id it does not know.
		/// </summary>
		public static Drawable GetDrawable(Context context, int id) { return new ResourceDrawable(id); }
	}
}

namespace Android.Support.V4.View
{
	/// <summary>The app only imports the namespace.</summary>
	public static class ViewCompat
	{
	}
}

namespace Android.Support.V4.Widget
{
	/// <summary>A layout whose first child is the content and whose other children are drawers that open over it.</summary>
	public class DrawerLayout : ViewGroup
	{
		/// <summary>
		/// Only one drawer is tracked, so opening a second forgets the first; Android's
		/// DrawerLayout can keep a left and a right drawer open together.
		/// </summary>
		Android.Views.View openDrawer;

		public DrawerLayout(Context context) : base(context) { }

		public Color ScrimColor { get; private set; } = new Color(0, 0, 0, 0x99);

		public void SetScrimColor(Color color) { ScrimColor = color; }

		public void OpenDrawer(Android.Views.View drawerView) { openDrawer = drawerView; }

		public void CloseDrawer(Android.Views.View drawerView)
		{
			if (openDrawer == drawerView)
				openDrawer = null;
		}

		public void CloseDrawers() { openDrawer = null; }

		public bool IsDrawerOpen(Android.Views.View drawer) { return openDrawer != null && openDrawer == drawer; }

		/// <summary>Whether the drawer on that edge is open; the drawer's edge is the gravity of its layout parameters (LinearLayout.LayoutParams), Left when it has none.</summary>
		public bool IsDrawerOpen(int drawerGravity)
		{
			if (openDrawer == null)
				return false;
			var gravity = openDrawer.LayoutParameters is Android.Widget.LinearLayout.LayoutParams lp && (int)lp.Gravity != -1 ? lp.Gravity : GravityFlags.Left;
			// Only the low three bits are compared, so Start (8388611) counts as Left (3) here
			// whatever the layout direction.
			return ((int)gravity & 7) == (drawerGravity & 7);
		}
	}
}
