// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Art eines gespeicherten Dokuments (Spalte StoredDocumentType). Der Code verwendet keinen benannten Wert;
    /// XControllerFixes.MoveFinalizedReportsToStoredDocuments schreibt für übernommene Protokoll-PDFs den Wert 0.
    /// </summary>
    public enum StoredDocumentType
    {
    }
}
