/*
 * Receives push messages from Google Cloud Messaging and either shows a notification for a project
 * or logs the message's keys and values. OnMessageReceived acts only while the background service
 * has a context. It looks up the project from one payload key and shows the notification through
 * LoggedAsync.Do. The other overrides only write deletions, sent messages and send errors to the
 * Android debug log.
 */
using Android.App;
using Android.Content;
using Android.OS;

using Android.Gms.Gcm;
using Android.Util;
using Xamarin.Forms;
using static IrasBasic.EFlowApp;
using static Android.OS.Environment;
using System.Linq;
using Android.Support.V4.App;
using IrasBasic;
using IrasBasic.BackgroundService;
using A;
using System;

[Service(Exported = false), IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
public class MyGcmListenerService : GcmListenerService
{
    private const string TKCMessage = "message";
    // The title and body keys both count toward the three required keys, but only the body text is
    // shown.
    private const string TKCNotificationTitle = "gcm.notification.title";
    private const string TKCNotificationBody = "gcm.notification.body";

    public override void OnDeletedMessages()
    {
        base.OnDeletedMessages();
        Android.Util.Log.Debug("MyGcmListenerService", "Deleted Messages");
    }

    public override void OnMessageReceived(string from, Bundle data)
    {
        var message = data.GetString(TKCMessage);
        Android.Util.Log.Debug("MyGcmListenerService", "Message From: " + from);
        Android.Util.Log.Debug("MyGcmListenerService", "Message: " + message);

        if (data != null)
        {
            // Without a background service context there is nowhere to show a notification, so
            // nothing beyond the debug lines above happens.
            if (IrasBackgroundService.ServiceContext != null)
            {
                // The project key's value doubles as the box identifier used to find the project.
                var project = ProjectStore.Instance.ProjectByBoxIdentifier(data.GetString(PushMessageKeys.TKMNachricht));

                // Counts which of the three expected keys are present; e.g. a message with the
                // project key and body but no title gives 2 and is only logged.
                int keyCount = 0;
                if (data.ContainsKey(PushMessageKeys.TKMNachricht))
                    keyCount++;
                if (data.ContainsKey(TKCNotificationTitle))
                    keyCount++;
                if (data.ContainsKey(TKCNotificationBody))
                    keyCount++;

                // On a complete message for a known project whose connection is down, showing the
                // notification is handed to LoggedAsync.Do and the key dump below is skipped.
                if (keyCount == 3 && project != null && !project.Api.IsConnected)
                {
                    LoggedAsync.Do(() =>
                    {
                        // The notification title is the project's string form and the text is the
                        // payload body; the message's own title value is never displayed.
                        IrasBasicApp.GetInstance().ShowNotification(
                            IrasBackgroundService.ServiceContext,
                            project.ToString(),
                            data.GetString(TKCNotificationBody), null, project,
                            false,
                            false);
                    });
                    return;
                }
                // Any other message, including one for an unknown project, is written to the
                // log key by key for diagnosis.
                foreach (var key in data.KeySet())
                    Logger.Write(EType.Information, "Key {0} Value {1}", key, data.GetString(key));
            }
        }
    }

    public override void OnMessageSent(string msgId)
    {
        base.OnMessageSent(msgId);
        Android.Util.Log.Debug("MyGcmListenerService", "OnMessageSent: {0}", msgId);
    }

    public override void OnSendError(string msgId, string error)
    {
        base.OnSendError(msgId, error);
        Android.Util.Log.Debug("MyGcmListenerService", "SendError: {0} {1}", msgId, error);
    }
}
