/*
 * Holds a title, two labels, two entry texts and the index of the focused entry, all as settable
 * properties for event handlers.
 */
using System;
namespace NoRA.Controller
{
	public class ShowInputEventArgs : EventArgs
	{
        public ShowInputEventArgs()
        {
        }

        public string Title { get; set; }

        public string Label1 { get; set; }

        public string Label2 { get; set; }

        public int FocusedEntry { get; set; }

        public string EntryText1 { get; set; }

        public string EntryText2 { get; set; }
    }
}
