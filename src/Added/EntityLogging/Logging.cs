// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
using System.Net;
using System.Text;

namespace Gartetix.GartetixX.EntityLogging
{
    /// <summary>
    /// Aufbereitung von Entitaeten-Protokolleintraegen fuer die Anzeige.
    /// </summary>
    public static class Logging
    {
        /// <summary>
        /// Formatiert einen Protokolleintrag als HTML, z.B.
        /// "&lt;b&gt;TaskItem&lt;/b&gt; Update Subject: 'alt' &amp;rarr; 'neu' (Teil)".
        /// </summary>
        /// <param name="aModule">betroffene Entitaet</param>
        /// <param name="aType">geaendertes Feld bzw. Aspekt</param>
        /// <param name="aMethod">Art der Aenderung</param>
        /// <param name="aChangeFrom">alter Wert (kann leer sein)</param>
        /// <param name="aChangeTo">neuer Wert (kann leer sein)</param>
        /// <param name="aChangedSubEntity">geaenderte Unterentitaet (kann leer sein)</param>
        public static string LogTextAsHtml(LogModule aModule, LogType aType, LogMethod aMethod, string aChangeFrom, string aChangeTo, string aChangedSubEntity)
        {
            StringBuilder lHtml = new StringBuilder();
            lHtml.Append("<b>").Append(WebUtility.HtmlEncode(aModule.ToString())).Append("</b> ");
            lHtml.Append(WebUtility.HtmlEncode(aMethod.ToString()));
            if (aType != LogType.None)
            {
                lHtml.Append(' ').Append(WebUtility.HtmlEncode(aType.ToString()));
            }

            bool lHasFrom = !string.IsNullOrEmpty(aChangeFrom);
            bool lHasTo = !string.IsNullOrEmpty(aChangeTo);
            if (lHasFrom || lHasTo)
            {
                lHtml.Append(": ");
                if (lHasFrom)
                {
                    lHtml.Append(WebUtility.HtmlEncode(aChangeFrom));
                }
                if (lHasFrom && lHasTo)
                {
                    lHtml.Append(" &rarr; ");
                }
                if (lHasTo)
                {
                    lHtml.Append(WebUtility.HtmlEncode(aChangeTo));
                }
            }

            if (!string.IsNullOrEmpty(aChangedSubEntity))
            {
                lHtml.Append(" (").Append(WebUtility.HtmlEncode(aChangedSubEntity)).Append(')');
            }

            return lHtml.ToString();
        }
    }
}
