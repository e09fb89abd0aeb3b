// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Art eines Elements der Protokollstruktur (ProtocollStructure).
    /// </summary>
    public enum StructureElementType
    {
        Header,
        ReportCoreData,
        Participants,
        TextBlockOnCover,
        TextBlockBeforeItems,
        ReportItemHeader,
        Chapter,
        ReportItem,
        TextBlockEndOfReport,
        Footer
    }
}
