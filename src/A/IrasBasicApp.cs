using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Graphics;
using IrasBasic;
using System;
using System.Collections.Generic;
using IrasBasic.BackgroundService;
using System.IO;
using IrasBasic.Activitys;
using IrasBasic.Db;
using Android.Media;
using Android.Runtime;
using Android.Net;
using ZenteRen;

namespace A
{
	/// <summary>
	/// Central helper for the program's paths, activities and notifications
	/// </summary>
	internal sealed partial class IrasBasicApp
	{
		/// <summary>
		/// Get the path to the folder of the program
		/// </summary>
		internal static string GetApplicationPath() { return GetStoragePath() + Directory_Sep_Char + Applications_Dir_Name + Directory_Sep_Char; }
		/// <summary>
		/// Get the path to the folder of the project
		/// </summary>
		internal static string GetProjectsPath() { return GetStoragePath() + Directory_Sep_Char + Projects_Dir_Name + Directory_Sep_Char; }

        /// <summary>
        /// Get the path to the folder of the program on the external storage
        /// </summary>
        internal static string GetStoragePath() { return Android.OS.Environment.ExternalStorageDirectory.Path + Directory_Sep_Char; }
        /// <summary>
        /// Get the path to the folder of the sounds
        /// </summary>
        internal static string GetSoundsPath() { return GetStoragePath() + Directory_Sep_Char + Sounds_Dir_Name + Directory_Sep_Char; }

        /// <summary>
        /// Gets the name of the program
        /// </summary>
        internal static string GetProgramName()
        {
            return Txt.Get(Text.IrasX_String_Minus);
        }

        /// <summary>
        /// Public static fields with no initialiser, so each starts at 0.
        /// </summary>
        internal static int C;
        internal static int D;
        internal static int E;
        internal static int F;
        internal static int H;
        internal static int I;
        
        internal static int md;
        internal static int me;

        /// <summary>
        /// The single instance of the class IrasBasicApp
        /// </summary>
        private static IrasBasicApp instance;
        

        /// <summary>
        /// Pointer to the Preferences of your choice were tailored
        /// </summary>
        private ISharedPreferences preferences;

        /// <summary>
        /// Indicator for whether the service IrasBackgroundService is active
        /// </summary>
        private bool serviceIsStarted;

        /// <summary>
        /// Indicator for whether the application is shut
        /// </summary>
        private bool isFinishing;

        /// <summary>
        /// List with the activities
        /// </summary>
        internal List<Activity> activities = new List<Activity>();

        public IrasBasicApp()
        {
            
        }
       
        /// <summary>
        /// Get an instance of the class IrasBasicApp
        /// </summary>
        /// <returns>the object IrasBasicApp</returns>
        public static IrasBasicApp GetInstance ()
        {
            // Lazy creation with no lock, so two threads calling this at once for the first time
            // can each build their own IrasBasicApp. The public constructor also lets callers create
            // instances outside this one.
            if (instance == null)
            {
                instance = new IrasBasicApp();
            }
            return instance;
        }

        /// <summary>
        /// Pointer to the Preferences of your choice were tailored
        /// </summary>
        internal ISharedPreferences Preferences
        {
            get
            {
                return preferences;
            }
            set
            {
                preferences = value;
            }
        }

        /// <summary>
        /// Indicator for whether the service IrasBackgroundService is active
        /// </summary>
        internal bool ServiceIsStarted
        {
            get
            {
                return serviceIsStarted;
            }
            set
            {
                serviceIsStarted = value;
            }
        }
        

        /// <summary>
        /// Indicator for whether the application is shut
        /// </summary>
        internal bool IsFinishing
        {
            get
            {
                return isFinishing;
            }
            private set
            {
                isFinishing = value;
            }
        }

        /// <summary>
        /// Adds an Activity to the list 
        /// </summary>
        internal void AddActivity(Activity activity)
        {
            // Duplicates are ignored, so an activity registered twice is finished only once by CloseActivities.
            if (!activities.Contains(activity))
            {
                activities.Add(activity);
            }
        }
        
        /// <summary>
        /// Closes all activities
        /// </summary>
        internal void CloseActivities()
        {
            // Set before closing so code run while the activities finish can see that the
            // application is being shut.
            IsFinishing = true;
            // Always removes index 0 in the finally block, even when Finish throws, so the loop
            // ends and every activity leaves the list exactly once.
            while (activities.Count > 0)
            {
                try
                {
                    activities[0].Finish();
                }
                catch
                {
                }
                finally
                {
                    activities.RemoveAt(0);
                }
            }
        }
        
        /// <summary>
        /// Creates the folders of the program
        /// </summary>
        internal void CreateFolders()
        {
            try
            {
                // GetStoragePath is created first because the other three folders sit inside it. Any IO
                // failure is swallowed, so later folders may be missing without notice.
                if (!System.IO.Directory.Exists(GetStoragePath()))
                {
                        System.IO.Directory.CreateDirectory(GetStoragePath());
                }
                if (!System.IO.Directory.Exists(GetSoundsPath()))
                {
                        System.IO.Directory.CreateDirectory(GetSoundsPath());
                }
                if (!System.IO.Directory.Exists(GetApplicationPath()))
                {
                        System.IO.Directory.CreateDirectory(GetApplicationPath());
                }
                if (!System.IO.Directory.Exists(GetProjectsPath()))
                {
                        System.IO.Directory.CreateDirectory(GetProjectsPath());
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Creates an intent for the service start of IrasBackgroundService
        /// </summary>
        internal Intent CreateServiceIntent(Activity activity)
        {
            return new Intent(activity, typeof(IrasBackgroundService));
        }

        /// <summary>
        /// Creates Intent for the opening of Program
        /// </summary>
        internal Intent CreateOpenIntent(Context context, string openUrl)
        {

            var intent = new Intent(context, typeof(MainActivity));
            intent.SetAction(Iras_Notification_Intent_Open_Activity);
            // SingleTop with ClearTop brings an existing MainActivity to the front and drops the
            // activities above it, instead of stacking a new one.
            intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            intent.AddCategory(Android_Intent_Category_Launcher);
            // A null openUrl leaves the extra out entirely, so the receiver sees no URL rather
            // than an empty one.
            if (openUrl != null)
            {

                intent.PutExtra(Iras_Task_Open_Url, openUrl);
            }
            return intent;
             
        }
        /// <summary>
        /// Get the foreground service type by version of SDK
        /// </summary>
        internal static int ForegroundServiceType ()
        {
            // At SDK level 34 and above, where the type exists, this returns 0x40000000 (special
            // use); below that it returns 1 (data sync).
            if ((int)Android.OS.Build.VERSION.SdkInt >= 34)
            {
                return 0x40000000; // special use
            }
            else
            {
                return 1; // data sync
            }
        }
        /// <summary>
        /// Creates a foreground notification
        /// </summary>
        internal void ShowForegroundNotification(Context context)
        {

            var intent = CreateOpenIntent(context, null);
            // Request code 0 with no update flag means every call for this same intent gets the
            // same pending intent back.
            var pending = PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.Immutable);
            var builder = new NotificationCompat.Builder(context).SetOngoing(true).SetContentIntent(pending)
                .SetContentTitle(Txt.Get(Text.IrasX_N_RUNNING_ONE_NAME)).SetSmallIcon(Resource.Drawable.Notification);
            var manager = (NotificationManager)context.GetSystemService(Context_Service_Notification);

            // Posting again under this fixed id replaces the earlier foreground notification
            // instead of adding a second one.
            manager.Notify(Constant_Iras_Foreground_Notification, builder.Build());

        }

        /// <summary>
        /// Create a notification with button and opens a 
        /// project if you touch the notification
        /// </summary>
        internal void ShowNotification(Context context, string title, string text, Bitmap bitmap, IrasProject project, bool firstOption, bool secondOption = false)
        {
            ShowNotification(context, title, text, true, (int)NotificationTypes.NotificationIdIndividual, Resource.Drawable.Notification, bitmap, project, firstOption, secondOption);
        }

        /// <summary>
        /// Create a notification with button and opens a 
        /// project if you touch the notification
        /// </summary>
        internal NotificationCompat.Builder ShowNotification(Context context, string title, string text, bool enabled, int number, int icon, Bitmap bitmap, IrasProject project, bool firstOption, bool secondOption = false)
        {
            return ShowNotification(context, title, text, enabled, number, icon, null, bitmap, project, firstOption, secondOption);

        }

        /// <summary>
        /// Updates the title and text of a notification and shows it
        /// </summary>
        internal void UpdateNotification(Context context, NotificationCompat.Builder notificationBuilder, string title, string text, int id)
        {
            UpdateNotification(context, notificationBuilder, title, text, id, null);
        }

        /// <summary>
        /// Updates the title, text and action of a notification and shows it
        /// </summary>
        internal void UpdateNotification(Context context, NotificationCompat.Builder notificationBuilder, string title, string text, int id, PendingIntent pendingIntent)
        {
            // The builder is changed in place, so the caller's builder keeps the new title and
            // text for later updates.
            notificationBuilder.SetContentTitle(title);
            notificationBuilder.SetContentText(text);
            // A null pendingIntent keeps the content intent the builder already had.
            if (pendingIntent != null)
            {
                notificationBuilder.SetContentIntent(pendingIntent);
            }
            var manager = (NotificationManager)context.GetSystemService(Context_Service_Notification);
            manager.Notify(id, notificationBuilder.Build());
        }

        /// <summary>
        /// Open a URL as file in the browser
        /// </summary>
        internal void OpenDocument(string url, string name, Context context, IrasProject project)
        {
            // URLs that don't start with the project file prefix are ignored without any feedback.
            // A null url throws here.
            if (url.StartsWith(File_System_Project_URL))
            {
				void action()
				{
					try
					{
                        IrasBasic.Db.FileDBEntry fileDBEntry = LocalStorage.GetFileIfNeeded(project, name, true, url);
						// A null entry means no file is found, and then no viewer is started.
						if (fileDBEntry != null)
						{
							var intent = new Intent(Android_Intent_Action_VIEW);
                            // Every opened file goes to the same fixed name, so each call
                            // overwrites the file written by the previous one.
                            string filePath = Path.Combine(GetProjectsPath(), IrasX_Downloaded_FileName);

                            File.WriteAllBytes(filePath, fileDBEntry.Data);

							// The content URI is built from the projects folder path, the provider
							// authority name and the file name, in that order, and has to point at
							// the file written above.
							var apkURI = Android.Net.Uri.Parse(Android_FileProvider_Content_Scheme + GetProjectsPath() + 
                                                   Android_FileProvider_Authority_Name + "/" + 
                                                   IrasX_Downloaded_FileName);
							intent.SetData(apkURI);
							// SetDataAndType replaces the data set just before and adds a generic
							// MIME type so any matching viewer can be offered.
							intent.SetDataAndType(apkURI, Iras_Variable_MimeType_GenericType);
							context.StartActivity(intent);
						}
					}
					catch (Exception exc)
					{
						Console.WriteLine(Error_Missing_Document_UI + exc.Message + Int_Crlf_Preceeding + exc.StackTrace);
						Logger.Write(A.LogChannel.MB, Error_Missing_Document_UI + exc);
					}
				}
                // The lookup and the file write run through LoggedAsync rather than in the
                // caller's flow. Any failure is written to the console and to Logger.Write instead of
                // being thrown.
                IrasBasic.LoggedAsync.Do(action);
			}
		}
    }
}
