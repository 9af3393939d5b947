/*
 * Extends OnPlatform<T> with values for Windows and for any other platform, and converts
 * implicitly to T according to Device.OS: iOS, Android and WinPhone use the base OnPlatform
 * values, Windows uses Windows, and anything else uses Other.
 */
using Xamarin.Forms;

namespace XFControls
{
    public sealed class TargetPlatform<T> : OnPlatform<T>
    {
        public TargetPlatform()
        {
            // Both start as default(T), so a platform that is never set yields null or zero.
            Windows = default(T);
            Other = default(T);
        }

        public T Windows { get; set; }
        public T Other { get; set; }

        public static implicit operator T(TargetPlatform<T> targetPlatform)
        {
            switch (Device.OS)
            {
                case Xamarin.Forms.TargetPlatform.iOS:
                case Xamarin.Forms.TargetPlatform.Android:
                case Xamarin.Forms.TargetPlatform.WinPhone:
                    // The cast applies OnPlatform<T>'s own conversion, which picks the iOS,
                    // Android or WinPhone value.
                    return (OnPlatform<T>)targetPlatform;
                case Xamarin.Forms.TargetPlatform.Windows:
                    return targetPlatform.Windows;
                default:
                    return targetPlatform.Other;
            }
        }
    }
}
