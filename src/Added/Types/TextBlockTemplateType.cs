// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Art einer Textbausteinvorlage. Die Werte werden als int gespeichert und verglichen
    /// (XControllerFixes.FixDuplicateTextBlocks).
    /// </summary>
    public enum TextBlockTemplateType
    {
        /// <summary>
        /// Textbaustein für Protokolle/Berichtspunkte.
        /// </summary>
        ReportRootTextBlock = 0,
        /// <summary>
        /// Textbaustein für die Tagesordnung.
        /// </summary>
        AgendaTextBlock = 1,
        /// <summary>
        /// Textbaustein für den Standard-Mailtext.
        /// </summary>
        DefaultMessageTextBlock = 2,
        /// <summary>
        /// Textbaustein für den nächsten Termin (Folgebesprechung).
        /// </summary>
        NextMeeting = 3
    }
}
