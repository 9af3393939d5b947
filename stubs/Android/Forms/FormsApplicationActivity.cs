// Stand-in for Xamarin.Forms.Platform.Android: the activity that hosts a Forms application.
using System;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsApplicationActivity : global::Android.App.Activity
	{
		/// <summary>The Forms application this activity shows (its MainPage is the screen).</summary>
		public Xamarin.Forms.Application FormsApplication { get; private set; }

		/// <summary>Raised when an activity loads its Forms application (the device shows its MainPage).</summary>
		public static event EventHandler ApplicationLoaded;

		protected void LoadApplication(Xamarin.Forms.Application application)
		{
			if (!Forms.IsInitialized)
				throw new InvalidOperationException("Call Forms.Init() before LoadApplication()");
			if (application == null)
				throw new ArgumentNullException(nameof(application));
			Xamarin.Forms.Application.SetCurrentApplication(application);
			FormsApplication = application;
			SubscribeDialogs();
			ApplicationLoaded?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>The back key goes to the Forms application first (a navigation page pops); else the activity finishes.</summary>
		public override void OnBackPressed()
		{
			if (FormsApplication != null && FormsApplication.MainPage != null && FormsApplication.MainPage.SendBackButtonPressed())
				return;
			base.OnBackPressed();
		}

		static bool subscribed;

		/// <summary>Page.DisplayAlert and DisplayActionSheet come as messages; they are shown as alert dialogs, whose buttons answer them.</summary>
#pragma warning disable CS0618
		static void SubscribeDialogs()
		{
			if (subscribed)
				return;
			subscribed = true;
			var owner = new object();
			MessagingCenter.Subscribe<Page, AlertArguments>(owner, "Xamarin.SendAlert", (page, args) =>
			{
				var builder = new global::Android.App.AlertDialog.Builder(Forms.Context).SetTitle(args.Title).SetMessage(args.Message);
				if (args.Accept != null)
					builder.SetPositiveButton(args.Accept, (s, e) => args.SetResult(true));
				builder.SetNegativeButton(args.Cancel, (s, e) => args.SetResult(false));
				var dialog = builder.Create();
				dialog.CancelEvent += (s, e) => args.SetResult(false);
				dialog.Show();
			});
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(owner, "Xamarin.ShowActionSheet", (page, args) =>
			{
				var buttons = (args.Buttons ?? Enumerable.Empty<string>()).ToArray();
				var builder = new global::Android.App.AlertDialog.Builder(Forms.Context).SetTitle(args.Title)
					.SetItems(buttons, (s, e) => args.SetResult(buttons[e.Which]));
				if (args.Cancel != null)
					builder.SetNegativeButton(args.Cancel, (s, e) => args.SetResult(args.Cancel));
				if (args.Destruction != null)
					builder.SetPositiveButton(args.Destruction, (s, e) => args.SetResult(args.Destruction));
				var dialog = builder.Create();
				dialog.CancelEvent += (s, e) => args.SetResult(args.Cancel);
				dialog.Show();
			});
		}
#pragma warning restore CS0618
	}
}
