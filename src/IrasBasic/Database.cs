/*
 * Static helpers for the app: storage figures from the data partition, locale and folder paths,
 * Wi-Fi and foreground checks, sound listing and playback, MD5 hex hashing, the package version,
 * and spoken event announcements. Most Android lookups go through MainActivity.Instance or
 * IrasBackgroundService.ServiceContext, so those must already be set. Failures are reported to
 * Xamarin Insights as warnings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IrasBasic.Activitys;
using IrasBasic.Api;
using IrasBasic.BackgroundService;
using Environment = System.Environment;
using MediaPlayer = Android.Media.MediaPlayer;
using ZenteRen;

namespace IrasBasic
{
internal sealed class Database
{
    public static string folder;
    public static long lastSize;
    public static int lastCount;
    public static string lastName;
    public static string lastText;

    static object obj = new object();

    internal static ulong FreeSpace()
    {
        using (var stat = new Android.OS.StatFs(Android.OS.Environment.DataDirectory.AbsolutePath))
        {
            // Both values are cast to ulong before they are multiplied, so large partitions cannot
            // overflow an int; for example, 4096 × 1,000,000 blocks gives 4,096,000,000 bytes.
            var blockSize = (ulong) stat.BlockSize;
            var availableBlocks = (ulong) stat.AvailableBlocks;
            return blockSize*availableBlocks;
        }
    }

    internal static ulong TotalSpace()
    {
        using (var stat = new Android.OS.StatFs(Android.OS.Environment.DataDirectory.AbsolutePath))
        {
            var blockSize = (ulong) stat.BlockSize;
            var totalBlocks = (ulong) stat.BlockCount;
            // This is not the partition size: it is one five-thousandth of it, with a floor of
            // 10,000,000. For 32,000,000,000 bytes the result is 6,400,000, so 10,000,000 is
            // returned; for 64,000,000,000 bytes it is 12,800,000.
            return Math.Max(blockSize*totalBlocks*100/500000, 10000000);
        }
    }

    internal static string PhoneLanguage()
    {
        // Returns the language code of the system locale in lower case.
        return Android.Content.Res.Resources.System.Configuration.Locale.Language.ToLower();
    }

    public static string LibraryPath
    {
        get
        {
            // LibraryPath, UserDateiPath, DataPath and the folder part of PathToFileDB all resolve
            // to the same Personal folder.
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
    }

    public static string PathToFileDB
    {
        get
        {
            string libraryPath =
                Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(libraryPath, Txt.Get(Text.SQLiteFileDBName));
        }
    }

    public static bool NetworkIsConnected
    {
        get
        {
            // Returns false when no MainActivity exists. Only the Wi-Fi connection is checked, so
            // other network types report false.
            if (MainActivity.Instance != null)
            {
                var connectivityManager = (Android.Net.ConnectivityManager)
                                          MainActivity.Instance.GetSystemService(Android.Content.Context.ConnectivityService);
                if (connectivityManager != null)
                    return connectivityManager.GetNetworkInfo(Android.Net.ConnectivityType.Wifi).IsConnected;
            }
            return false;
        }
    }

    public static string UserDateiPath
    {
        get
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
    }

    public static bool IsForeground
    {
        get
        {
            // True only when the top running task belongs to this package, the screen is on and
            // the keyguard is not restricting input. Any exception, such as a null service context
            // or an empty task list, is reported and the result is false.
            try
            {
                var tasks = IrasBackgroundService.ServiceContext.GetSystemService(Android.Content.Context.ActivityService) as Android.App.ActivityManager;
                var pm = IrasBackgroundService.ServiceContext.GetSystemService(Android.Content.Context.PowerService) as Android.OS.PowerManager;
                var km = IrasBackgroundService.ServiceContext.GetSystemService(Android.Content.Context.KeyguardService) as Android.App.KeyguardManager;
                IList<Android.App.ActivityManager.RunningTaskInfo> taskInfo = tasks.GetRunningTasks(1);
                bool locked = km.InKeyguardRestrictedInputMode();
                // Appending "" turns a null package name into an empty string before the
                // comparison.
                if ((taskInfo[0].TopActivity.PackageName + "") == IrasBackgroundService.ServiceContext.PackageName)
                {
                    if (pm.IsScreenOn && !locked)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Xamarin.Insights.Report(e, Xamarin.Insights.Severity.Warning);
            }

            return false;
        }
    }

    public static string DataPath
    {
        get
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
    }

    public static Dictionary<SoundObj, int> SoundsInStorage
    {
        get
        {
            Dictionary<SoundObj, int> temp = new Dictionary<SoundObj, int>();
            // An entry with an empty path is mapped to 0 and serves as the "no sound" choice.
            temp.Add(new SoundObj {Path = ""}, 0);
            var files = Directory.GetFiles(A.IrasBasicApp.GetSoundsPath());
            var l1 = files.ToList();
            for (int i = 0; i < l1.Count; i++)
            {
                // Contains matches ".mp3" or ".ogg" anywhere in the path. The value is the file's
                // position in the whole listing, so indexes skip non-matching files: for [a.txt,
                // b.mp3], b.mp3 maps to 1.
                if (files[i].Contains(".mp3") || files[i].Contains(".ogg"))
                    temp.Add(new SoundObj {Path = files[i]}, i);
            }
            return temp;
        }
    }

    /// <summary>
    /// No Equals override is defined, so dictionary keys compare by reference; two objects with the
    /// same Path are distinct keys.
    /// </summary>
    public sealed class SoundObj
    {
        public string Path;

        public string FileNameWithoutExtension
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(Path); }
        }

        public string FileName
        {
            get { return System.IO.Path.GetFileName(Path); }
        }
    }

    public static async Task Speak(string name, CancellationToken cancel)
    {
        // The built-in gong resource is the default. If name is non-empty and that file exists in
        // the sounds folder, the gong player is released and replaced by one for the file.
        var p = MediaPlayer.Create(Xamarin.Forms.Forms.Context, Resource.Raw.gong3mp3);
        if (name != "")
        {
            if (File.Exists(A.IrasBasicApp.GetSoundsPath() + "/" + name))
            {
                Android.Net.Uri soundFileUri = Android.Net.Uri.Parse("file://" + A.IrasBasicApp.GetSoundsPath() + "/" + name);
                p.Release();
                p = MediaPlayer.Create(Xamarin.Forms.Forms.Context, soundFileUri);
            }
        }


        // Playback runs on a pool thread for at most about one second, checking cancellation every
        // 100 ms, after which the player is always stopped and released.
        await Task.Run(() =>
        {
            p.Start();
            var len = 1000;
            while (!cancel.IsCancellationRequested && len > 0)
            {
                Thread.Sleep(100);
                len -= 100;
            }
            p.Stop();
            p.Release();
        });
    }

    public static void Play(string name)
    {
        // Does nothing when no audio manager exists. A missing file is ignored silently, and other
        // errors only go to the console.
        if (AudioManager.Audio.Manager != null)
        {
            try
            {
                AudioManager.Audio.Manager.PlaySound(name);
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }

    internal static void SleepBetweenTries(int time)
    {
        // Blocks the calling thread for the given milliseconds.
        Thread.Sleep(time);
        return;
    }

    internal static void SleepForGood(string reason)
    {
        return;
    }

    internal static string GetMD5(string input)
    {
        using (MD5 md5Hash = MD5.Create())
        {
            // The input is hashed as UTF-8 bytes; the 16-byte MD5 result becomes 32 lowercase hex
            // characters.
            var hash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();
            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hash.Length; i++)
            {
                sBuilder.Append(hash[i].ToString("x2"));
            }
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
    }

    internal static string VersionString()
    {
        // Requires MainActivity.Instance to be set, and returns the VersionName from the package
        // info.
        return MainActivity.Instance.PackageManager
                           .GetPackageInfo(MainActivity.Instance.PackageName, 0)
                           .VersionName;
    }

    internal static string DownloadFolder()
    {
        string path;
        // The path is built from a literal prefix and the name of the downloads directory; nothing
        // is checked on disk.
        if (Android.OS.Environment.ExternalStorageState != null)
        {
            path = "EXTERNAL_STORAGE_ROOT/" + Android.OS.Environment.DirectoryDownloads;
        }
        else
        {
            path = "/" + Android.OS.Environment.DirectoryDownloads;
        }
        return path;
    }

    internal static async void WriteSpeakAsync(string text)
    {
    }

    internal static void WriteSpeakByEvent(JSONRevisionEvent jsonRevEv)
    {
        // isOutGoing is a string compared with the numeric value of IsOutGoingEnum.Comming written
        // as text. A match gives the "coming" phrase; any other value, including null, gives the
        // "going" phrase.
        var textToSay = ((jsonRevEv.isOutGoing == ((int) IsOutGoingEnum.Comming).ToString())
                              ? Txt.Get(Text.SpeechCommingShort)
                              : Txt.Get(Text.SpeechGoingShort));
        string speech;
        // Unless the object name equals the area-select button text, the long form is spoken:
        // event code name, system text, group, group label, detector and phrase. Otherwise a
        // shorter form uses systemText.
        if (jsonRevEv.ObjectName != Txt.Get(Text.ButtonBereichauswaehlen))
        {
            speech = string.Format("{0} {1}, {2} {3} {4}, {5}", jsonRevEv.eventCodeName,
                                   Txt.Get(Text.SystemText), jsonRevEv.gruppe, Txt.Get(Text.HistGroup),
                                   jsonRevEv.melder, textToSay);
        }
        else
        {
            speech = string.Format("{0} at {1}, {2}", jsonRevEv.eventCodeName, jsonRevEv.systemText, textToSay);
        }
        Plugin.TextToSpeech.CrossTextToSpeech.Current.Speak(speech);
        // The spoken text is also written to the speech log category.
        Logger.Write(LogCategory.Speech, "-------------------------" + speech);
    }

    internal static float DurchsageLauter
    {
        // Always returns 1.0.
        get { return 1.0f; }
    }

    internal static void WriteSpeakByText(string text)
    {
        Plugin.TextToSpeech.CrossTextToSpeech.Current.Speak(text);
    }

    internal static void LogExeption(Exception except)
    {
        Xamarin.Insights.Report(except, Xamarin.Insights.Severity.Warning);
    }
}
}
