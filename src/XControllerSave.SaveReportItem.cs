/*
 * Saves one report item inside a single database transaction opened on the given context, and
 * returns true only when that transaction was committed. It runs a fixed chain of helper steps:
 * basic information, documents, new item digits, parent status for child items, and change
 * detection. The first helper that returns false stops the save, the transaction is handed to
 * RollbackTransactions and the method returns false. While the transaction is open, it builds a
 * list of ReportItemLog entries by comparing the tracked entity's original and current property
 * values and by scanning images and documents, then passes that list to AddReportItemLogsToRoot
 * before the first SaveChanges. It then saves attribute values, commits work logs, resolves
 * duplicate item codes for new items, builds normalized item data and commits.
 * MessageProgress.Step marks each stage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Gartetix.GartetixX;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.Tools;
using System.Data.Entity;

namespace Gartetix.GartetixX.Data {
    public static partial class XControllerSave {
        #region Report

        /// <summary>
        /// The caller must pass the context that tracks aReportItem, because original values are
        /// read from its change tracker. A non-null aReportItemLogs is used directly, not copied,
        /// so entries added here also appear in the caller's list. On a false result aStatus holds
        /// whatever the failing step set. A failure while committing work logs only sets an error
        /// status and logs it; the save still continues, and a successful end replaces that status
        /// with Successfull.
        /// </summary>
        public static bool SaveReportItem(
                CurrentUserEnvironment aEnvironment,
                ReportItem aReportItem,
                UnsavedChanges.UnsavedChanges_AttributeValues aUnsavedChangesAttributeValues,
                Boolean aIsNewItem,
                int? aOldChapterId,
                bool aOldPrintOption,
                string aOldReportItemShort,
                ReportCollectionSetting aSetting,
                Entities aContext,
                out Status_ReportItemSaving aStatus,
                int aNewReportCollectionItemDigits = 0,
                Boolean aUseMessageProgress = false,
                List<ReportItemLog> aReportItemLogs = null
            ) {
            //Important for Double-Saving-prevention: Using Transactions AND commiting as quick as possible.
            aStatus = Status_ReportItemSaving.NoErrors;
            // Store Logs in seperate List first for QuickLogging 
            // (due to complete refresh of  GartetixX-context, you cant use the report in the Log-Process).
            var lReportItemLogs = aReportItemLogs ?? new List<Data.ReportItemLog>();
            // Paranoia Level 2: Save & Close even if there are no changes.
            // In addition: get the ItemID besides NEW/Committed
            using (var lTransactionContext = aContext.Database.BeginTransaction()) {
                // A positive ReportItemID marks an item already in the database; zero or below
                // means a new item that has no ID until SaveChanges.
                if (aReportItem.ReportItemID > 0) {
                    aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveReportItem for Item: " + aReportItem.ReportItemID.ToString(), $"Preparing ReportItem {aReportItem.ReportAndReportItemCode} '{aReportItem.ReportItemShort}' for saving (GartetixX).");
                } else {
                    // The added-item entry is written only if the list does not already hold one,
                    // so a caller that reuses the same list across retries gets no duplicate
                    // insert entry.
                    if (!lReportItemLogs.Any(s => s.ModuleName == LogModule.Report && s.MethodName == LogMethod.Insert && s.TypeChange == LogType.ReportItemAdded)) {
                        lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , LogMethod.Insert
                                , LogType.ReportItemAdded
                                , string.Empty
                                , string.Empty
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext));
                    }
                    aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveReportItem for new Item", $"Preparing new ReportItem ReportID:{aReportItem.ReportID} '{aReportItem.ReportItemShort}' for saving (GartetixX).");
                }
                // This try covers the helper chain, the log collection, the first SaveChanges and
                // the attribute values. Any exception thrown or rethrown inside it ends in the
                // catch below, which logs the error, rolls back and returns false.
                try {
                    MessageProgress.Step();
                    // Each helper reports success as a bool and writes its own status into
                    // aStatus, so on failure the status explains which step stopped the save.
                    if (!SaveBasicItemInformation(
                            aEnvironment,
                            aReportItem,
                            lReportItemLogs,
                            aOldChapterId,
                            aOldPrintOption,
                            aOldReportItemShort,
                            aContext,
                            out aStatus
                        )) {
                        RollbackTransactions(lTransactionContext);
                        return false;
                    }

                    MessageProgress.Step();
                    // Documents are handled here, before the log scan further down, which reads
                    // IsDeleted and ReportItemDocumentID on the same documents.
                    if (!HandleItemDocuments(aEnvironment, aReportItem, lReportItemLogs, aContext, out aStatus)) {
                        RollbackTransactions(lTransactionContext);
                        return false;
                    }
                    MessageProgress.Step();
                    // The digits value defaults to 0 when the caller does not pass one, and it is
                    // forwarded together with the collection setting.
                    if (!HandleNewItemDigits(
                            aEnvironment,
                            aReportItem,
                            aNewReportCollectionItemDigits,
                            aSetting,
                            aContext,
                            out aStatus
                        )) {
                        RollbackTransactions(lTransactionContext);
                        return false;
                    }
                    MessageProgress.Step();
                    // This step runs after the documents and digits steps and before change
                    // detection, so the change check sees any status changes it makes.
                    if (!HandleParentStatusChangeForChilds(
                            aEnvironment,
                            aReportItem,
                            aContext,
                            out aStatus
                        )) {
                        RollbackTransactions(lTransactionContext);
                        return false;
                    }
                    MessageProgress.Step();
                    Boolean lChangesWereMade;
                    // The detected flag is stored on the item only after the helper succeeds; on
                    // failure the item keeps its previous ChangesWereMade value.
                    if (!CheckForChangesWereMade(aEnvironment, aReportItem, aContext, out lChangesWereMade, out aStatus)) {
                        RollbackTransactions(lTransactionContext);
                        return false;
                    }
                    aReportItem.ChangesWereMade = lChangesWereMade;
                    MessageProgress.Step();
                    #region for existing, changed items, write down specific log informations
                    // Only existing items are compared, because a new entity has no meaningful
                    // original values to diff against.
                    if (aReportItem.ReportItemID > 0) {
                        var lReportItemEntry = aContext.Entry(aReportItem);
                        int lOriginalStatusId = 0;
                        if (lReportItemEntry.Property("ItemStatusID").OriginalValue != null) {
                            lOriginalStatusId = (int)lReportItemEntry.Property("ItemStatusID").OriginalValue;
                        }
                        // The current value is cast directly, so ItemStatusID must be set on every
                        // existing item that reaches this point.
                        int lNewStatusId = (int)lReportItemEntry.Property("ItemStatusID").CurrentValue;
                        // Example: if the original is 3 and the current is 5, status 3 is loaded
                        // and one entry is logged with the display names of status 3 and the new
                        // status. If both are 5, nothing about the status is logged.
                        if (lOriginalStatusId != lNewStatusId) {
                            ReportItemStatus lOriginalStatus = null;
                            if (lOriginalStatusId > 0) {
                                // The old status is read from the context by ID because the
                                // ItemStatus navigation property already refers to the new status.
                                lOriginalStatus = aContext.ReportItemStatus.FirstOrDefault(s => s.ItemStatusID == lOriginalStatusId);
                            }
                            //now, we know, that the ItemStatus for this ReportItem was changed.
                            var lNewStatus = aReportItem.ItemStatus;
                            //1. log the change itself
                            lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , LogMethod.Update
                                , LogType.ReportItemStatusChanged
                                , lOriginalStatus != null ? lOriginalStatus.DisplayName : String.Empty
                                , lNewStatus != null ? lNewStatus.DisplayName : String.Empty
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext));
                            //for statistics for easy filtering: if there are child-items, log this also in LogModule.ReportItem with LogMethod.Run, LogType.ReportItemStatusChanged
                            var lChildReportItems = aContext.ReportItems.Any(s => s.ParentReportItemID == aReportItem.ReportItemID);
                            // The second entry under LogModule.ReportItem is added only if at
                            // least one item in the database has this item as its parent. It
                            // carries only the new status name.
                            if (lChildReportItems) {
                                lReportItemLogs.Add(new ReportItemLog(
                                    aEnvironment
                                    , LogModule.ReportItem
                                    , LogMethod.Run
                                    , LogType.ReportItemStatusChanged
                                    , string.Empty
                                    , lNewStatus != null ? lNewStatus.DisplayName : String.Empty
                                    , aReportItem.ReportID
                                    , aReportItem.Report?.ReportCode
                                    , aContext));
                            }
                        }
                        #region also log some property-changes of a report item
                        // Reading StatusType requires ItemStatus to be loaded on existing items.
                        // The completed date is compared only while the item is in Completed
                        // status.
                        if (aReportItem.ItemStatus.StatusType == ReportItemStatusType.Completed) {
                            // Dates are compared as short date strings, so a change in time of day
                            // alone is not logged. Example: a change from 10:00 to 15:00 on the
                            // same day gives equal strings and adds no entry.
                            DateTime? lOldCompletedDate = (DateTime?)lReportItemEntry.Property("StatusCompletedDate").OriginalValue;
                            DateTime? lNewCompletedDate = (DateTime?)lReportItemEntry.Property("StatusCompletedDate").CurrentValue;
                            string lOldCompletedDay = String.Empty;
                            if (lOldCompletedDate.HasValue) {
                                lOldCompletedDay = lOldCompletedDate.Value.ToShortDateString();
                            }
                            string lNewCompletedDay = String.Empty;
                            if (lNewCompletedDate.HasValue) {
                                lNewCompletedDay = lNewCompletedDate.Value.ToShortDateString();
                            }
                            // A value that is missing on one side becomes an empty string, so
                            // going from no date to a date always differs from the formatted date.
                            if (lOldCompletedDay != lNewCompletedDay) {
                                LogMethod lCompletedDateChangeMethod = LogMethod.Update;
                                // Clearing the date is logged as Delete and setting it for the
                                // first time as Insert; moving it to another day stays Update.
                                if (lOldCompletedDate.HasValue && !lNewCompletedDate.HasValue) {
                                    lCompletedDateChangeMethod = LogMethod.Delete;
                                } else if (!lOldCompletedDate.HasValue && lNewCompletedDate.HasValue) {
                                    lCompletedDateChangeMethod = LogMethod.Insert;
                                }
                                lReportItemLogs.Add(new ReportItemLog(
                                    aEnvironment
                                    , LogModule.Report
                                    , lCompletedDateChangeMethod
                                    , LogType.ReportItemCompletedDayChanged
                                    , lOldCompletedDay
                                    , lNewCompletedDay
                                    , aReportItem.ReportID
                                    , aReportItem.Report?.ReportCode
                                    , aContext));
                            }
                        }
                        // The deferred date follows the same day-based rules, and it is checked
                        // only for Deferred or Resubmission status.
                        if (aReportItem.ItemStatus.StatusType == ReportItemStatusType.Deferred || aReportItem.ItemStatus.StatusType == ReportItemStatusType.Resubmission) {
                            DateTime? lOldDeferredUntil = (DateTime?)lReportItemEntry.Property("DeferredUntil").OriginalValue;
                            DateTime? lNewDeferredUntil = (DateTime?)lReportItemEntry.Property("DeferredUntil").CurrentValue;
                            string lOldDeferredDay = String.Empty;
                            if (lOldDeferredUntil.HasValue) {
                                lOldDeferredDay = lOldDeferredUntil.Value.ToShortDateString();
                            }
                            string lNewDeferredDay = String.Empty;
                            if (lNewDeferredUntil.HasValue) {
                                lNewDeferredDay = lNewDeferredUntil.Value.ToShortDateString();
                            }
                            // This check compares the day strings built above, so only a change of
                            // calendar day produces an entry.
                            if (lOldDeferredDay != lNewDeferredDay) {
                                LogMethod lDeferredDateChangeMethod = LogMethod.Update;
                                // Same mapping as for the completed date: a removed date gives
                                // Delete, a newly set date gives Insert, and any other change
                                // gives Update.
                                if (lOldDeferredUntil.HasValue && !lNewDeferredUntil.HasValue) {
                                    lDeferredDateChangeMethod = LogMethod.Delete;
                                } else if (!lOldDeferredUntil.HasValue && lNewDeferredUntil.HasValue) {
                                    lDeferredDateChangeMethod = LogMethod.Insert;
                                }
                                lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , lDeferredDateChangeMethod
                                , LogType.ReportItemDeferredDayChanged
                                , lOldDeferredDay
                                , lNewDeferredDay
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext));
                            }
                        }

                        // The text fields are compared with string inequality, so null against
                        // empty counts as a change. Whitespace-only or null values are logged as
                        // empty strings. Example: null becoming "" adds an entry whose old and new
                        // values are both empty.
                        string lOldContent = (string)lReportItemEntry.Property("ReportItemContentText").OriginalValue;
                        string lNewContent = (string)lReportItemEntry.Property("ReportItemContentText").CurrentValue;
                        if (lOldContent != lNewContent) {
                            lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , LogMethod.Update
                                , LogType.ReportItemContentTextChanged
                                , String.IsNullOrWhiteSpace(lOldContent) ? String.Empty : lOldContent
                                , String.IsNullOrWhiteSpace(lNewContent) ? String.Empty : lNewContent
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext));
                        }
                        // Free text uses the same comparison and empty-value rules as the content
                        // text.
                        string lOldFreeText = (string)lReportItemEntry.Property("ReportItemFreeText").OriginalValue;
                        string lNewFreeText = (string)lReportItemEntry.Property("ReportItemFreeText").CurrentValue;
                        if (lOldFreeText != lNewFreeText) {
                            lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , LogMethod.Update
                                , LogType.ReportItemFreeTextChanged
                                , String.IsNullOrWhiteSpace(lOldFreeText) ? String.Empty : lOldFreeText
                                , String.IsNullOrWhiteSpace(lNewFreeText) ? String.Empty : lNewFreeText
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext));
                        }
                        // The comment field uses the same rules and is the last property compared
                        // before images and documents are scanned.
                        string lOldComment = (string)lReportItemEntry.Property("ReportItemComment").OriginalValue;
                        string lNewComment = (string)lReportItemEntry.Property("ReportItemComment").CurrentValue;
                        if (lOldComment != lNewComment) {
                            lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , LogMethod.Update
                                , LogType.ReportItemCommentChanged
                                , String.IsNullOrWhiteSpace(lOldComment) ? String.Empty : lOldComment
                                , String.IsNullOrWhiteSpace(lNewComment) ? String.Empty : lNewComment
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext));
                        }
                        #endregion

                    }
                    #endregion
                    MessageProgress.Step();
                    // Only images of type ReportItem are considered. An already stored image (ID >
                    // 0) marked deleted is logged as Delete, and an unsaved image (ID 0) that is
                    // not deleted is logged as Insert. An unsaved image that was deleted again
                    // before saving produces no entry.
                    foreach (var lItemImage in aReportItem.ReportItemImages.Where(s => s.ImageType == ReportImageType.ReportItem)) {
                        // The stored ID decides whether the deleted flag means a real removal from
                        // the database.
                        if (lItemImage.ReportItemImageID > 0 && lItemImage.IsDeleted) {
                            lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , LogMethod.Delete
                                , LogType.ReportAttachmentChanged
                                , lItemImage.ImageNameFormatted
                                , string.Empty
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext)
                            );
                        } else if (lItemImage.ReportItemImageID == 0 && !lItemImage.IsDeleted) {
                            // New images are logged by their formatted name in the new-value slot,
                            // with an empty old value.
                            lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , LogMethod.Insert
                                , LogType.ReportAttachmentChanged
                                , string.Empty
                                , lItemImage.ImageNameFormatted
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext)
                            );
                        }
                    }
                    // Documents follow the same ID and deleted-flag rules as images, logged by
                    // their formatted code and name.
                    foreach (var lDocument in aReportItem.ActualReportItemDocuments) {
                        if (lDocument.ReportItemDocumentID > 0 && lDocument.IsDeleted) {
                            lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , LogMethod.Delete
                                , LogType.ReportItemDocumentChanged
                                , lDocument.DocumentCodeAndNameFormatted
                                , string.Empty
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext
                                )
                                );
                        } else if (lDocument.ReportItemDocumentID == 0 && !lDocument.IsDeleted) {
                            // For an added document the old value is empty and the new value is
                            // the formatted code and name.
                            lReportItemLogs.Add(new ReportItemLog(
                                aEnvironment
                                , LogModule.Report
                                , LogMethod.Insert
                                , LogType.ReportItemDocumentChanged
                                , string.Empty
                                , lDocument.DocumentCodeAndNameFormatted
                                , aReportItem.ReportID
                                , aReportItem.Report?.ReportCode
                                , aContext
                                )
                                );
                        }
                    }
                    // Add the current Log entries including new, collected WorkLogIDs
                    AddReportItemLogsToRoot(aEnvironment, aReportItem, lReportItemLogs, aContext, out aStatus);
                    // The first SaveChanges runs inside the open transaction. For a new item this
                    // is where ReportItemID gets its value, which the attribute step and the later
                    // work log and code checks rely on.
                    try {
                        aContext.SaveChanges();
                        MessageProgress.Step();
                    } catch (Exception) {
                        // The status is set before rethrowing. The outer catch then logs, rolls
                        // back and returns false, leaving this status in place.
                        aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                        throw;
                    }
                    try {
                        // Attribute values collected before the item existed carry an EntityId of
                        // zero or below. Here they receive the ID that SaveChanges just produced.
                        if (aUnsavedChangesAttributeValues != null && aUnsavedChangesAttributeValues.EntityId <= 0) {
                            aUnsavedChangesAttributeValues.EntityId = aReportItem.ReportItemID;
                        }
                        Status_AttributeSaving lAttributeStatus;
                        // The open transaction is passed along so the attribute values are saved
                        // as part of the same transaction. A false result is turned into an
                        // exception so it reaches the outer catch.
                        if (!SaveUnsavedAttributeValueChanges(aEnvironment, aUnsavedChangesAttributeValues, aContext, WorkLogModule.Report, out lAttributeStatus, lTransactionContext)) {
                            throw new Exception("Error while saving ReportItemAttributeValues");
                        }
                    } catch (Exception) {
                        // The error is logged here with an attribute-specific message and then
                        // rethrown, so the outer catch also logs it and performs the rollback.
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItem for Item: " + aReportItem.ReportItemID.ToString(), "Error saving Report AttributeValues");
                        throw;
                    }
                    MessageProgress.Step();
                } catch (Exception e) {
                    // The log message names the item code for existing items. A new item that
                    // failed may still have no ID, so a generic message is used instead.
                    if (aReportItem.ReportItemID > 0) {
                        aEnvironment.Log(
                            ErrorLogLevel.Error
                            , "XControllerSave.SaveReportItem for Item: " + aReportItem.ReportItemID.ToString()
                            , $"Error during saving ReportItem {aReportItem.ReportAndReportItemCode}"
                            , e
                        );
                    } else {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItem for new Item", "Could not save new ReportItem", e);
                    }
                    RollbackTransactions(lTransactionContext);
                    return false;
                }
                // save the new ReportItem After SaveChanges & commit
                try {
                    // This runs after SaveChanges, so the real item ID is available to pass to
                    // WorkLogger for the ReportItem module before the collected entries are bulk
                    // committed.
                    WorkLogger.Instance.UpdateIdForModule(WorkLogModule.ReportItem, aReportItem.ReportItemID);
                    WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                    MessageProgress.Step();
                } catch (Exception WorkLogCommitException) {
                    // A work log failure is only recorded in aStatus and the log. The save goes on
                    // to the code check, normalization and commit.
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "SaveReportItem for Item: " + aReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", WorkLogCommitException);
                }
                // if it is a new Item, now get the original report item code from the database
                // if the local random number is already in use
                // this is because a local random number might have been generated twice
                // also this is a good workaround for concurrent use & paranoia protection 
                // (that although aStatus says -> success, the report-number is only 00000x, because of id=0)
                if (aIsNewItem) {
                    // Only new items are checked here, because the code was chosen before saving
                    // and another saved item may already use it.
                    aEnvironment.Log(ErrorLogLevel.Info, "SaveReportItem for Item: " + aReportItem.ReportItemID.ToString(), "Checking if ReportItemCode is in use (i.e. Concurrent Use).");
                    var lReportItemCode = aReportItem.ReportItemCode;
                    var lSql = string.Empty;
                    // Sub-items are counted among rows with the same parent; top-level items among
                    // rows with no parent. Both queries are limited to this report and to rows
                    // that are root and not deleted. The code itself is bound as parameter @p0.
                    if (aReportItem._IsSubReportItem) {
                        lSql = $"SELECT COUNT(*) FROM ReportItems WHERE IsDeleted = 0 AND IsRoot = 1 AND ParentReportItemID = {aReportItem.ParentReportItemID} AND ReportID = {aReportItem.ReportID} AND ReportItemCode = @p0";
                    } else {
                        lSql = $"SELECT COUNT(*) FROM ReportItems WHERE IsDeleted = 0 AND IsRoot = 1 AND ParentReportItemID is NULL AND ReportID = {aReportItem.ReportID} AND ReportItemCode = @p0";
                    }
                    var lCountSameReportItemCodes = aContext.Database.SqlQuery<int>(lSql, lReportItemCode ?? string.Empty).Single();
                    // The just-saved item is counted as well, so a count of 1 means the code is
                    // unique. Example: a count of 2 means one other row already uses the same
                    // code.
                    if (lCountSameReportItemCodes > 1) {
                        // The loop stops only when a candidate code has a count of 0, because the
                        // saved row still holds the old code until the reassignment below.
                        do {
                            // Here the choice between the two rules depends on ParentReportItemID
                            // having a value, whereas the first query chose by _IsSubReportItem.
                            if (aReportItem.ParentReportItemID.HasValue) {
                                lReportItemCode = ReportItem.IncreaseReportItemCode(aEnvironment, lReportItemCode, (int)aReportItem.ParentReportItemID, aContext);
                                lSql = $"SELECT COUNT(*) FROM ReportItems WHERE IsDeleted = 0 AND IsRoot = 1 AND ParentReportItemID = {aReportItem.ParentReportItemID} AND ReportID = {aReportItem.ReportID} AND ReportItemCode = @p0";
                            } else {
                                // Top-level codes are increased with
                                // StringTools.IncreaseNumericStringByOne, while sub-item codes are
                                // increased through ReportItem.IncreaseReportItemCode with the
                                // parent ID.
                                lReportItemCode = StringTools.IncreaseNumericStringByOne(lReportItemCode);
                                lSql = $"SELECT COUNT(*) FROM ReportItems WHERE IsDeleted = 0 AND IsRoot = 1 AND ParentReportItemID is NULL AND ReportID = {aReportItem.ReportID} AND ReportItemCode = @p0";
                            }
                            lCountSameReportItemCodes = aContext.Database.SqlQuery<int>(lSql, lReportItemCode ?? string.Empty).Single();
                        } while (lCountSameReportItemCodes > 0);
                        // The free code found by the loop is written back to the item and saved
                        // inside the same, still uncommitted transaction.
                        aReportItem.ReportItemCode = lReportItemCode;
                        aContext.SaveChanges();
                    }
                }

                // now create the Data for the "Normalized Grids" (Grids built upon data here-on-in-out)
                try {
                    // Normalized data is built from the saved item ID inside the transaction. A
                    // false result is turned into an exception so this local catch sets the
                    // status, rolls back and returns false.
                    if (!CreateNormalizedItemData(aEnvironment, aReportItem.ReportItemID, aContext)) {
                        throw new Exception("Error while Normalizing Item");
                    }
                    aContext.SaveChanges();
                } catch (Exception CreateItemNormalizedDataEx) {
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "SaveReportItem for Item: " + aReportItem.ReportItemID.ToString(), "Error while Normalizing ReportItem.", CreateItemNormalizedDataEx);
                    RollbackTransactions(lTransactionContext);
                    return false;
                }
                // Finally, now commit the changes to the Database
                try {
                    aEnvironment.Log(ErrorLogLevel.Info, "SaveReportItem for Item: " + aReportItem.ReportItemID.ToString(), "Committing to GartetixX.");
                    // The commit happens only after all data steps above have succeeded. If the
                    // commit fails, the status is set, a rollback is requested and the method
                    // returns false.
                    aContext.CommitAndDispose(lTransactionContext);
                    MessageProgress.Step();
                    aEnvironment.Log(ErrorLogLevel.Info, "SaveReportItem for Item: " + aReportItem.ReportItemID.ToString(), "Committed to GartetixX");
                } catch (Exception CommitException) {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "SaveReportItem for Item: " + aReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", CommitException);
                    RollbackTransactions(lTransactionContext);
                    return false;
                }
                try {
                    // This extra work log is written after the commit and records only the content
                    // length, for example "Characters:3" for "abc" or "Empty Content" when the
                    // text is blank. A failure here is logged and does not change the result.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Print, $"Additional LogInfo: ReportItem-Content by SaveReportItem ({(String.IsNullOrWhiteSpace(aReportItem.ReportItemContentText) ? "Empty Content" : "Characters:" + aReportItem.ReportItemContentText.Count().ToString())})", aReportItem.ReportItemID, true);
                } catch (Exception AddedWorkLogInfoEx) {
                    aEnvironment.Log(ErrorLogLevel.Error, "SaveReportItem for Item: " + aReportItem.ReportItemID.ToString(), "Error while Saving additional Worklogs of SaveReportItem.", AddedWorkLogInfoEx);
                }
            }
            // This final step is outside the using block, so it runs only after the transaction
            // object has been disposed.
            MessageProgress.Step();
            // Reaching this point means the commit succeeded. Success overwrites any earlier
            // status, including a work log error set above.
            aStatus = Status_ReportItemSaving.Successfull;

            return true;
        }
        #endregion
    }
}
