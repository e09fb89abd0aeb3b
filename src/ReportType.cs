namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum für die verschiedenen Berichtstypen
    /// </summary>
    public enum ReportType
    {
        /// <summary>
        /// Protokoll
        /// </summary>
        Report = 0,
        /// <summary>
        /// Auswertung
        /// </summary>
        Reporting = 1,
        /// <summary>
        /// Tagesordnung
        /// </summary>
        Agenda = 2,
        /// <summary>
        /// Values are explicit, so members keep their numbers if reordered.
        /// </summary>
        AddressExport = 3,
    }
}
