/*
 * Result and stage codes for saving a report item comment, numbered implicitly from NoErrors at 0
 * to Successfull at 17.
 */
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Berichtspunktkommentar speichern.
    /// </summary>
    public enum Status_CommentSaving
    {
        /// <summary>
        /// Because the values are implicit, inserting a member anywhere shifts every later number,
        /// including that of Successfull.
        /// </summary>
        NoErrors = 0,
        Committing,
        Error_CommentText,
        Error_CommentDeletingImages,
        Error_CommentAddingImages,
        Error_CommentModifyingImages,
        Error_CommentDeletingDocuments,
        Error_CommentAddingDocuments,
        Error_CommentUnspecified,
        Error_HandlingParentLastModified,
        Error_ApplyingDeletionStates,
        Error_DeletingComment,
        Error_SavingLog,
        Error_SavingWorkLog,
        Error_SaveChanges,
        Error_CommittingTransaction,
        Error_Unspecified,
        Successfull
    }
}
