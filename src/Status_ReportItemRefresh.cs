namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// No explicit values: NoErrors is 0 and Successfull is 4, and inserting a member shifts the
    /// later codes.
    /// </summary>
    public enum Status_ReportItemRefresh
    {
        /// <summary>
        /// Erfolgreicher Aufruf ohne Infos.
        /// </summary>
        NoErrors,
        /// <summary>
        /// Der Berichtspunkt wurde in der Datenbank nicht gefunden.
        /// </summary>
        Error_ReportItemNotFoundInDataBase,
        /// <summary>
        /// Fehler, beim Laden des Berichtspunkts.
        /// </summary>
        Error_FetchingReportItemFromDatabase,
        /// <summary>
        /// Der Fehler ist nicht näher spezifiziert.
        /// </summary>
        UnspecifiedError,
        /// <summary>
        /// Erfolgreicher Aufruf.
        /// </summary>
        Successfull
    }
}
