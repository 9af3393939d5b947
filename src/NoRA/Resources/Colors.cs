/*
 * Shared read-only background colours, each taken unchanged from a named Xamarin.Forms colour.
 */
using Xamarin.Forms;

namespace NoRA.Resources
{
    public static class Colors
    {
        public static readonly Color SilverBackground = Color.Silver;
        public static readonly Color BlackBackground = Color.Black;
        public static readonly Color GrayBackground = Color.Gray;
    }
}
