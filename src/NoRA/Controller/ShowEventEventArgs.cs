/*
 * Holds one event with its index, the group and event counts, and the full event list and display
 * levels, all as settable properties for event handlers.
 */
using System;
using System.Collections.Generic;
using NoRA.Model;

namespace NoRA.Controller
{
	public class ShowEventEventArgs : EventArgs
	{
		public ShowEventEventArgs()
		{
		}

		public NoraEreignis Ereignis { get; set; }

		public int EreignisIndex { get; set; }

		public int AnzahlGruppen { get; set; }

		public int AnzahlEreignisse { get; set; }

		public List<NoraEreignis> EreignisListe { get; set; }

		public List<NoraAnzeigeEbene> AnzeigeEbenen { get; set; }
	}
}
