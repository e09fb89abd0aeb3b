namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Die verschiedenen Optionszahlwerte <para/>
    /// Wird genutzt bei Einstellungen des Berichtsmanagers.
    /// </summary>
    public enum ReportCollectionFontStyles
    {
        /// <summary>
        /// Explicit values 0 to 6 keep each style's number fixed even if members are reordered.
        /// </summary>
        CoverFontStyleAutoCreated = 0,
        HistoryFontStyleAutoCreated = 1,
        ParticipantMailingFontStyleAutoCreated = 2,
        ScheduleDueFontStyleAutoCreated = 3,
        ScheduleNotDueFontStyleAutoCreated = 4,
        ScheduleOvertDueFontStyleAutoCreated = 5,
        ClosedReportItemFontStyleAutoCreated = 6
    }
}
