// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Darstellungsart eines Dashboard-Diagramms (Namen wie die Diagrammtypen des Chart-Controls).
    /// </summary>
    public enum ChartViewType
    {
        Bar,
        StackedBar,
        Line,
        FullStackedLine
    }
}
