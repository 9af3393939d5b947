/*
 * Builds the app's storage folder path by appending "/IrasBasic" to the Android external storage
 * root, recomputed on each read.
 */
using System;
using Xamarin.Forms;
using System.IO;
using static IrasBasic.EFlowApp;
using static IrasBasic.PushMessageKeys;

namespace IrasBasic
{
    internal static class MyStore
    {
        public static string StorePath
        {
            get
            {
                return Android.OS.Environment.ExternalStorageDirectory.Path + "/IrasBasic";
            }
        }
    }
}
