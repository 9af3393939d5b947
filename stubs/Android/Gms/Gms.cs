// Stand-in for Google Play services (Android.Gms.*): GCM push messages, instance ids, availability.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
	public class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
		public const int ServiceVersionUpdateRequired = 2;
		public const int ServiceDisabled = 3;
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		/// <summary>What IsGooglePlayServicesAvailable answers (the device may set another ConnectionResult code).</summary>
		public int Availability { get; set; } = ConnectionResult.Success;

		public int IsGooglePlayServicesAvailable(Context context) { return Availability; }

		public bool IsUserResolvableError(int errorCode)
		{
			return errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired || errorCode == ConnectionResult.ServiceDisabled;
		}
	}
}

namespace Android.Gms.Gcm
{
	public class GoogleCloudMessaging : Java.Lang.Object
	{
		public const string InstanceIdScope = "GCM";
	}

	/// <summary>Receives the push messages GCM delivers (the device hands them to OnMessageReceived).</summary>
	public abstract class GcmListenerService : Service
	{
		public virtual void OnMessageReceived(string from, Bundle data) { }
		public virtual void OnDeletedMessages() { }
		public virtual void OnMessageSent(string msgId) { }
		public virtual void OnSendError(string msgId, string error) { }

		public override IBinder OnBind(Intent intent) { return null; }
	}
}

namespace Android.Gms.Iid
{
	public abstract class InstanceIDListenerService : Service
	{
		public virtual void OnTokenRefresh() { }

		public override IBinder OnBind(Intent intent) { return null; }
	}

	/// <summary>The app's instance id: one token per sender and scope, made on first request and kept until deleted.</summary>
	public class InstanceID : Java.Lang.Object
	{
		static readonly InstanceID instance = new InstanceID();
		readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

		public static InstanceID GetInstance(Context context) { return instance; }

		public string Id { get; } = Guid.NewGuid().ToString("N").Substring(0, 11);

		public string GetToken(string authorizedEntity, string scope)
		{
			lock (tokens)
			{
				string key = authorizedEntity + "|" + scope;
				if (!tokens.TryGetValue(key, out string token))
				{
					token = Id + ":" + Guid.NewGuid().ToString("N");
					tokens[key] = token;
				}
				return token;
			}
		}

		public void DeleteToken(string authorizedEntity, string scope)
		{
			lock (tokens)
				tokens.Remove(authorizedEntity + "|" + scope);
		}

		/// <summary>Drops the instance id's tokens: the next GetToken makes a new one.</summary>
		public void DeleteInstanceID()
		{
			lock (tokens)
				tokens.Clear();
		}
	}
}
