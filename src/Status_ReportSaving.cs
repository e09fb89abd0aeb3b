namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für das Abspeichern des Berichts
    /// </summary>
    public enum Status_ReportSaving
    {
        NoErrors = 0,
        Committing = 1,
        /// <summary>
        /// The _ToPhenix codes run from 2 to 10 and resume at 19; the _ToBB30 codes fill 11 to 18.
        /// </summary>
        Error_ReportNotFound_ToPhenix = 2,
        Error_FetchingReportFromDatabase_ToPhenix = 3,
        Error_FetchingReportCollectionFromDatabase_ToPhenix = 4,
        Error_UpdatingReportCollectionDefaultDocumentNumber_ToPhenix = 5,
        Error_SavingBasicInformation_ToPhenix = 6,
        Error_FetchingAttributeFromDatabase = 7,
        Error_FetchingAttributeValueFromDatabase = 8,
        Error_Unspecified_ToPhenix = 9,
        Error_CommittingTransaction_ToPhenix = 10,
        /// <summary>
        /// Fehler beim Konvertieren des Berichtspunktinhalts
        /// </summary>
        Error_ConvertingItemContent_ToBB30 = 11,
        /// <summary>
        /// Partner des Projekts nicht gefunden
        /// </summary>
        Error_ProjectPartnerNotFound_ToBB30 = 12,
        /// <summary>
        /// Report nicht gefunden.
        /// </summary>
        Error_ReportNotFound_ToBB30 = 13,
        /// <summary>
        /// Fehler beim Speichern der Dokumentnummer
        /// </summary>
        Error_SavingDocumentNumber_ToBB30 = 14,
        /// <summary>
        /// Fehler beim Speichern von ReportData
        /// </summary>
        Error_SavingReportData_ToBB30 = 15,
        /// <summary>
        /// Fehler beim Speichern von ReportEmployee
        /// </summary>
        Error_SavingReportEmployee_ToBB30 = 16,
        /// <summary>
        /// Nicht näher spezifizierter Fehler beim Speichern.
        /// </summary>
        Error_Unspecified_ToBB30 = 17,
        /// <summary>
        /// Fehler beim Commit der Transaktion.
        /// </summary>
        Error_CommittingTransaction_ToBB30 = 18,
        /// <summary>
        /// This comes after the _ToBB30 block, hence 19 instead of a place next to the other
        /// _ToPhenix codes.
        /// </summary>
        Error_SavingWorkLog_ToPhenix = 19,
        /// <summary>
        /// Successfull is 20, the highest value.
        /// </summary>
        Successfull = 20
    }
}
