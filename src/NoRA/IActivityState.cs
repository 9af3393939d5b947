/*
 * Exposes one read-only flag that tells whether the activity currently has focus.
 */
using Android.App;


namespace NoRA
{
    public interface IActivityState
    {
        bool ActivityHasFocus { get; }
    }
}
