// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System.Collections.Generic;
using System.Drawing;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Hilfen für das Zeichnen von Protokollen: Zwischenspeicher der aus Vorlagen erzeugten Schriften (Schlüssel = Vorlagen-ID).
    /// </summary>
    public static class ReportPaintingTools
    {
        /// <summary>
        /// Schriften der Inhaltsvorlagen (TemplateManager.gTemplate_Font(BBLEih_Inhalt_Model)).
        /// </summary>
        public static Dictionary<string, Font> gTemplateFonts = new Dictionary<string, Font>();

        /// <summary>
        /// Schriften der Kerndaten-Felder (TemplateManager.gTemplate_Font(BBDBiDf_Felder)).
        /// </summary>
        public static Dictionary<string, Font> gCoreDataTemplateFonts = new Dictionary<string, Font>();
    }
}
