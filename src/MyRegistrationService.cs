/*
 * Fetches the GCM instance ID token in a background IntentService, stores it on the ProjectStore
 * and passes it to TokenRefreshed subscribers. Register only queues the work, and OnHandleIntent
 * does it off the UI thread.
 */
using Android.App;
using static Android.OS.Environment;
using Android.Content;
using System;
using Android.Net;
using Android.Gms.Gcm;
using System.Collections.Generic;
using static IrasBasic.EFlowApp;
using Android.Gms.Iid;
using Xamarin.Forms;
using IrasBasic;
using A;


[Service]
public class MyRegistrationService : IntentService
{
    public static string GCM_SENDER_ID = "YOUR_GCM_SENDER_ID";

    /// <summary>
    /// Backing delegate for TokenRefreshed, changed only by compare-and-swap so that concurrent add
    /// and remove calls lose no handler.
    /// </summary>
    static Action<string> mOnTokenRefreshed;

    public static event Action<string> TokenRefreshed
    {
        add
        {
            Action<string> handlerCopy;
            Action<string> handler = mOnTokenRefreshed;
            // Retries when another thread replaced the delegate between the read and the swap,
            // rebuilding the combination from the newer value.
            do
            {
                handlerCopy = handler;
                Action<string> onTokenRefreshed = (Action<string>)Delegate.Combine(handlerCopy, value);
                handler = System.Threading.Interlocked.CompareExchange(ref mOnTokenRefreshed, onTokenRefreshed, handlerCopy);
            } while (handler != handlerCopy);
        }
        remove
        {
            Action<string> handlerCopy;
            Action<string> handler = mOnTokenRefreshed;
            do
            {
                handlerCopy = handler;
                Action<string> onTokenRefreshed = (Action<string>)Delegate.Remove(handlerCopy, value);
                handler = System.Threading.Interlocked.CompareExchange(ref mOnTokenRefreshed, onTokenRefreshed, handlerCopy);
            } while (handler != handlerCopy);
        }
    }

 

    public static void Register(Android.Content.Context context)
    {
        context.StartService(new Intent(context, typeof(MyRegistrationService)));
    }

    protected override void OnHandleIntent(Intent intent)
    {
        // If fetching throws, all later steps are skipped: PushToken keeps its previous value and
        // no subscriber is notified.
        try
        {
            InstanceID instanceID = InstanceID.GetInstance(Android.App.Application.Context);
            string token = instanceID.GetToken(GCM_SENDER_ID, GoogleCloudMessaging.InstanceIdScope);

            // The token is stored before subscribers run, so handlers can already read it from
            // ProjectStore.
            ProjectStore.Instance.PushToken = token;
            mOnTokenRefreshed?.Invoke(token);
            Console.WriteLine("----------------Token: {0}", token);
        }
        catch (Exception)
        {
        }
    }
}
