// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Ebene, zu der ein gespeichertes Dokument gehört (ergibt sich aus den gesetzten IDs).
    /// </summary>
    public enum StoredDocumentLevel
    {
        Global,
        Project,
        ReportCollection,
        Report
    }
}
