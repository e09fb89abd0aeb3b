
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enumeration für die KeywordCategoryFilter. Hiermit wird festgelegt, in welchem
    /// Zielfeld die Reportings-Suche stattfinden soll.
    /// </summary>
    public enum ReportingKeywordCategoryFilter
    {
        /// <summary>
        /// Freitext im Berichtspunkt
        /// </summary>
        [LocalEnumDescription("FreeTextReportItem")]
        ReportItemFreeText = 0,
        /// <summary>
        /// Berichtskommentar
        /// </summary>
        [LocalEnumDescription("CommentReport")]
        ReportComment = 1,
        /// <summary>
        /// Kommentar im Berichtspunkt
        /// </summary>
        [LocalEnumDescription("CommentReportItem")]
        ReportItemComment = 2,
        /// <summary>
        /// Kurzinhalt des Berichtspunkts
        /// </summary>
        [LocalEnumDescription("ShortReportItem")]
        ReportItemShort = 3,
        /// <summary>
        /// Inhalt des Berichtspunkts
        /// </summary>
        [LocalEnumDescription("ContentReportItem")]
        ReportItemContent = 4,
        /// <summary>
        /// Berichtstitel
        /// </summary>
        [LocalEnumDescription("ReportingReportSubject")]
        ReportSubject = 5,
        /// <summary>
        /// Aufgabe im Berichtspunkt
        /// </summary>
        [LocalEnumDescription("TaskSubject")]
        TaskSubject = 6,
        /// <summary>
        /// Aufgabenbeschreibung im Berichtspunkt
        /// </summary>
        [LocalEnumDescription("TaskDescription")]
        TaskDescription = 7,
        /// <summary>
        /// Aufgabenkommentar im Berichtspunkt
        /// </summary>
        [LocalEnumDescription("TaskComments")]
        TaskComments = 8
    }
}
