using System;
using System.Collections.Generic;
using System.Linq;
using NoRA.Model;

namespace NoRA.Controller
{
    /// <summary>
    /// Builds the bottom status line: the number of current events on each display level, e.g.
    /// "Feuer:2 Störung:1", cut to the display width.
    /// </summary>
    public class StatusLinePrinter
    {
        private List<NoraEreignis> ereignisListe;
        private List<NoraAnzeigeEbene> anzeigeEbenen;
        private int nDisplayCols;
        private bool leereEbenenZeigen;
        private int ersteEbene;

        /// <param name="ereignisListe">All current events; null gives an empty line.</param>
        /// <param name="anzeigeEbenen">The display levels; null gives an empty line.</param>
        /// <param name="nDisplayCols">Width of the line in characters.</param>
        /// <param name="leereEbenenZeigen">Also list levels that have no events.</param>
        /// <param name="ersteEbene">Index of the first level in anzeigeEbenen to list.</param>
        public StatusLinePrinter(List<NoraEreignis> ereignisListe, List<NoraAnzeigeEbene> anzeigeEbenen, int nDisplayCols, bool leereEbenenZeigen, int ersteEbene)
        {
            this.ereignisListe = ereignisListe;
            this.anzeigeEbenen = anzeigeEbenen;
            this.nDisplayCols = nDisplayCols;
            this.leereEbenenZeigen = leereEbenenZeigen;
            this.ersteEbene = ersteEbene;
        }

        public string PrintLine()
        {
            if (this.ereignisListe == null || this.anzeigeEbenen == null)
                return "";

            var teile = new List<string>();
            foreach (var ebene in this.anzeigeEbenen.Skip(this.ersteEbene))
            {
                int anzahl = this.ereignisListe.Count(ereignis => ereignis.Ebene == ebene.Id);
                if (anzahl > 0 || this.leereEbenenZeigen)
                    teile.Add(string.Format("{0}:{1}", ebene.Name, anzahl));
            }

            string zeile = string.Join(" ", teile);
            return zeile.Length > this.nDisplayCols ? zeile.Substring(0, this.nDisplayCols) : zeile;
        }
    }
}
