/*
 * Renders one event as text lines for a display. The lines are a header with the shortened code
 * name and the group/event counts, then the type and address, the detector text and the group
 * text. An arrow column on the left shows whether earlier or later events exist. All values come
 * from the constructor, so each instance prints one fixed screen.
 */
using ZenteRen;
using IrasBasic;
using NoRA.Model;
using System;
using System.Collections.Generic;

namespace NoRA.Controller
{
	public partial class EventDisplayPrinter : INotifierDisplayPrinter
	{
		private NoraEreignis ereignis;
		private int nEreignisse = 0;
		private int nGruppen = 0;
		private int nDisplayCols = 0;
		private int eventIndex = 0;

		public EventDisplayPrinter(NoraEreignis ereignis, int index, int nEreignisse, int nGruppen, int nDisplayCols)
		{
			this.ereignis = ereignis;
			this.eventIndex = index;
			this.nEreignisse = nEreignisse;
			this.nGruppen = nGruppen;
			this.nDisplayCols = nDisplayCols;
		}

		public TextLineDisplay PrintDisplay()
		{
			string[] lines = new string[7];

			string leftUpArrow = this.eventIndex > 0 ? string.Format("{0}", this.arrowUp) : string.Format("{0}", this.blank);
			string rightDownArrow = this.eventIndex < this.nEreignisse - 1 ? string.Format("{0}", this.arrowDown) : string.Format("{0}", this.blank);
			string noArrow = string.Format("{0}", this.blank);

			lines[0] = HeaderLine();
			lines[1] = leftUpArrow + " " + EventTypeLine();
			lines[2] = noArrow + " " + MelderTextLine();
			lines[3] = noArrow + " " + GroupTextLine();
			lines[4] = rightDownArrow + " " + EmptyLine();

			return new TextLineDisplay(lines);
		}

		private string ShortCodename()
		{
			string name = this.ereignis.Codename;
			// Only names longer than eight characters change: cut to eight, the first letter
			// upper-cased.
			if (name.Length > 8)
				name = string.Format("{0}{1}", name.ToUpper()[0], name.Substring(1, 7));

			return name;
		}

		private string HeaderLine()
		{
			// For example, code name NAME with 3 groups and 10 events gives "NAME 3/10".
			return string.Format("{0} {1}/{2}", this.ShortCodename(), this.nGruppen, this.nEreignisse);
		}

		private string EventTypeLine()
		{
			string name = this.ShortCodename();
			string type = DeviceTypeToString.Get(ereignis.Typ);
			string address = this.AddressText();

			return string.Format("{0} {1} {2}", name, type, address);
		}

		private string AddressText()
		{
			string gruppe = string.Format("{0}", this.ereignis.Gruppe);
			string melder = string.Format("{0}", this.ereignis.Melder);

			// Gruppe 12 with Melder 0 gives "12", and with Melder 3 gives "12:3".
			if (this.IsWithoutAddress())
				return "";
			else
			{
				if (this.ereignis.Melder == 0)
					return string.Format("{0}", gruppe);
				else return string.Format("{0}:{1}", gruppe, melder);
			}
		}

		private bool IsWithoutAddress()
		{
			// && binds tighter than ||, so Netzausfall and Verbindungsfehler events never show an
			// address, while Nebenrechner events hide it only when Gruppe and Melder are both 0.
			if (this.ereignis.Gruppe == 0 && this.ereignis.Melder == 0 &&
				EventTypeConverter.EreignisTyps.Nebenrechner == ereignis.Typ ||
				EventTypeConverter.EreignisTyps.Netzausfall == ereignis.Typ ||
				EventTypeConverter.EreignisTyps.Verbindungsfehler == ereignis.Typ)
				return true;
			else
				return false;
		}

        private string MelderTextLine()
        {
            return this.LocalText(this.ereignis.MelderText);
        }

		private string GroupTextLine()
		{
            return this.LocalText(this.ereignis.GruppenText);
		}

		private string EmptyLine()
		{
			return "";
		}

        private string LocalText(string text)
        {
            // Null, empty or whitespace text gives an empty line; otherwise every ß becomes b and
            // the ends are trimmed.
            if (!string.IsNullOrWhiteSpace(text))
                return text.Replace('ß', 'b').Trim();
            else
                return "";
        }
    }
}
