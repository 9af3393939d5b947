/*
 * Maps message codes to two-letter abbreviations for compact display, so callers can show a short
 * tag instead of the full code name.
 */
using System;
using IrasBasic;

namespace NoRA.Helper
{
    /// <summary>Liefert Kurzbezeichnungen für Meldungscodes.</summary>
    public static class CodeToString
    {
        /// <summary>
        /// Gibt den Code als String am die Ausgabe zurück. 
        /// </summary>
        /// <param name="code">Code.</param>
        public static string Get(Codes code)
        {
            switch (code)
            {
                case Codes.feuer:
                    return "Fi";
                case Codes.stoe:
                    return "St";
                case Codes.hinw:
                    return "Hi";
                case Codes.absch:
                    return "Ab";
                case Codes.erkund:
                    return "Er";
                case Codes.tech_al:
                    return "Ta";
                case Codes.einbruch:
                    return "Ei";
                case Codes.sabotage:
                    return "Sa";
                case Codes.alarm:
                    return "Al";
                case Codes.ausgeloest:
                    return "AS";
                case Codes.feuer_rev:
                    return "Fr";
                case Codes.revision:
                    return "Re";
            }

            // Any code without its own case falls back to the enum member's name from ToString, so
            // codes added later still produce text rather than an empty string or an exception.
            return code.ToString();
        }

    }

}
