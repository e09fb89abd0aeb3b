/*
 * Saves one set of pending comment changes for a report item or task item inside a single database
 * transaction, and reports the outcome through a bool and a status code. The work runs in fixed
 * stages: find or create the comment, apply the text, soft-delete removed images and documents,
 * attach added ones with continuing sort numbers and three-digit codes, optionally delete the
 * comment, attach item logs, call SaveChanges, commit the bulk work log, update the parent's
 * last-modified data and user link tables with raw SQL, then commit. Each stage records its own
 * failure status before rethrowing, so the outer handler rolls back, keeps that specific status
 * and returns false. ItemLog entries gather in one list across all stages and are written to the
 * comment near the end, while WorkLogger queues entries as it goes and commits them in bulk after
 * SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        #region Comments
        /// <summary>
        /// Returns true when nothing needed saving or every stage through the transaction commit
        /// succeeded, and false after a rollback if any stage threw. aStatus starts as NoErrors and
        /// ends as the status of the stage that failed. It ends as Error_SavingWorkLog when only
        /// the work log commit failed, and that case still returns true.
        /// </summary>
        public static bool SaveComment(CurrentUserEnvironment aEnvironment, UnsavedChanges.UnsavedChanges_Comment aUnsavedChanges,
            Entities aContext, bool aUseMessageProgress, out Status_CommentSaving aStatus)
        {
            aStatus = Status_CommentSaving.NoErrors;

            // Set to false only in the outer catch; skipping the save because CommentChanged is
            // false leaves it true.
            bool lReturnValue = true;

            //Create/Update/Delete Comment
            List<ItemLog> lItemLogs = new();
            // With no comment change flagged, no transaction is opened, and the method goes
            // straight to the final DeleteEntity call and returns true.
            if (aUnsavedChanges.CommentChanged)
            {
                // All stages, including the raw SQL on the user link tables, run inside this one
                // transaction. CommitAndDispose ends it on success; otherwise the outer catch
                // rolls it back.
                using var lTransaction = aContext.Database.BeginTransaction();
                try
                {
                    CommentBase? lComment = null;
                    // Becomes false only on the edit path. It decides whether a text-edit log
                    // entry is written and whether the collected logs are attached at all.
                    var lNewlyCreated = true;

                    ReportItem? lReportItem = null;
                    TaskItem? lTaskItem = null;

                    int lAttachedEntityId = aUnsavedChanges.AttachedEntityId;
                    // Report id and code stay 0 and empty unless a report item path fills them.
                    // They are passed to every CreateLogByType call, so task item logs carry these
                    // unset values.
                    int lReportId = 0;
                    string lReportCode = string.Empty;
                    // Any attached type other than ReportItem or TaskItem leaves this at
                    // ReportItem, since the switch below only changes it for TaskItem.
                    var lWorkLogModule = WorkLogModule.ReportItem;

                    switch (aUnsavedChanges.AttachedEntityType)
                    {
                        case EntityModelType.ReportItem:
                            lWorkLogModule = WorkLogModule.ReportItem;
                            break;
                        case EntityModelType.TaskItem:
                            lWorkLogModule = WorkLogModule.TaskItem;
                            break;
                    }
                    
                    //Getting or Creating Comment
                    try
                    {
                        // A positive id selects the edit path. Zero or a negative id skips the
                        // lookup, so lComment stays null and a new comment is created below.
                        if (aUnsavedChanges.ExistingCommentIdChanged > 0)
                        {
                            switch (aUnsavedChanges.AttachedEntityType)
                            {
                                case EntityModelType.ReportItem:
                                    // Eager-loads the comment's report item with its report, plus
                                    // the image and document collections, because the removal
                                    // stages later search those collections in memory.
                                    lComment = aContext.ReportItemComments
                                        .Include(s => s.ReportItem.Report)
                                        .Include(s => s.CommentImages)
                                        .Include(s => s.CommentDocuments)
                                        .FirstOrDefault(s => s.ReportItemCommentID == aUnsavedChanges.ExistingCommentIdChanged);
                                    // The report is fetched separately by the ReportId on the
                                    // changes object rather than through the loaded report item,
                                    // and it supplies the id and code used in every log entry.
                                    var lReport = aContext.Reports.FirstOrDefault(r => r.ReportID == aUnsavedChanges.ReportId);
                                    lReportItem = ((ReportItemComment) lComment).ReportItem;
                                    lReportId = lReport.ReportID;
                                    lReportCode = lReport.ReportCode;
                                    break;
                                case EntityModelType.TaskItem:
                                    // Task comments load their task item and their attachment
                                    // collections. No report data is set here, so the logs for
                                    // task comment edits use report id 0 and an empty code.
                                    lComment = aContext.TaskComments
                                        .Include(s => s.TaskItem)
                                        .Include(s => s.CommentImages)
                                        .Include(s => s.CommentDocuments)
                                        .FirstOrDefault(s => s.TaskItemCommentID == aUnsavedChanges.ExistingCommentIdChanged);
                                    lTaskItem = ((TaskItemComment) lComment).TaskItem;
                                    break;
                            }
                        }
                        
                        // Progress advances only when requested. The number of steps depends on
                        // which change flags are set, because the attachment stages add their
                        // extra steps only inside their own branches.
                        if (aUseMessageProgress) MessageProgress.Step();
                        
                        if (lComment == null)
                        {
                            //Create new Comment and attach to Entity
                            switch (aUnsavedChanges.AttachedEntityType)
                            {
                                case EntityModelType.ReportItem:
                                    lComment = new ReportItemComment();
                                    lReportItem = aContext.ReportItems
                                        .Include(s => s.Report)
                                        .FirstOrDefault(s => s.ReportItemID == aUnsavedChanges.AttachedEntityId);
                                    // Report id and code are taken from the item the user picked,
                                    // before the switch to its root item below.
                                    lReportId = lReportItem.ReportID;
                                    lReportCode = lReportItem.Report.ReportCode;
                                    // Comments attach to the root item: for a child item, the root
                                    // is loaded through RootID and replaces lReportItem, so the
                                    // later numbering and last-modified steps use the root. For
                                    // example, commenting on item 42 whose RootID is 10 attaches
                                    // the comment to item 10, while the logs use the report read
                                    // from item 42.
                                    if (lReportItem.IsRoot == false)
                                    {
                                        lReportItem = aContext.ReportItems
                                            .Include(s => s.Report)
                                            .FirstOrDefault(s => s.ReportItemID == lReportItem.RootID);
                                    }
                                    // Adding the comment to the tracked parent's collection makes
                                    // the context insert it on SaveChanges; the foreign key is
                                    // also set explicitly.
                                    lReportItem.ReportItemComments.Add((ReportItemComment) lComment);
                                    ((ReportItemComment) lComment).ReportItemID = lReportItem.ReportItemID;
                                    break;
                                case EntityModelType.TaskItem:
                                    lComment = new TaskItemComment();
                                    lTaskItem = aContext.TaskItems.FirstOrDefault(s => s.TaskItemID == aUnsavedChanges.AttachedEntityId);
                                    lTaskItem.TaskItemComments.Add((TaskItemComment) lComment);
                                    ((TaskItemComment) lComment).TaskItemID = lTaskItem.TaskItemID;
                                    break;
                            }

                            // Creation uses local DateTime.Now, as do all other timestamps set in
                            // this method.
                            lComment.CreatedByID = aEnvironment.CurrentUserId;
                            lComment.CreationDate = DateTime.Now;

                            // The logged new value is the current user name; the old value is
                            // empty because no comment existed before.
                            lItemLogs.Add(CreateLogByType(aEnvironment, LogModule.ProjectEntity,
                                LogMethod.Creation, LogType.Comment, string.Empty, aEnvironment.CurrentUser.UserName,
                                aUnsavedChanges.AttachedEntityType, null, lReportId, lReportCode));
                            // Work log entries are only queued here. LogBulkCommit writes them
                            // after SaveChanges.
                            WorkLogger.Instance.LogBulkAppend(lWorkLogModule, WorkLogMethod.New,
                                $"Creating new Comment of Type {aUnsavedChanges.AttachedEntityType}", lAttachedEntityId);
                        }
                        else
                        {
                            // Edit existing Comment
                            if (lComment.CreatedBy == null)
                            {
                                // The creator is loaded only when a creator id exists and the
                                // navigation is not yet loaded, just before DateAndName is read
                                // for the edit log entry.
                                if (lComment.CreatedByID != null)
                                {
                                    aContext.Entry(lComment).Reference(c => c.CreatedBy).Load();
                                }
                            }

                            // This edit entry is always added for an existing comment. By itself
                            // it does not cause logs to be saved; see the count check in the
                            // logging stage.
                            lItemLogs.Add(CreateLogByType(aEnvironment, LogModule.ProjectEntity,
                                LogMethod.Edit, LogType.Comment, string.Empty, lComment.DateAndName,
                                aUnsavedChanges.AttachedEntityType, null, lReportId, lReportCode));
                            WorkLogger.Instance.LogBulkAppend(lWorkLogModule, WorkLogMethod.Edit,
                                $"Editing CommentID {aUnsavedChanges.ExistingCommentIdChanged} of Type {aUnsavedChanges.AttachedEntityType}", lAttachedEntityId);

                            lNewlyCreated = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while loading or creating the comment reports
                        // Error_CommentText, the same status the text stage uses.
                        aStatus = Status_CommentSaving.Error_CommentText;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", $"Error during getting or creating comment for Entity0ID: {aUnsavedChanges.AttachedEntityId} of Type {aUnsavedChanges.AttachedEntityType}.", null);
                        throw;
                    }
                    
                    //Comment Text
                    if (aUseMessageProgress) MessageProgress.Step();
                    try
                    {
                        // Plain text and RTF are replaced together. A new comment gets no separate
                        // text entry, only its creation entry.
                        if (aUnsavedChanges.ChangeTo_Comment)
                        {
                            //Logging
                            if (lNewlyCreated == false)
                            {
                                // The entry records the old and new plain text; the RTF value is
                                // not logged.
                                lItemLogs.Add(CreateLogByType(aEnvironment, LogModule.ProjectEntity, LogMethod.Edit,
                                    LogType.CommentText, lComment.Comment, aUnsavedChanges.CommentTextChanged,
                                    aUnsavedChanges.AttachedEntityType, null, lReportId, lReportCode));
                            }

                            //Actual saving
                            lComment.Comment = aUnsavedChanges.CommentTextChanged;
                            lComment.CommentRTF = aUnsavedChanges.CommentRtfChanged;
                        }
                    }
                    catch (Exception e)
                    {
                        aStatus = Status_CommentSaving.Error_CommentText;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", $"Error during saving new CommentText for EntityID: {aUnsavedChanges.AttachedEntityId} of Type {aUnsavedChanges.AttachedEntityType} - CommentID: {lComment.ID}.", null);
                        throw;
                    }

                    //Comment Images
                    if (aUseMessageProgress) MessageProgress.Step();
                    // This one flag gates both removal and addition, so with it false the added
                    // and removed image lists are both ignored.
                    if (aUnsavedChanges.ChangeTo_CommentImages)
                    {
                        //Deleting Images...
                        try
                        {
                            // Each removed image is matched by ID against the comment's loaded
                            // images. IDs with no match are skipped without error.
                            foreach (var lRemovedImage in aUnsavedChanges.CommentImagesRemoved)
                            {
                                ImageBase? lCommentImage = null;
                                switch (aUnsavedChanges.AttachedEntityType)
                                {
                                    case EntityModelType.ReportItem:
                                        lCommentImage = ((ReportItemComment) lComment).CommentImages.FirstOrDefault(s => s.ID == lRemovedImage.ID);
                                        break;
                                    case EntityModelType.TaskItem:
                                        lCommentImage = ((TaskItemComment) lComment).CommentImages.FirstOrDefault(s => s.ID == lRemovedImage.ID);
                                        break;
                                }

                                if (lCommentImage != null)
                                {
                                    lItemLogs.Add(CreateLogByType(aEnvironment, LogModule.ProjectEntity, LogMethod.Delete, LogType.CommentImage,
                                        lCommentImage.ImageNameFormatted, string.Empty, aUnsavedChanges.AttachedEntityType, null, lReportId,
                                        lReportCode));
                                    
                                    // Removal is a soft delete: the image keeps its row and its
                                    // place in the collection, and only the deletion flag, time
                                    // and user are set.
                                    lCommentImage.IsDeleted = true;
                                    lCommentImage.DeletionDate = DateTime.Now;
                                    lCommentImage.DeletedByID = aEnvironment.CurrentUserId;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Deleting and adding have separate statuses, so the caller can tell
                            // which half of the image stage failed.
                            aStatus = Status_CommentSaving.Error_CommentDeletingImages;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", $"Error during deleting CommentImages for EntityID: {aUnsavedChanges.AttachedEntityId} of Type {aUnsavedChanges.AttachedEntityType} - CommentID: {lComment.ID}.", null);
                            throw;
                        }
                        
                        //Adding Images...
                        if (aUseMessageProgress) MessageProgress.Step();
                        try
                        {
                            // Numbering starts at sort 0 and code 1 when the parent has no live
                            // qualifying images. Otherwise it continues after the current maxima.
                            var lNumber = 0;
                            var lImageCode = 1;
                            switch (aUnsavedChanges.AttachedEntityType)
                            {
                                case EntityModelType.ReportItem:
                                    // Loads all images of the report item, including deleted ones,
                                    // because the numbering below is computed in memory from this
                                    // collection.
                                    aContext.Entry(lReportItem).Collection(c => c.ReportItemImages).Load();
                                    if (lReportItem.ReportItemImages.Any(s => s.IsDeleted == false && s.ImageType == ReportImageType.ReportItem))
                                    {
                                        // The maximum is taken over every ReportItem-type image,
                                        // deleted ones included; the Any check only decides
                                        // whether numbering continues. For example, sort numbers 2
                                        // and 5 with codes "004" and "007" give next sort 6 and
                                        // next code 8, written as "008".
                                        lNumber = lReportItem.ReportItemImages.Where(s => s.ImageType == ReportImageType.ReportItem).Max(s => s.SortingNumber);
                                        lNumber++;
                                        // Code is a string, so Max compares text, which matches
                                        // numeric order only while every code has the same
                                        // three-digit padding. If parsing fails, TryParse sets the
                                        // value to 0 and the increment makes it 1.
                                        int.TryParse(lReportItem.ReportItemImages.Where(s => s.ImageType == ReportImageType.ReportItem).Max(s => s.Code), out lImageCode);
                                        lImageCode++;
                                    }

                                    break;
                                case EntityModelType.TaskItem:
                                    aContext.Entry(lTaskItem).Collection(c => c.TaskItemImages).Load();
                                    // For task items, Any counts only non-deleted images, but the
                                    // maxima below run over all of the task item's images
                                    // regardless of deletion.
                                    if (lTaskItem.TaskItemImages.Any(s => s.IsDeleted == false))
                                    {
                                        lNumber = lTaskItem.TaskItemImages.Max(s => s.SortingNumber);
                                        lNumber++;
                                        int.TryParse(lTaskItem.TaskItemImages.Max(s => s.Code), out lImageCode);
                                        lImageCode++;
                                    }

                                    break;
                            }
                            
                            if (aUseMessageProgress) MessageProgress.Step();
                            
                            // Each added image takes the next code and sort number in turn. Codes
                            // are zero-padded to three digits, so 8 becomes "008", while 1000
                            // stays "1000".
                            foreach (var lChangedImage in aUnsavedChanges.CommentImagesAdded)
                            {
                                lChangedImage.Code = lImageCode.ToString("D3");

                                lItemLogs.Add(CreateLogByType(aEnvironment, LogModule.ProjectEntity, LogMethod.Creation, LogType.CommentImage,
                                    string.Empty, lChangedImage.ImageNameFormatted, aUnsavedChanges.AttachedEntityType, null, lReportId,
                                    lReportCode));

                                // Sort number, creation date and creator are set on the incoming
                                // objects themselves, which become new rows through the comment's
                                // collection.
                                lChangedImage.SortingNumber = lNumber;
                                lChangedImage.CreationDate = DateTime.Now;
                                lChangedImage.CreatedByID = aEnvironment.CurrentUserId;
                                switch (aUnsavedChanges.AttachedEntityType)
                                {
                                    // Report item images point at the parent item by id and at the
                                    // comment through its collection.
                                    case EntityModelType.ReportItem:
                                        ((ReportItemImage) lChangedImage).ReportItemID = lReportItem.ReportItemID;
                                        ((ReportItemComment) lComment).CommentImages.Add((ReportItemImage) lChangedImage);
                                        break;
                                    case EntityModelType.TaskItem:
                                        //Item on Attached Entity
                                        ((TaskItemImage) lChangedImage).TaskItemID = lTaskItem.TaskItemID;
                                        //Item on Comment
                                        ((TaskItemComment) lComment).CommentImages.Add((TaskItemImage) lChangedImage);
                                        lComment.CommentImages.Add(lChangedImage);
                                        break;
                                }

                                // Both counters advance for every image, so three images added
                                // after sort 5 and code 7 get sorts 6, 7 and 8 and codes "008",
                                // "009" and "010".
                                lNumber++;
                                lImageCode++;
                            }
                        }
                        catch (Exception)
                        {
                            aStatus = Status_CommentSaving.Error_CommentAddingImages;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", $"Error during Adding CommentImages for EntityID: {aUnsavedChanges.AttachedEntityId} of Type {aUnsavedChanges.AttachedEntityType} - CommentID: {lComment.ID}.", null);
                            throw;
                        }
                    }

                    //Comment Documents
                    if (aUseMessageProgress) MessageProgress.Step();
                    // As with images, this flag gates both removal and addition of documents.
                    if (aUnsavedChanges.ChangeTo_CommentDocuments)
                    {
                        //Deleting Documents
                        try
                        {
                            // Documents are matched by ID among the comment's loaded documents;
                            // IDs with no match are skipped.
                            foreach (var lRemovedDocument in aUnsavedChanges.CommentDocumentsRemoved)
                            {
                                DocumentBase? lCommentDocument = null;
                                switch (aUnsavedChanges.AttachedEntityType)
                                {
                                    case EntityModelType.ReportItem:
                                        lCommentDocument = ((ReportItemComment) lComment).CommentDocuments.FirstOrDefault(s => s.ID == lRemovedDocument.ID);
                                        break;
                                    case EntityModelType.TaskItem:
                                        lCommentDocument = ((TaskItemComment) lComment).CommentDocuments.FirstOrDefault(s => s.ID == lRemovedDocument.ID);
                                        break;
                                }

                                if (lCommentDocument != null)
                                {
                                    lItemLogs.Add(CreateLogByType(aEnvironment, LogModule.ProjectEntity, LogMethod.Delete, LogType.CommentFile,
                                        lCommentDocument.DocumentCodeAndNameFormatted, string.Empty, aUnsavedChanges.AttachedEntityType, null, lReportId,
                                        lReportCode));

                                    // Soft delete again: the document row stays, and only the
                                    // deletion flag, time and user change.
                                    lCommentDocument.IsDeleted = true;
                                    lCommentDocument.DeletionDate = DateTime.Now;
                                    lCommentDocument.DeletedByID = aEnvironment.CurrentUserId;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            aStatus = Status_CommentSaving.Error_CommentDeletingDocuments;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", $"Error during deleting CommentDocuments for EntityID: {aUnsavedChanges.AttachedEntityId} for Type {aUnsavedChanges.AttachedEntityType} - CommentID: {lComment.ID}.", null);
                            throw;
                        }
                        
                        //Adding Documents...
                        if (aUseMessageProgress) MessageProgress.Step();
                        try
                        {
                            // Document numbering follows the image logic, but for report items
                            // every document counts, with no type filter.
                            var lNumber = 0;
                            var lDocumentCode = 1;
                            switch (aUnsavedChanges.AttachedEntityType)
                            {
                                case EntityModelType.ReportItem:
                                    aContext.Entry(lReportItem).Collection(c => c.ReportItemDocuments).Load();
                                    // Any counts non-deleted documents, while the maxima run over
                                    // all of them.
                                    if (lReportItem.ReportItemDocuments.Any(s => s.IsDeleted == false))
                                    {
                                        lNumber = lReportItem.ReportItemDocuments.Max(s => s.SortingNumber);
                                        lNumber++;
                                        int.TryParse(lReportItem.ReportItemDocuments.Max(s=>s.Code), out lDocumentCode);
                                        lDocumentCode++;
                                    }

                                    // Incoming documents without a parent get the report item (the
                                    // root, on the create path) through the navigation property;
                                    // documents already linked keep theirs.
                                    foreach (var lChangedDocument in aUnsavedChanges.CommentDocumentsAdded)
                                    {
                                        if (((ReportItemDocument) lChangedDocument).ReportItem == null)
                                        {
                                            ((ReportItemDocument) lChangedDocument).ReportItem = lReportItem;
                                        }
                                    }
                                    break;
                                case EntityModelType.TaskItem:
                                    // The task item is queried again by AttachedEntityId with its
                                    // documents included, and the result is assigned to lTaskItem
                                    // for the rest of the method.
                                    lTaskItem = aContext.TaskItems
                                        .Include(s => s.TaskItemDocuments)
                                        .FirstOrDefault(s => s.TaskItemID == aUnsavedChanges.AttachedEntityId);
                                    if (lTaskItem.TaskItemDocuments.Any(s => s.IsDeleted == false))
                                    {
                                        lNumber = lTaskItem.TaskItemDocuments.Max(s => s.SortingNumber);
                                        lNumber++;
                                        int.TryParse(lTaskItem.TaskItemDocuments.Max(s=>s.Code), out lDocumentCode);
                                        lDocumentCode++;
                                    }

                                    foreach (var lChangedDocument in aUnsavedChanges.CommentDocumentsAdded)
                                    {
                                        if (((TaskItemDocument) lChangedDocument).TaskItem == null)
                                        {
                                            ((TaskItemDocument) lChangedDocument).TaskItem = lTaskItem;
                                        }
                                    }
                                    break;
                            }
                            
                            if (aUseMessageProgress) MessageProgress.Step();
                            
                            foreach (var lChangedDocument in aUnsavedChanges.CommentDocumentsAdded)
                            {
                                // Same three-digit scheme: with codes "001" and "002" already
                                // present, the first added document gets "003".
                                lChangedDocument.Code = lDocumentCode.ToString("D3");

                                lItemLogs.Add(CreateLogByType(aEnvironment, LogModule.ProjectEntity, LogMethod.Creation, LogType.CommentFile,
                                    string.Empty, lChangedDocument.DocumentCodeAndNameFormatted, aUnsavedChanges.AttachedEntityType, null, lReportId,
                                    lReportCode));

                                lChangedDocument.SortingNumber = lNumber;
                                lChangedDocument.CreationDate = DateTime.Now;
                                lChangedDocument.CreatedByID = aEnvironment.CurrentUserId;
                                
                                switch (aUnsavedChanges.AttachedEntityType)
                                {
                                    // Report item documents are tagged DocumentType.Comment and
                                    // linked to the item by id and to the comment through its
                                    // collection.
                                    case EntityModelType.ReportItem:
                                        ((ReportItemDocument) lChangedDocument).ReportItemID = lReportItem.ReportItemID;
                                        ((ReportItemDocument) lChangedDocument).DocumentType = DocumentType.Comment;
                                        ((ReportItemComment) lComment).CommentDocuments.Add((ReportItemDocument) lChangedDocument);
                                        break;
                                    case EntityModelType.TaskItem:
                                        //Item on Attached Entity
                                        ((TaskItemDocument) lChangedDocument).TaskItemID = lTaskItem.TaskItemID;
                                        ((TaskItemDocument) lChangedDocument).DocumentType = DocumentType.Comment;
                                        //Item on Comment
                                        ((TaskItemComment) lComment).CommentDocuments.Add((TaskItemDocument) lChangedDocument);
                                        break;
                                }

                                lNumber++;
                                lDocumentCode++;
                            }
                        }
                        catch (Exception)
                        {
                            aStatus = Status_CommentSaving.Error_CommentAddingDocuments;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", $"Error during Adding CommentDocuments for EntityID: {aUnsavedChanges.AttachedEntityId} of Type {aUnsavedChanges.AttachedEntityType} - CommentID: {lComment.ID}.", null);
                            throw;
                        }
                    }

                    //IsDeleted
                    if (aUseMessageProgress) MessageProgress.Step();
                    try
                    {
                        // Deletion runs after text and attachments, so those changes and their log
                        // entries are still recorded before the comment is flagged deleted.
                        if (aUnsavedChanges.ChangeTo_IsDeleted)
                        {
                            lComment.IsDeleted = true;
                            
                            // DeleteEntity receives the tracked comment and this same context, so
                            // whatever it changes there is saved by the SaveChanges call that
                            // follows.
                            XControllerDelete.DeleteEntity(aEnvironment, lComment, aContext, true, true);
                            
                            lItemLogs.Add(CreateLogByType(aEnvironment, LogModule.ProjectEntity, LogMethod.Delete, LogType.Comment,
                                lComment.DateAndName, string.Empty, aUnsavedChanges.AttachedEntityType, null, lReportId,
                                lReportCode));
                            WorkLogger.Instance.LogBulkAppend(lWorkLogModule, WorkLogMethod.Delete,
                                $"Deleting Comment of Type {aUnsavedChanges.AttachedEntityType}", lAttachedEntityId);
                        }
                    }
                    catch (Exception)
                    {
                        aStatus = Status_CommentSaving.Error_DeletingComment;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", $"Error during deletion of Comment for EntityID: {aUnsavedChanges.AttachedEntityId} of Type {aUnsavedChanges.AttachedEntityType} - CommentID: {lComment.ID}.", null);
                        throw;
                    }

                    //Logging
                    try
                    {
                        // Every new comment gets its logs attached. For an existing comment the
                        // list always holds the initial edit entry, so logs are attached only when
                        // at least one further change was logged. An edit with nothing else
                        // loggable saves no logs.
                        if (lNewlyCreated ||
                            lNewlyCreated == false && lItemLogs.Count() > 1)
                        {
                            // Logs are attached before SaveChanges, so they are stored in the same
                            // save.
                            lComment.AddItemLogsToEntity(lItemLogs, aContext);
                        }
                    }
                    catch (Exception)
                    {
                        aStatus = Status_CommentSaving.Error_SavingLog;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", $"Error during Adding CommentLogs for EntityID: {aUnsavedChanges.AttachedEntityId} of Type {aUnsavedChanges.AttachedEntityType} - CommentID: {lComment.ID}.", null);
                        throw;
                    }

                    //SaveChanges
                    if (aUseMessageProgress) MessageProgress.Step();
                    try
                    {
                        // Writes all tracked changes; for a new comment this is where its ID is
                        // assigned.
                        aContext.SaveChanges();
                        // Writing the ID back means a later save with the same changes object
                        // takes the edit path instead of creating a second comment.
                        aUnsavedChanges.ExistingCommentIdChanged = lComment.ID;
                    }
                    catch (Exception)
                    {
                        aStatus = Status_CommentSaving.Error_SaveChanges;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", "Error during SaveChanges.", null);
                        throw;
                    }

                    //commit WorkLog?
                    if (aUseMessageProgress) MessageProgress.Step();
                    try
                    {
                        // A failure here is logged and sets Error_SavingWorkLog but is not
                        // rethrown, so the remaining stages still run and the method can return
                        // true.
                        WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                    }
                    catch (Exception exception)
                    {
                        aStatus = Status_CommentSaving.Error_SavingWorkLog;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", "Error while committing Comment-WorkLog.", exception);
                    }
                    
                    //LastModified for Parent
                    if (aUseMessageProgress) MessageProgress.Step();
                    try
                    {
                        string lCommand = string.Empty;

                        // These values are set on tracked entities after this method's SaveChanges
                        // call has already run.
                        lComment.LastModifiedDate = DateTime.Now;
                        lComment.LastModifiedByID = aEnvironment.CurrentUserId;
                        switch (aUnsavedChanges.AttachedEntityType)
                        {
                            case EntityModelType.ReportItem:
                                lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                                lReportItem.LastModifiedDate = DateTime.Now;

                                lCommand = "DELETE FROM ReportItemUsers WHERE ReportItem_ReportItemID = {0}";
                                // Values pass through the {0} placeholders as command parameters,
                                // not as text joined into the SQL. Every ReportItemUsers row for
                                // the item is removed on each comment save.
                                aContext.Database.ExecuteSqlCommand(lCommand, lReportItem.ReportItemID);

                                // This database query sees the comment just saved and does not
                                // filter on IsDeleted. When no comment on the item was written by
                                // another user, the current user is added to ReportItemUser1,
                                // unless such a row already exists, which prevents a duplicate
                                // insert.
                                if (aContext.ReportItemComments
                                    .Any(s => s.ReportItemID == lReportItem.ReportItemID &&
                                              s.CreatedByID != aEnvironment.CurrentUserId) == false)
                                {
                                    lCommand =
                                        "SELECT User_UserID FROM ReportItemUser1 WHERE ReportItem_ReportItemID = {0} AND User_UserID = {1}";
                                    if (aContext.Database.SqlQuery<int>(lCommand, lReportItem.ReportItemID, aEnvironment.CurrentUserId).Any() == false)
                                    {
                                        // The insert lists no columns, so the two values must
                                        // match the table's column order: item id, then user id.
                                        lCommand =
                                            "INSERT INTO ReportItemUser1 VALUES({0}, {1})";
                                        aContext.Database.ExecuteSqlCommand(lCommand, lReportItem.ReportItemID, aEnvironment.CurrentUserId);
                                    }
                                }

                                // Rows for every other user are always removed, so afterwards the
                                // table holds at most the current user's row for this item.
                                // Example: item 10 has rows for users 3 and 7, and user 3 is its
                                // only commenter; after user 3 saves, only user 3 remains.
                                lCommand =
                                    "DELETE FROM ReportItemUser1 WHERE ReportItem_ReportItemID = {0} AND User_UserID <> {1}";
                                aContext.Database.ExecuteSqlCommand(lCommand, lReportItem.ReportItemID, aEnvironment.CurrentUserId);
                                break;
                            case EntityModelType.TaskItem:
                                // Falls back to loading the task item by AttachedEntityId if no
                                // earlier stage assigned it.
                                if (lTaskItem == null)
                                {
                                    lTaskItem = aContext.TaskItems.FirstOrDefault(s => s.TaskItemID == aUnsavedChanges.AttachedEntityId);
                                }
                                lTaskItem.LastModifiedByID = aEnvironment.CurrentUserId;
                                lTaskItem.LastModifiedDate = DateTime.Now;
                                // ReadByInvolved is reset and all TaskItemUsers rows for the task
                                // are deleted; task items get no ReportItemUser1-style handling.
                                lTaskItem.ReadByInvolved = false;
                                
                                lCommand = "DELETE FROM TaskItemUsers WHERE TaskItem_TaskItemID = {0}";
                                aContext.Database.ExecuteSqlCommand(lCommand, lTaskItem.TaskItemID);
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        aStatus = Status_CommentSaving.Error_HandlingParentLastModified;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", "Error during setting LastModified for ParentEntity.", null);
                        throw;
                    }

                    //Commit to GartetixX?
                    if (aUseMessageProgress) MessageProgress.Step();
                    try
                    {
                        // Assert-level log entries mark the start and end of the commit.
                        aEnvironment.Log(ErrorLogLevel.Assert, "XControllerSave.SaveComment", "Committing to GartetixX.", null);
                        // If this commit throws, the stage status is set and the outer catch still
                        // calls RollbackTransactions.
                        aContext.CommitAndDispose(lTransaction);
                        aEnvironment.Log(ErrorLogLevel.Assert, "XControllerSave.SaveComment", "Committed to GartetixX", null);
                    }
                    catch (Exception)
                    {
                        aStatus = Status_CommentSaving.Error_CommittingTransaction;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", "Error while commit Request Transaction.", null);
                        throw;
                    }

                    if (aUseMessageProgress) MessageProgress.Step();
                }
                catch (Exception e)
                {
                    // Rolling back undoes SaveChanges and the raw SQL together, since both ran
                    // inside this transaction.
                    RollbackTransactions(lTransaction);
                    // The status of the stage that threw is kept. Only an exception raised outside
                    // the stage handlers falls back to Error_CommentUnspecified.
                    if (aStatus == Status_CommentSaving.NoErrors)
                    {
                        aStatus = Status_CommentSaving.Error_CommentUnspecified;
                    }

                    // This entry passes the exception, unlike most of the stage entries, which
                    // pass null.
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveComment", $"Error during handling TaskItemComment for EntityID: {aUnsavedChanges.AttachedEntityId} of Type {aUnsavedChanges.AttachedEntityType}", e);
                    lReturnValue = false;
                }
            }

            // Runs whether or not a comment change was saved and whatever the outcome, with null
            // as the entity and the transaction scope already ended.
            XControllerDelete.DeleteEntity(aEnvironment, null, aContext, true, true);

            return lReturnValue;
        }
        #endregion
    }
}
