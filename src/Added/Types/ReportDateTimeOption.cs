// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Benannte Optionen für ReportCollectionSetting.DefaultReportDateTime.
    /// Report.cs vergleicht DefaultReportDateTime direkt mit diesen Werten, daher sind sie vom Typ DefaultReportDateTime.
    /// </summary>
    public static class ReportDateTimeOption
    {
        /// <summary>
        /// Das Protokolldatum eines neuen Protokolls wird auf das aktuelle Datum gesetzt.
        /// </summary>
        public const DefaultReportDateTime SetReportDateToExportDate = DefaultReportDateTime.Today;
    }
}
