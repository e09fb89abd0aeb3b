// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Position eines Textbausteins im Protokoll. Die Werte stehen so in der Datenbank
    /// (Spalte ReportTextBlockPosition, siehe CacheRelevancyStatements in ReportTextBlock).
    /// </summary>
    public enum TextblockPosition
    {
        /// <summary>
        /// Auf dem Deckblatt.
        /// </summary>
        OnCover = 1,
        /// <summary>
        /// Vor dem ersten Berichtspunkt.
        /// </summary>
        BeforeFirstItem = 2,
        /// <summary>
        /// Am Ende des Protokolls.
        /// </summary>
        EndOfReport = 3
    }
}
