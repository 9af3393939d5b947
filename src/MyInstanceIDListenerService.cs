/*
 * Restarts token registration through MyRegistrationService whenever Google Play services reports
 * that the instance ID token was refreshed.
 */
using Android.App;
using Android.Content;

using Android.Gms.Iid;
using IrasBasic;

[Service(Exported=false), IntentFilter(new[] { "com.google.android.gms.iid.InstanceID" })]
public class MyInstanceIDListenerService : InstanceIDListenerService
{
    public override async void OnTokenRefresh()
    {
        MyRegistrationService.Register(this);
    }
}
