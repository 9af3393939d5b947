/*
 * Declares INoraIras, whose one member, CloseNora, lets other code close NoRA without knowing the
 * class behind it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Xamarin.Forms.Platform.Android;

using Plugin.TextToSpeech;

using NoRA.Model;
using NoRA.View;

namespace NoRA.Controller
{
    public interface INoraIras
    {
        void CloseNora();
    }
}
