
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Die verschiedenen Möglichkeiten, mit denen im ReportCollectionManager die Ausgabe der Berichtspunkte eingefärbt werden kann.
    /// </summary>
    public enum RelationDateForScheduleColor
    {
        /// <summary>
        /// The numbers are set explicitly, so code that keeps the number instead of the name relies
        /// on each option keeping its value.
        /// </summary>
        [LocalEnumDescription("TodayPrintDate")]
        TodayPrintDate = 0,
        [LocalEnumDescription("CurrentReport")]
        CurrentReport = 1,
        [LocalEnumDescription("NextReport")]
        NextReport = 2,
        [LocalEnumDescription("Deadline")]
        Deadline = 3
    }
}
