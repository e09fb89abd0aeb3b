namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für das Abspeichern der Projektdaten
    /// </summary>
    public enum Status_ProjectSaving
    {
        NoErrors = 0,
        /// <summary>
        /// Error codes 1 to 6 follow NoErrors, and Error_Unspecified is the last value.
        /// </summary>
        Error_ProjectNotFound = 1,
        Error_FetchingProjectFromDatabase = 2,
        Error_SaveChanges = 3,
        Error_SavingWorkLogs = 4,
        Error_CommittingTransaction = 5,
        Error_Unspecified = 6,
    }
}
