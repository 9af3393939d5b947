/*
 * Holds a single event as a settable property for event handlers.
 */
using System;
using NoRA.Model;

namespace NoRA.Controller
{
    public class ToggleObjectStateEventArgs : EventArgs
    {
        public ToggleObjectStateEventArgs()
        {
        }

        public NoraEreignis Ereignis { get; set; }
    }
}
