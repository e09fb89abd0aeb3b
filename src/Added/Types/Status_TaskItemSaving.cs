// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für das Abspeichern einer Aufgabe (XControllerSave.SaveTaskItem).
    /// </summary>
    public enum Status_TaskItemSaving
    {
        /// <summary>
        /// NoErrors has the value 0, so a newly defaulted Status_TaskItemSaving field or variable
        /// starts out as NoErrors.
        /// </summary>
        NoErrors = 0,
        /// <summary>
        /// Every value is set explicitly, so each member keeps its number if members are reordered.
        /// A new member needs an unused number, for example 42.
        /// </summary>
        Committing = 1,
        Error_SavingTaskItemAlreadyDeleted = 2,
        Error_GettingTaskItemCode = 3,
        Error_SavingTaskItemCoreData = 4,
        Error_SavingTaskItemDateTime = 5,
        Error_SavingTaskItemDescription = 6,
        Error_SavingTaskItemInternalNote = 7,
        Error_SavingTaskItemInvolved = 8,
        Error_SavingTaskItemPriority = 9,
        Error_SavingTaskItemStatus = 10,
        Error_SavingTaskItemType = 11,
        Error_SavingTaskItemReminderInfo = 12,
        Error_ApplyingDeletionStates = 13,
        Error_ApplyingSaveAllUnchangedValues = 14,
        /// <summary>
        /// Attribute values, images, documents and report items each get adding and deleting codes,
        /// plus an Unspecified code for other failures in that group.
        /// </summary>
        Error_AddingAttributeValues = 15,
        Error_ModifyingAttributeValues = 16,
        Error_DeletingAttributeValues = 17,
        Error_AttributeValuesUnspecified = 18,
        Error_AddingImages = 19,
        Error_DeletingImages = 20,
        Error_ImagesUnspecified = 21,
        Error_AddingDocuments = 22,
        Error_DeletingDocuments = 23,
        Error_DocumentsUnspecified = 24,
        Error_AddingReportItems = 25,
        Error_DeletingReportItems = 26,
        Error_ReportItemsUnspecified = 27,
        /// <summary>
        /// The Comment codes repeat the same split for the comment text and for the comment's
        /// images and documents.
        /// </summary>
        Error_CommentText = 28,
        Error_CommentAddingImages = 29,
        Error_CommentModifyingImages = 30,
        Error_CommentDeletingImages = 31,
        Error_CommentAddingDocuments = 32,
        Error_CommentDeletingDocuments = 33,
        Error_CommentUnspecified = 34,
        Error_AddingTaskItemLogs = 35,
        Error_SaveChanges = 36,
        Error_SavingWorkLog = 37,
        Error_RefreshingTaskItem = 38,
        Error_CommittingTransaction = 39,
        Error_Unspecified = 40,
        /// <summary>
        /// Successfull is the highest value, 41, one above Error_Unspecified.
        /// </summary>
        Successfull = 41
    }
}
