namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für das Abspeichern der Attributes.
    /// </summary>
    public enum Status_AttributeSaving
    {
        NoErrors = 0,
        /// <summary>
        /// Implicitly 1, a separate value from NoErrors (0); the error codes follow from 2.
        /// </summary>
        Successfull,
        Error_AttributeNotFound,
        Error_FetchingAttributeFromDatabase,
        Error_UpdatingAttachedEntity_ReportItem,
        Error_SaveChanges,
        Error_CommittingTransaction,
        Error_SavingWorkLog
    }
}
