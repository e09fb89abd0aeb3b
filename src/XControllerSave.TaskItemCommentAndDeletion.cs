/*
 * Applies the comment part of a task change set, and soft-deletes a task together with its
 * children. SaveTaskItemComment works on the task that the caller already tracks. It finds or
 * creates one TaskItemComment and copies its text. It flags removed images and documents as
 * deleted, then numbers and attaches added ones. Its TaskItemLog entries go into the caller's
 * list, and it never calls SaveChanges itself. SetDeletedForTaskItem reloads the task through the
 * context inside its own transaction, flags the task and each child collection, deletes the log
 * rows, then saves and commits. Both report through a Status_TaskItemSaving out value, but only
 * the first rethrows.
 */
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Windows.Forms;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        
        /// <summary>
        /// Leaves the comment untouched unless TaskItemCommentChanged is set. Each stage has its
        /// own catch that sets a specific status, logs and rethrows. The outer catch keeps that
        /// status and logs a second time, so every failure reaches the caller as an exception with
        /// a precise aStatus. aTaskLogs is the caller's shared log list; this method adds entries
        /// to it only once all stages have succeeded, and only as decided at the end.
        /// </summary>
        private static Boolean SaveTaskItemComment(Gartetix.GartetixX.Data.CurrentUserEnvironment aEnvironment,
            Gartetix.GartetixX.Data.TaskItem aTaskItem,
            Gartetix.GartetixX.Data.UnsavedChanges.UnsavedChanges_TaskItem aUnsavedChanges, Entities aContext,
            List<TaskItemLog> aTaskLogs,
            out Status_TaskItemSaving aStatus)
        {

            aStatus = Status_TaskItemSaving.NoErrors;
            // Entries are collected locally first, so they can be dropped as a whole when an
            // existing comment turns out to be unchanged.
            List<TaskItemLog> lLogs = new List<TaskItemLog>();
            try
            {
                if (aUnsavedChanges.TaskItemCommentChanged)
                {
                    TaskItemComment lComment = null;
                    Boolean lIsNew = true;
                    #region Comment
                    try
                    {

                        // An ID of zero or less means a new comment. A positive ID that matches
                        // none of the task's loaded comments also leads to a new comment rather
                        // than an error.
                        if (aUnsavedChanges.ExistingCommentIdChanged > 0)
                        {
                            lComment = aTaskItem.TaskItemComments.FirstOrDefault(s => s.TaskItemCommentID == aUnsavedChanges.ExistingCommentIdChanged);
                        }
                        if (lComment == null)
                        {
                            lComment = new TaskItemComment();
                            lComment.CreatedByID = aEnvironment.CurrentUserId;
                            lComment.CreationDate = DateTime.Now;
                            // The comment is attached only through the task's collection; no
                            // separate Add on the context is made.
                            aTaskItem.TaskItemComments.Add(lComment);
                            lLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Create, LogType.TaskItemComment, string.Empty, aEnvironment.CurrentUser.UserName));
                        }
                        else
                        {

                            // Loads the creator reference explicitly when only its foreign key is
                            // set, before DateAndName is read into the edit entry.
                            if (lComment.CreatedBy == null && lComment.CreatedByID != null)
                            {
                                aContext.Entry(lComment).Reference(c => c.CreatedBy).Load();
                            }
                            // An existing comment always queues this Edit entry. The count check
                            // at the end treats it as the baseline and keeps the list only when
                            // something else joins it.
                            lLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Edit, LogType.TaskItemComment, string.Empty, lComment.DateAndName));
                            lIsNew = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        aStatus = Status_TaskItemSaving.Error_CommentText;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemComment", string.Format("Error during getting or creating comment for TaskItemID: {0}.", aTaskItem.TaskItemID), null);
                        throw;
                    }
                    #endregion
                    #region Comment-Text
                    try
                    {
                        if (aUnsavedChanges.ChangeTo_Comment)
                        {
                            #region Log
                            // A new comment records its creation only through the Create entry, so
                            // the old-to-new text entry is written for existing comments alone.
                            if (lIsNew == false)
                            {
                                lLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Edit, LogType.TaskItemCommentText, lComment.Comment, aUnsavedChanges.CommentTextChanged));
                            }
                            #endregion
                            // Plain text and RTF are replaced together; neither changes unless
                            // ChangeTo_Comment is set.
                            lComment.Comment = aUnsavedChanges.CommentTextChanged;
                            lComment.CommentRTF = aUnsavedChanges.CommentRtfChanged;
                        }
                    }
                    catch (Exception ex)
                    {
                        aStatus = Status_TaskItemSaving.Error_CommentText;
                        // lComment cannot be null here, because the first region either assigned
                        // it or rethrew.
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemComment", string.Format("Error during saving new CommentText for TaskItemID: {0} - CommentID: {1}.", aTaskItem.TaskItemID, lComment.TaskItemCommentID), null);
                        throw;
                    }
                    #endregion
                    if (aUnsavedChanges.ChangeTo_CommentImages)
                    {
                        #region Images Removed
                        try
                        {
                            foreach (TaskItemImage lRemovedImage in aUnsavedChanges.CommentImagesRemoved)
                            {
                                // Matching is by TaskItemImageID among this comment's images only.
                                // A removed image that is not found there produces no log entry
                                // and no change.
                                TaskItemImage lNotAddedTaskItemImage = lComment.CommentImages.FirstOrDefault(s => s.TaskItemImageID == lRemovedImage.TaskItemImageID);
                                if (lNotAddedTaskItemImage != null)
                                {//wenn das Bild vorher nicht gelöscht wurde und danach direckt hinzugefügt wurde, dann ignorieren.
                                    #region Log
                                    lLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Remove, LogType.TaskItemImage, lNotAddedTaskItemImage.ImageNameFormatted, string.Empty));
                                    #endregion
                                    // Removal is a soft delete: the image stays in both
                                    // collections, with its deletion flag, date and user set.
                                    lNotAddedTaskItemImage.IsDeleted = true;
                                    lNotAddedTaskItemImage.DeletionDate = DateTime.Now;
                                    lNotAddedTaskItemImage.DeletedByID = aEnvironment.CurrentUserId;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            aStatus = Status_TaskItemSaving.Error_CommentDeletingImages;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemComment", string.Format("Error during deleting CommentImages for TaskID: {0} - CommentID: {1}.", aTaskItem.TaskItemID, lComment.TaskItemCommentID), null);
                            throw;
                        }
                        #endregion
                        #region Images Added
                        try
                        {
                            //'LastSortingNumber
                            int lSortingNumber = 0;
                            int lCodeNumber = 1;
                            // Numbering continues from all of the task's images, not just this
                            // comment's, and the maxima include deleted images once any image is
                            // still active. Example: sorting numbers 0, 1 and 4 with codes 001,
                            // 002 and 005, at least one active, give the first new image sorting
                            // number 5 and code 006. With no active image, numbering starts at
                            // sorting 0 and code 001.
                            if (aTaskItem.TaskItemImages.Any(s => s.IsDeleted == false))
                            {
                                lSortingNumber = aTaskItem.TaskItemImages.Max(s => s.SortingNumber);
                                lSortingNumber++;
                                // Max compares codes as strings, which follows numeric order only
                                // while all codes have the same width. If the largest code does
                                // not parse, TryParse leaves 0 and the increment makes the next
                                // code 001.
                                Int32.TryParse(aTaskItem.TaskItemImages.Max(s => s.Code), out lCodeNumber);
                                lCodeNumber++;
                            }
                            //'add new items
                            foreach (TaskItemImage lNewImage in aUnsavedChanges.CommentImagesAdded)
                            {
                                //' New image
                                lNewImage.Code = lCodeNumber.ToString("D3");
                                #region Log
                                lLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Create, LogType.TaskItemImage, string.Empty, lNewImage.ImageNameFormatted));
                                #endregion
                                // Each added image takes the next sorting number and a code padded
                                // by D3 to at least three digits: 7 becomes 007, while 1000 stays
                                // 1000.
                                lNewImage.SortingNumber = lSortingNumber;
                                lNewImage.CreationDate = DateTime.Now;
                                lNewImage.CreatedByID = aEnvironment.CurrentUserId;
                                // The image joins both the task's collection and the comment's, so
                                // later task-wide numbering counts it as well.
                                aTaskItem.TaskItemImages.Add(lNewImage);
                                lComment.CommentImages.Add(lNewImage);
                                lSortingNumber++;
                                lCodeNumber++;
                            }
                        }
                        catch (Exception ex)
                        {
                            aStatus = Status_TaskItemSaving.Error_CommentAddingImages;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemComment", string.Format("Error during Adding CommentImages for TaskID: {0} - CommentID: {1}.", aTaskItem.TaskItemID, lComment.TaskItemCommentID), null);
                            throw;
                        }
                        #endregion
                    }
                    if (aUnsavedChanges.ChangeTo_CommentDocuments)
                    {

                        #region Documents Removed
                        try
                        {
                            foreach (TaskItemDocument lRemovedDocument in aUnsavedChanges.CommentDocumentsRemoved)
                            {
                                // Documents are matched by TaskItemDocumentID within this
                                // comment's documents; unmatched entries are skipped without a log
                                // entry.
                                TaskItemDocument lNotAddedTaskItemDocument = lComment.CommentDocuments.FirstOrDefault(s => s.TaskItemDocumentID == lRemovedDocument.TaskItemDocumentID);
                                if (lNotAddedTaskItemDocument != null)
                                {//wenn das Dokument vorher nicht gelöscht wurde und danach direckt hinzugefügt wurde, dann ignorieren.
                                    #region Log
                                    lLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Remove, LogType.TaskItemDocument, lNotAddedTaskItemDocument.DocumentCodeAndNameFormatted, string.Empty));
                                    #endregion
                                    // Soft delete, as for images: the document remains attached,
                                    // with flag, date and user set.
                                    lNotAddedTaskItemDocument.IsDeleted = true;
                                    lNotAddedTaskItemDocument.DeletionDate = DateTime.Now;
                                    lNotAddedTaskItemDocument.DeletedByID = aEnvironment.CurrentUserId;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            aStatus = Status_TaskItemSaving.Error_CommentDeletingDocuments;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemComment", string.Format("Error during deleting CommentDocuments for TaskID: {0} - CommentID: {1}.", aTaskItem.TaskItemID, lComment.TaskItemCommentID), null);
                            throw;
                        }
                        #endregion
                        #region Documents Added
                        try
                        {
                            //'LastSortingNumber
                            int lSortingNumber = 0;
                            int lCodeNumber = 1;
                            // This is the same scheme as for images, run over the task's
                            // documents, so image and document codes count independently. A task
                            // whose highest document code is 003 gets 004 even when its images
                            // have reached 010.
                            if (aTaskItem.TaskItemDocuments.Any(s => s.IsDeleted == false))
                            {
                                lSortingNumber = aTaskItem.TaskItemDocuments.Max(s => s.SortingNumber);
                                lSortingNumber++;
                                Int32.TryParse(aTaskItem.TaskItemDocuments.Max(s => s.Code), out lCodeNumber);
                                lCodeNumber++;
                            }
                            //'add new items
                            foreach (TaskItemDocument lNewDocument in aUnsavedChanges.CommentDocumentsAdded)
                            {
                                //' New document
                                lNewDocument.Code = lCodeNumber.ToString("D3");
                                #region Log
                                lLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Create, LogType.TaskItemDocument, string.Empty, lNewDocument.DocumentCodeAndNameFormatted));
                                #endregion
                                lNewDocument.SortingNumber = lSortingNumber;
                                lNewDocument.CreationDate = DateTime.Now;
                                lNewDocument.CreatedByID = aEnvironment.CurrentUserId;
                                aTaskItem.TaskItemDocuments.Add(lNewDocument);
                                // Like images, the document is added to both the task and the
                                // comment.
                                lComment.CommentDocuments.Add(lNewDocument);
                                lSortingNumber++;
                                lCodeNumber++;
                            }
                        }
                        catch (Exception ex)
                        {
                            aStatus = Status_TaskItemSaving.Error_CommentAddingDocuments;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemComment", string.Format("Error during Adding CommentDocuments for TaskID: {0} - CommentID: {1}.", aTaskItem.TaskItemID, lComment.TaskItemCommentID), null);
                            throw;
                        }
                        #endregion
                    }
                    #region add logs comment
                    // A new comment always passes its entries on. An existing comment always holds
                    // its Edit entry, so more than one entry means a real change. A text edit
                    // gives two entries and is kept; a save that altered nothing gives one and is
                    // dropped.
                    if (lIsNew)
                    {
                        aTaskLogs.AddRange(lLogs);
                    }
                    else if (lIsNew == false && lLogs.Count() > 1)
                    {
                        aTaskLogs.AddRange(lLogs);
                    }
                    #endregion

                    // The modification stamp is set even when the entries were dropped as
                    // unchanged.
                    lComment.LastModifiedDate = DateTime.Now;
                    lComment.LastModifiedByID = aEnvironment.CurrentUserId;
                }
            }
            catch (Exception ex)
            {
                // The inner catches set a specific status before rethrowing. Only an exception
                // raised outside them, such as while the entries are handed over or the comment is
                // stamped, gets Error_CommentUnspecified.
                if (aStatus == Status_TaskItemSaving.NoErrors)
                {
                    aStatus = Status_TaskItemSaving.Error_CommentUnspecified;
                }
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemComment", string.Format("Error during handling TaskItemComment for TaskID: {0}", aTaskItem.TaskItemID), null);
                throw;
            }

            // Reached only when no exception left the block above, since every catch there
            // rethrows.
            XControllerDelete.DeleteEntity(aEnvironment, null, aContext, true, true, false);

            // The result is true on every path that returns; failures arrive only as exceptions,
            // together with aStatus.
            return true;
        }

        

        /// <summary>
        /// Soft-deletes a task and its children inside a transaction that this method opens and
        /// commits. Unlike SaveTaskItemComment, it catches everything: it rolls back, sets aStatus
        /// and returns. The Boolean result stays true on every path, including failures and a task
        /// already missing from the database. Callers therefore have to read aStatus.
        /// </summary>
        public static Boolean SetDeletedForTaskItem(Gartetix.GartetixX.Data.CurrentUserEnvironment aEnvironment, Gartetix.GartetixX.Data.TaskItem aTaskItem, Entities aContext,
                    out Status_TaskItemSaving aStatus)
        {

            #region Variables
            aStatus = Status_TaskItemSaving.NoErrors;
            // Starts at NoErrors rather than Successfull, so a refresh that throws leaves a value
            // the final catch can tell apart from a completed refresh.
            Status_TaskItemRefresh lStatusTier = Status_TaskItemRefresh.NoErrors;
            Boolean lIsSaved = true;
            #endregion

            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // aTaskItem is replaced by the instance the context returns, so all the flags
                    // below go to the tracked copy and the caller's object stays unchanged.
                    XControllerRefreshEntity.RefreshTaskItemFromContext(aEnvironment,
                                                                       aTaskItem.TaskItemID, aContext, out aTaskItem, out lStatusTier, true, true, true, true);


                    // A task no longer in the database counts as already deleted. The method
                    // returns true with aStatus still NoErrors. It leaves the transaction
                    // uncommitted and skips the DeleteEntity call at the end.
                    if (lStatusTier == Status_TaskItemRefresh.Error_TaskItemNotFoundInDataBase)
                    {
                        return lIsSaved;
                    }


                    #region WorkLogger
                    try
                    {
                        // A work log failure is recorded in aStatus but not rethrown, so the
                        // deletion goes ahead. If nothing later fails, the method commits and
                        // still returns Error_SavingWorkLog.
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.TaskItem, WorkLogMethod.Edit, string.Format("Deleted TaskItem {0} and all childs.", aTaskItem.TaskItemCodeFormatted), aTaskItem.TaskItemInvolved.EmployeeProjectDataID, true);
                    }
                    catch (Exception ex)
                    {
                        aStatus = Status_TaskItemSaving.Error_SavingWorkLog;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetDeletedForTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Error while comitting TaskItem-WorkLog.", ex);
                    }
                    #endregion

                    #region "Apply"
                    try
                    {
                        aTaskItem.IsDeleted = true;
                        aTaskItem.DeletedByID = aEnvironment.CurrentUserId;
                        aTaskItem.DeletionDate = DateTime.Now;

                        #region "TaskItemComment"
                        // Reverse() buffers each collection before yielding, so every loop walks a
                        // snapshot instead of the live navigation collection.
                        foreach (TaskItemComment lEntity in aTaskItem.TaskItemComments.Reverse())
                        {
                            lEntity.IsDeleted = true;
                            lEntity.DeletedByID = aEnvironment.CurrentUserId;
                            lEntity.DeletionDate = DateTime.Now;
                        }
                        #endregion
                        #region "TaskItemDocument"
                        foreach (TaskItemDocument lEntity in aTaskItem.TaskItemDocuments.Reverse())
                        {
                            lEntity.IsDeleted = true;
                            lEntity.DeletedByID = aEnvironment.CurrentUserId;
                            lEntity.DeletionDate = DateTime.Now;
                        }
                        #endregion
                        #region "TaskItemImage"
                        foreach (TaskItemImage lEntity in aTaskItem.TaskItemImages.Reverse())
                        {
                            lEntity.IsDeleted = true;
                            lEntity.DeletedByID = aEnvironment.CurrentUserId;
                            lEntity.DeletionDate = DateTime.Now;
                        }
                        #endregion
                        #region "TaskItemInvolved"
                        foreach (TaskItemInvolved lEntity in aTaskItem.TaskItemInvolvedEntities.Reverse())
                        {
                            lEntity.IsDeleted = true;
                            lEntity.DeletedByID = aEnvironment.CurrentUserId;
                            lEntity.DeletionDate = DateTime.Now;
                        }
                        #endregion
                        #region "TaskItemLog"
                        foreach (TaskItemLog lEntity in aTaskItem.TaskItemLogs.Reverse())
                        {
                            // Unlike the other children, logs are marked Deleted in the context,
                            // so SaveChanges removes their rows. The flags set after that do not
                            // persist.
                            aContext.Entry(lEntity).State = EntityState.Deleted;
                            lEntity.IsDeleted = true;
                            lEntity.DeletedByID = aEnvironment.CurrentUserId;
                            lEntity.DeletionDate = DateTime.Now;
                        }
                        #endregion
                        #region TaksItemReviewRequests
                        foreach (TaskItemReviewRequest lEntity in aTaskItem.TaskItemReviewRequests.Reverse())
                        {
                            lEntity.IsDeleted = true;
                            lEntity.DeletedByID = aEnvironment.CurrentUserId;
                            lEntity.DeletionDate = DateTime.Now;
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        aStatus = Status_TaskItemSaving.Error_ApplyingDeletionStates;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetDeletedForTaskItem", string.Format("Error during setting deletion states of TaskItem {0} and entities.", aTaskItem.TaskItemID), null);
                        throw;
                    }
                    #endregion

                    #region "Save Context"
                    try
                    {
                        // Writes every flag and each log deletion inside the open transaction;
                        // none of it is committed before the step below.
                        aContext.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        aStatus = Status_TaskItemSaving.Error_SaveChanges;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetDeletedForTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Error during SaveChanges.", null);
                        throw;
                    }
                    #endregion
                    #region "Commit Context"
                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.DebugCommit, "XControllerSave.SetDeletedForTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Committing to GartetixX.", null);
                        aContext.CommitAndDispose(lTransaction);
                        aEnvironment.Log(ErrorLogLevel.DebugCommit, "XControllerSave.SetDeletedForTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Committed to GartetixX", null);
                    }
                    catch (Exception ex)
                    {
                        aStatus = Status_TaskItemSaving.Error_CommittingTransaction;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetDeletedForTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Error while commit TaskItem Transaction.", null);
                        throw;
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Rollback happens first, whatever status is chosen next. A status still at
                    // NoErrors is resolved from the refresh result. If the refresh threw,
                    // lStatusTier is still NoErrors, which maps to Error_RefreshingTaskItem. After
                    // a completed refresh the failure becomes Error_Unspecified.
                    RollbackTransactions(lTransaction);
                    if (aStatus == Status_TaskItemSaving.NoErrors)
                    {
                        if (lStatusTier != Status_TaskItemRefresh.Successfull)
                        {
                            aStatus = Status_TaskItemSaving.Error_RefreshingTaskItem;
                        }
                        else
                        {
                            aStatus = Status_TaskItemSaving.Error_Unspecified;
                        }

                    }

                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetDeletedForTaskItem", string.Format("Error during saving deletionstate of TaskItem {0}.", aTaskItem.TaskItemID), ex);
                }
            }
            #region Remove Entities
            // Reached on both the committed and the rolled-back path, because the catch above does
            // not rethrow.
            XControllerDelete.DeleteEntity(aEnvironment, null, aContext, true, true, false);
            #endregion

            return lIsSaved;
        }
    }
}
