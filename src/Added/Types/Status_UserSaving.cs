// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für das Abspeichern eines Benutzers.
    /// </summary>
    public enum Status_UserSaving
    {
        NoErrors = 0,
        Error_UserNotFound = 1,
        Error_PreparingNewUser = 2,
        Error_ApplyingTaskWatchItemValues = 3,
        Error_RefreshingWatchItem = 4,
        Error_SavingMarkedAsReadReportItemState = 5,
        Error_SavingRemovingAllReadStatesForItem = 6,
        Error_SaveChanges = 7,
        Error_SavingWorkLog = 8,
        Error_RefreshingUser = 9,
        Error_CommittingTransaction = 10,
        Error_Unspecified = 11,
        Successfull = 12
    }
}
