namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum für die möglichen Relationen.
    /// </summary>
    public enum ReportingRelation
    {
        /// <summary>
        /// Hierarchische Relation des Typs Ordner.
        /// </summary>
        Folder = 0,

        /// <summary>
        /// Hierarchische Relation des Typs Berichtssammlung.
        /// </summary>
        ReportCollection = 1,

        /// <summary>
        /// Hierarchische Relation des Typs Bericht.
        /// </summary>
        Report = 2,

        /// <summary>
        /// Hierarchische Relation des Typs Berichtspunkt.
        /// </summary>
        ReportItem = 3,

        /// <summary>
        /// Kapitel des Berichtspunkts.
        /// </summary>
        Chapter = 4,

        /// <summary>
        /// Berichtspunktstatusliste.
        /// </summary>
        ReportItemStatusName = 5,

        /// <summary>
        /// Status des Berichtspunkts.
        /// </summary>
        ReportItemStatus = 6,

        /// <summary>
        /// Projektdaten der Firma.
        /// </summary>
        CompanyProjectData = 7,

        /// <summary>
        /// Projektdaten des Mitarbeiters.
        /// </summary>
        EmployeeProjectData = 8,

        /// <summary>
        /// Filterung der hierarchischen Relation anhand eines Schlüsselwortes.
        /// </summary>
        KeywordFilter = 9,

        /// <summary>
        /// Attribute in der hierarchischen Relation.
        /// </summary>
        Attribute = 10,
    }
}
