/*
 * Holds shared strings for up, down, right and left arrow characters, plus a three-space spacer.
 */
using System;

namespace NoRA.Helper
{
    public class Arrow
    { 
        public static String UP = "\u2191";

        public static String DOWN = "\u2193";

        public static String RIGHT = "\u2192";

        public static String LEFT = "\u2190";

        public static String SPACE = "   ";
    }
}
