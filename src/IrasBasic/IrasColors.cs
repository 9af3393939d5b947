/*
 * Defines the app's fixed colour palette and a small colour value type that carries it into both
 * Xamarin.Forms and Android views. Each palette property builds a fresh opaque UniColor through
 * UniColor.RGB. Implicit conversions let that value be assigned wherever a Forms Color or an
 * Android.Graphics.Color is expected, so shared code names one palette entry instead of a platform
 * type.
 */
using Xamarin.Forms;


namespace IrasBasic
{

    public static class IrasColors
    {
        // Background
        public static UniColor Background
        {
            // Every palette getter builds a new value on each read; since UniColor is a struct
            // with private setters, callers get their own copy and cannot change the palette for
            // anyone else.
            get { return UniColor.RGB(239, 239, 239); }
        }

        public static UniColor LightBlue
        {
            get { return UniColor.RGB(40, 168, 233); }
        }

        public static UniColor DarkBlue
        {
            get { return UniColor.RGB(38, 86, 135); }
        }

        public static UniColor DarkGrey
        {
            get { return UniColor.RGB(121, 121, 121); }
        }

        public static UniColor AlarmCenterBorders
        {
            get { return UniColor.RGB(140, 140, 140); }
        }

        public static UniColor RevisionMainCell
        {
            get { return UniColor.RGB(227, 227, 227); }
        }
        public static UniColor FbfButton
        {
            get { return UniColor.RGB(168, 168, 168); }
        }

        public static UniColor TabBarHighlight
        {
            get { return UniColor.RGB(199, 199, 199); }
        }

        public static UniColor StatusLabelText
        {
            get { return UniColor.RGB(94, 94, 94); }
        }
        public static UniColor LightGrey
        {
            get { return UniColor.RGB(222, 222, 222); }
        }
        public static UniColor IOSGrey
        {
            get { return UniColor.RGB(171, 171, 171); }
        }
        public static UniColor ProjectSettingsBackground
        {
            get { return UniColor.RGB(142, 142, 147); }
        }
        public static UniColor Seperator
        {
            get { return UniColor.RGB(164, 164, 168); }
        }

        public static UniColor TextBoxBackground
        {
            get { return UniColor.RGB(209, 209, 214); }
        }
        public static UniColor RalRed
        {
            get { return UniColor.RGB(204, 0, 34); }
        }

        public static UniColor FatBackGradient1
        {
            get { return UniColor.RGB(245, 245, 245); }
        }

        /// <summary>
        /// FatBackGradient2 and TabBarHighlight hold the same value, as do Cell and
        /// ProjectMenuBack, and LightBlue and ProjectMenuItemText; they are separate properties, so
        /// changing one leaves its twin as it is.
        /// </summary>
        public static UniColor FatBackGradient2
        {
            get { return UniColor.RGB(199, 199, 199); }
        }

        public static UniColor FatDisplay
        {
            get { return UniColor.RGB(180, 180, 180); }
        }

        public static UniColor Cell
        {
            get { return UniColor.RGB(219, 219, 219); }
        }

        public static UniColor CellSelected
        {
            get { return UniColor.RGB(94, 153, 238); }
        }

        public static UniColor CellSelectedLight
        {
            get { return UniColor.RGB(230, 230, 230); }
        }

        public static UniColor CellHighlight
        {
            get { return UniColor.RGB(250, 250, 250); }
        }
        public static UniColor Connected
        {
            get { return UniColor.RGB(66, 179, 33); }
        }
        public static UniColor ConnectedRev
        {
            get { return UniColor.RGB(190, 214, 47); }
        }
        public static UniColor NotConnnected
        {
            get { return UniColor.RGB(241, 41, 45); }
        }
        public static UniColor NoProject
        {
            get { return UniColor.RGB(200, 150, 150); }
        }
        public static UniColor ProjectMenuBack
        {
            get { return UniColor.RGB(219, 219, 219); }
        }
        public static UniColor ProjectMenuHandle
        {
            get { return UniColor.RGB(113, 113, 113); }
        }
        public static UniColor ProjectMenuItemBack
        {
            get { return UniColor.RGB(245, 245, 245); }
        }

        public static UniColor ProjectMenuItemText
        {
            get { return UniColor.RGB(40, 168, 233); }
        }
    }
    /// <summary>
    /// Channels are stored as ints exactly as passed, with no range check; default(UniColor) has
    /// all four channels at zero, including alpha.
    /// </summary>
    public struct UniColor
    {
        /// <summary>
        /// Private, so ARGB and RGB are the only ways to build a non-default value; chaining to
        /// this() assigns every auto-property backing field first, which C# definite-assignment
        /// rules for struct constructors require before the property setters may run.
        /// </summary>
        UniColor(int a, int red, int green, int blue) : this()
        {
            this.A = a;
            this.R = red;
            this.G = green;
            this.B = blue;
        }
        public int A { get; private set; }

        public int R { get; private set; }

        public int G { get; private set; }

        public int B { get; private set; }

        public static UniColor ARGB(int alpha, int red, int green, int blue)
        {
            return new UniColor(alpha, red, green, blue);
        }

        public static UniColor RGB(int red, int green, int blue)
        {
            // Alpha is fixed at 255, fully opaque: RGB(40, 168, 233) gives A=255, R=40, G=168,
            // B=233.
            return new UniColor(255, red, green, blue);
        }

        /// <summary>
        /// Passes the int channels to the int overload of Forms Color.FromRgba, which reads them on
        /// a 0 to 255 scale; its order is R, G, B, A, unlike the alpha-first order of ARGB.
        /// </summary>
        public static implicit operator Color(UniColor color)
        {
            // Xamarin Forms implicite operator
            return Color.FromRgba(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// Android's Color constructor also takes red, green, blue and then alpha, so A goes last
        /// here too.
        /// </summary>
        public static implicit operator Android.Graphics.Color(UniColor color)
        {
            // Android implicit operator: Conversion from UniColor to Android.Graphics.Color 
            return new Android.Graphics.Color(color.R, color.G, color.B, color.A);
        }

        public override string ToString()
        {
            // LightBlue, for example, prints as A:255, R:40, G:168, B:233.
            return string.Format("A:{0}, R:{1}, G:{2}, B:{3}", A, R, G, B);
        }

    }



}
