/*
 * Holds a menu item and a selected index, plus the event list and display levels, as settable
 * properties for handlers.
 */
using System;
using System.Collections.Generic;
using NoRA.Model;

namespace NoRA.Controller
{
	public class ShowMenuEventArgs : EventArgs
	{
		public ShowMenuEventArgs()
		{
		}

		public TextMenuItem Item { get; set; }

		public int Index { get; set; }

		public List<NoraEreignis> EreignisListe { get; set; }

		public List<NoraAnzeigeEbene> AnzeigeEbenen { get; set; }
	}
}
