// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für das Abspeichern eines Rechtesatzes (UserRightsSet).
    /// </summary>
    public enum Status_UserRightsSetSaving
    {
        NoErrors = 0,
        Error_RightsSetNotFound = 1,
        Error_PreparingValues = 2,
        Error_SaveChanges = 3,
        Error_SavingWorkLog = 4,
        Error_RefreshingRightsSet = 5,
        Error_CommittingTransaction = 6,
        Successfull = 7
    }
}
