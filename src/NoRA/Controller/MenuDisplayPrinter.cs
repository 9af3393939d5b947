/*
 * Renders a menu item and a window of its subitems as text lines: a title line, then at most six
 * subitem rows. An arrow column marks the selected row and whether more items lie above or below
 * the window. PrintDisplay first clears all eight lines, then picks the window from the selected
 * index, then writes the rows into it; unused lines stay empty.
 */
using ZenteRen;
using NoRA.Model;
using System;
using System.Linq;

namespace NoRA.Controller
{
	public partial class MenuDisplayPrinter : INotifierDisplayPrinter
	{
		private TextMenuItem menuItem = null;
		private int menuIndex = 0;
		private static int displayGridCount = 6;

		public MenuDisplayPrinter(TextMenuItem menuItem, int index)
		{
			this.menuItem = menuItem;
			this.menuIndex = index;
		}

		public TextLineDisplay PrintDisplay()
		{
			string[] lines = new string[8];
			ClearDisplayContent(lines);

			int startIndex = 0, dispCount = 0;
			this.ComputeStartAndDisplaycount(ref startIndex, ref dispCount);
			this.WertMenueItemsIntoDisplayOrganizer(lines, startIndex, dispCount);

			return new TextLineDisplay(lines);
		}

		private static void ClearDisplayContent(string[] lines)
		{
			for (int i = 0; i < lines.Length; i += 1)
				lines[i] = "";
		}

		/// <summary>
		/// With six grid rows and more than six subitems, only four rows show. An index below 3
		/// starts the window at 0, an index up to count-3 starts it at index-2, and later indices
		/// pin it to the last four. With 10 subitems, index 5 shows 3 to 6 and index 9 shows 6 to
		/// 9.
		/// </summary>
		private void ComputeStartAndDisplaycount(ref int startIndex, ref int dispCount)
		{
			int gegebeneAnzeigezeilen = MenuDisplayPrinter.displayGridCount;
			int oberePufferZeichen = gegebeneAnzeigezeilen - 3;
			int grenzeLaufnummer = this.menuItem.Subitems.Count;

			if (grenzeLaufnummer <= gegebeneAnzeigezeilen)
			{
				startIndex = 0;
				dispCount = grenzeLaufnummer;
			}
			else if (grenzeLaufnummer > gegebeneAnzeigezeilen && this.menuIndex < oberePufferZeichen)
			{
				startIndex = 0;
				dispCount = Math.Min(grenzeLaufnummer, gegebeneAnzeigezeilen - 2);
			}
			else if (grenzeLaufnummer > gegebeneAnzeigezeilen &&
					this.menuIndex >= oberePufferZeichen &&
					this.menuIndex < grenzeLaufnummer - 2)
			{
				startIndex = this.menuIndex - oberePufferZeichen + 1;
				dispCount = gegebeneAnzeigezeilen - 2;
			}
			else if (grenzeLaufnummer > gegebeneAnzeigezeilen &&
					this.menuIndex >= oberePufferZeichen &&
					this.menuIndex >= grenzeLaufnummer - 2)
			{
				startIndex = grenzeLaufnummer - (gegebeneAnzeigezeilen - 2);
				dispCount = gegebeneAnzeigezeilen - 2;
			}
		}

		private void WertMenueItemsIntoDisplayOrganizer(string[] lines, int startIndex, int dispCount)
		{
			lines[0] = string.Format("= {0} =", this.menuItem.Name);

			for (int i = 0; i < dispCount; i += 1)
			{
				string leftArrow = string.Format("{0}", this.blank);
				if (i == 0 && startIndex > 0)
					leftArrow = string.Format("{0}", this.arrowUp);

				if (i == dispCount - 1)
				{
					if (dispCount + startIndex < this.menuItem.Subitems.Count)
						leftArrow = string.Format("{0}", this.arrowDown);
				}

				// The selection marker replaces an up or down arrow on the same row.
				if (startIndex + i == this.menuIndex)
					leftArrow = string.Format("{0}", this.arrowLeft);

				string rechts = "";

				TextMenuItem subitem = this.menuItem.Subitems[startIndex + i];
				// Numbers are 1-based positions in the full subitem list, not in the window.
				string nummer = subitem.ShowNumber ? string.Format(" {0} ", startIndex + i + 1) : "";
				string name = subitem.Name;

				lines[1 + i] = string.Format("{0} {1}{2} {3} {4}", leftArrow, rechts, nummer, name, rechts);
			}
		}
	}
}
