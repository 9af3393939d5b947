using System.IO;
using Android.Media;

namespace AudioManager
{
    /// <summary>
    /// Plays a sound file of the app's sound folder (IrasBasicApp.GetSoundsPath()) by its file name.
    /// </summary>
    public sealed class Audio
    {
        private static readonly Audio manager = new Audio();

        public static Audio Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// Throws FileNotFoundException when the sound folder holds no file of that name.
        /// </summary>
        public void PlaySound(string name)
        {
            string path = A.IrasBasicApp.GetSoundsPath() + name;
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }

            MediaPlayer.Create(Xamarin.Forms.Forms.Context, Android.Net.Uri.Parse("file://" + path)).Start();
        }
    }
}
