/*
 * Stage and result codes for saving a review request, numbered implicitly from NoErrors at 0 to
 * Successfull at 14; inserting a member renumbers every member after it.
 */
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Prüfanfrage speichern
    /// </summary>
    public enum Status_ReviewRequestSaving
    {
        NoErrors = 0,
        Committing,
        Error_RefreshingRequest,
        Error_CoreData,
        Error_HandlingRequester,
        Error_HandlingReviewer,
        Error_HandlingRequestState,
        Error_HandlingParentLastModified,
        Error_DeletingRequest,
        Error_SavingWorkLog,
        Error_SavingItemLog,
        Error_SaveChanges,
        Error_CommittingTransaction,
        Error_Unspecified,
        Successfull
    }
}
