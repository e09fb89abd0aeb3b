namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Today is 0 here but 1 in the enum below, so values must not be cast from one to the other.
    /// </summary>
    public enum DefaultReportDateTime
    {
        [LocalEnumDescription("CurrentDate")]
        Today = 0,
        [LocalEnumDescription("NoSuggestion")]
        NoSuggestion = 1
    }
    /// <summary>
    /// CollectionDate is a second name for ReportDate, and both are 0.
    /// </summary>
    public enum DefaultReportItemClosedDateTime
    {
        [LocalEnumDescription("ReportDate")]
        ReportDate = 0,
        [LocalEnumDescription("CurrentDate")]
        Today = 1,
        [LocalEnumDescription("NoSuggestion")]
        NoSuggestion = 2,
        // Weiterer Name für ReportDate, wie er in Teilen des Codes verwendet wird (gleicher Wert)
        CollectionDate = ReportDate
    }
}
