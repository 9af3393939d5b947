// Stand-in for Xamarin.Forms.Platform.Android: the activity that hosts a Forms application.
using System;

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
			ApplicationLoaded?.Invoke(this, EventArgs.Empty);
		}
	}
}
