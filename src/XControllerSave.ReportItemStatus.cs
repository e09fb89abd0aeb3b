/*
 * Changes stored fields of one report item and saves them in a single database transaction on the
 * caller's Entities context. Each public method loads the item with
 * LoadAndRefreshReportItemFromContext and then opens a transaction. It applies its changes, calls
 * SaveChanges, writes a work-log entry and commits with CommitAndDispose. A failure in the
 * preparation, save or commit stage rolls back, sets a stage-specific status and returns false; a
 * work-log failure only records a status and lets the commit go ahead. The status method does
 * more: it fills in a default completed date from the collection setting and collects
 * ReportItemLog entries. When the new status is Canceled or Completed, it also copies that status
 * to the item's non-deleted direct children, and after the first save it normalizes every item it
 * touched.
 */
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlTypes;
using System.Linq;
using System.Transactions;
using Gartetix.GartetixX.EntityLogging;



namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Save-methods.
    /// </summary>
    public static partial class XControllerSave
    {
        // REPORTITEM
        #region ReportItem

        /// <summary>
        /// SaveReportItemStatus
        /// </summary>
        public static Boolean SaveReportItemStatus(CurrentUserEnvironment aEnvironment, Int32 aReportItemId, Int32 aReportItemStatusId, DateTime? aReportItemCompletedDate, DateTime? aReportItemDeferedUntilDate, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            // The out parameter must be assigned before any use, but the load call below
            // overwrites it immediately, so its value only matters when that load returns false.
            aStatus = Status_ReportItemSaving.NoErrors;
            ReportItemStatus? lItemStatus = null;

            //Load ReportItem
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out ReportItem? lReportItem, out aStatus))
                return false;

            // The transaction starts only after the load succeeds, so a failed load returns
            // without one; every later save and log write on this context runs inside it until
            // CommitAndDispose.
            using (DbContextTransaction lDatabaseTransaction = aContext.Database.BeginTransaction())
            {
                // Collects the parent's id and then each child id that is actually processed, so
                // the post-save step normalizes exactly the items whose status changed here.
                List<Int32> lReportItemIds = new List<Int32>() { lReportItem.ReportItemID };

                //PREPARATION
                List<ReportItemLog> logs = new List<ReportItemLog>();

                // Any exception thrown while preparing changes lands in the catch below, which
                // rolls back and returns false with Error_SavingBasicInformation_ToPhenix.
                try
                {
                    // Resolves the target status row by id; FirstOrDefault yields null for an
                    // unknown id, and the member accesses that follow then throw into the
                    // preparation catch.
                    lItemStatus = aContext.ReportItemStatus.FirstOrDefault(s => s.ItemStatusID == aReportItemStatusId);
                    // The collection setting is located through the new status's
                    // ReportCollectionID and is consulted only to pick a default completed date.
                    var collectionSetting = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == lItemStatus.ReportCollectionID);

                    // A default completed date is chosen only when the caller passed none, the new
                    // status is Completed, and the item already has a status that is not
                    // Completed. An item with no current status, or one that is already Completed,
                    // keeps the caller's null.
                    if (!aReportItemCompletedDate.HasValue && lItemStatus.StatusType == ReportItemStatusType.Completed && lReportItem.ItemStatus != null && lReportItem.ItemStatus.StatusType != ReportItemStatusType.Completed)
                    {
                        // The Today option uses DateTime.Now, so the stored value carries the
                        // current time of day as well as the date.
                        if (collectionSetting.DefaultReportItemClosedDateTime == DefaultReportItemClosedDateTime.Today)
                        {
                            aReportItemCompletedDate = DateTime.Now;
                        }
                        else if (collectionSetting.DefaultReportItemClosedDateTime == DefaultReportItemClosedDateTime.CollectionDate)
                        {
                            // The CollectionDate option takes MeetingDate from the report the item
                            // belongs to.
                            aReportItemCompletedDate = aContext.Reports.FirstOrDefault(s => s.ReportID == lReportItem.ReportID).MeetingDate;
                        }
                        else
                        {
                            // Any other setting value leaves the completed date empty.
                            aReportItemCompletedDate = null;
                        }
                    }

                    // DateTime.MinValue is handled like a missing date, so it never reaches the
                    // change logs or the item.
                    if (aReportItemCompletedDate.HasValue && aReportItemCompletedDate == DateTime.MinValue)
                        aReportItemCompletedDate = null;

                    // A deferred-until date is kept only for Deferred or Resubmission. For
                    // example, a Completed status passed with a deferred date ends with that date
                    // set to null. MinValue is cleared as well.
                    if (!(lItemStatus.StatusType == ReportItemStatusType.Deferred || lItemStatus.StatusType == ReportItemStatusType.Resubmission) || aReportItemDeferedUntilDate == DateTime.MinValue)
                        aReportItemDeferedUntilDate = null;

                    // A real status change clears Reactivated and logs the old and new display
                    // names, with the old name empty when the item had no status. The
                    // Deferred/Resubmission branch below may set Reactivated back to true.
                    if (lReportItem.ItemStatusID != aReportItemStatusId)
                    {
                        lReportItem.Reactivated = false;
                        logs.Add(new ReportItemLog(aEnvironment,
                                                   LogModule.ReportItem,
                                                   LogMethod.Edit,
                                                   LogType._6_EditReportItemStatus,
                                                   lReportItem.ItemStatus != null ? lReportItem.ItemStatus.DisplayName : String.Empty,
                                                   lItemStatus.DisplayName,
                                                   lReportItem.ReportID,
                                                   lReportItem.Report != null ? lReportItem.Report.ReportCode : null,
                                                   aContext));
                    }

                    // LOG StatusCompletedDate
                    if (lItemStatus.StatusType == ReportItemStatusType.Completed)
                    {
                        // Nullable comparison: two nulls count as equal and produce no entry, and
                        // two dates must match down to the time of day. A Today default from
                        // DateTime.Now will therefore normally differ from a stored value.
                        if (lReportItem.StatusCompletedDate != aReportItemCompletedDate)
                        {
                            // The log method describes the change. A stored date replaced by null
                            // gives Delete, null replaced by a date gives Add, and a date changed
                            // to another date stays Edit.
                            LogMethod lMethod = LogMethod.Edit;

                            if (lReportItem.StatusCompletedDate.HasValue && !aReportItemCompletedDate.HasValue)
                                lMethod = LogMethod.Delete;
                            else if (!lReportItem.StatusCompletedDate.HasValue && aReportItemCompletedDate.HasValue)
                                lMethod = LogMethod.Add;

                            // Both dates are logged as culture-dependent short date strings, with
                            // an empty string for a missing date; the time part is not shown.
                            logs.Add(new ReportItemLog(aEnvironment,
                                                       LogModule.ReportItem,
                                                       lMethod,
                                                       LogType._34_EditReportItemStatus_CompletedDate,
                                                       lReportItem.StatusCompletedDate != null ? lReportItem.StatusCompletedDate.Value.ToShortDateString() : String.Empty,
                                                       aReportItemCompletedDate != null ? aReportItemCompletedDate.Value.ToShortDateString() : String.Empty,
                                                       lReportItem.ReportID,
                                                       lReportItem.Report != null ? lReportItem.Report.ReportCode : null,
                                                       aContext));
                        }
                    }

                    // LOG DeferredUntil
                    if (lItemStatus.StatusType == ReportItemStatusType.Deferred ||
                        lItemStatus.StatusType == ReportItemStatusType.Resubmission)
                    {
                        // Same comparison as for the completed date, applied to DeferredUntil
                        // after the clearing step above, so MinValue has already become null here.
                        if (lReportItem.DeferredUntil != aReportItemDeferedUntilDate)
                        {
                            // Delete, Add or Edit is chosen the same way as for the completed
                            // date.
                            LogMethod lMethod = LogMethod.Edit;

                            if (lReportItem.DeferredUntil.HasValue && !aReportItemDeferedUntilDate.HasValue)
                                lMethod = LogMethod.Delete;
                            else if (!lReportItem.DeferredUntil.HasValue && aReportItemDeferedUntilDate.HasValue)
                                lMethod = LogMethod.Add;

                            // Old and new deferred dates are logged as short date strings, with
                            // missing values written as empty strings.
                            logs.Add(new ReportItemLog(aEnvironment,
                                                       LogModule.ReportItem,
                                                       lMethod,
                                                       LogType._35_EditReportItemStatus_DeferredUntilDate,
                                                       lReportItem.DeferredUntil != null ? lReportItem.DeferredUntil.Value.ToShortDateString() : String.Empty,
                                                       aReportItemDeferedUntilDate != null ? aReportItemDeferedUntilDate.Value.ToShortDateString() : String.Empty,
                                                       lReportItem.ReportID,
                                                       lReportItem.Report != null ? lReportItem.Report.ReportCode : null,
                                                       aContext));
                        }

                        // REACTIVATE
                        if (aContext.ReportItems.Any(s => s.PredecessorID == lReportItem.ReportItemID))
                        {
                            // Another item names this one as its predecessor, so the item is
                            // flagged as reactivated. This overrides the false set earlier when
                            // the status changed.
                            lReportItem.Reactivated = true;
                            // Writes the reactivation straight to the work log on the same
                            // context, separately from the ReportItemLog entries collected in the
                            // list.
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "ReportItem Status set to Deferred/Resubmission. Successor-Items exist, Reactivated set true.", lReportItem.ReportItemID, true);
                        }
                    }

                    // The navigation property and the foreign key are set together so the tracked
                    // entity stays consistent before SaveChanges.
                    lReportItem.ItemStatus = lItemStatus;
                    lReportItem.ItemStatusID = aReportItemStatusId;
                    // The completed date survives only for a Completed status and only at or after
                    // SqlDateTime.MinValue (1 January 1753), the earliest value SQL Server's
                    // datetime type accepts. For example, a date in 1700 is stored as null, while
                    // the log entry above still shows it.
                    lReportItem.StatusCompletedDate = (lItemStatus.StatusType == ReportItemStatusType.Completed && aReportItemCompletedDate.HasValue && aReportItemCompletedDate >= SqlDateTime.MinValue.Value) ? aReportItemCompletedDate : null;
                    // Same rule for the deferred date: it is kept only for Deferred or
                    // Resubmission and only if it is not earlier than SqlDateTime.MinValue;
                    // otherwise it becomes null.
                    lReportItem.DeferredUntil = (lItemStatus.StatusType == ReportItemStatusType.Deferred || lItemStatus.StatusType == ReportItemStatusType.Resubmission) && aReportItemDeferedUntilDate.HasValue && aReportItemDeferedUntilDate >= SqlDateTime.MinValue.Value ? aReportItemDeferedUntilDate : null;
                    // StatusText receives a copy of the localized status name, so it tracks
                    // whatever the status row holds at save time.
                    lReportItem.StatusText = lItemStatus.LocalizedItemStatusName;
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    // LastModifiedDate uses local time from DateTime.Now.
                    lReportItem.LastModifiedDate = DateTime.Now;

                    // CHANGE STATUS OF CHILD-ITEMS
                    // ===============================================
                    if (lItemStatus.StatusType == ReportItemStatusType.Canceled ||
                        lItemStatus.StatusType == ReportItemStatusType.Completed)
                    {
                        // The cascade runs only for Canceled or Completed and only when
                        // non-deleted direct children exist; grandchildren are not reached by this
                        // query. One Child-module entry on the parent records the reset, with an
                        // empty old value.
                        if (aContext.ReportItems.Any(s => s.ParentReportItemID == lReportItem.ReportItemID && !s.IsDeleted))
                        {
                            logs.Add(new ReportItemLog(aEnvironment,
                                                       LogModule.Child,
                                                       LogMethod.ResetStatus,
                                                       LogType._6_EditReportItemStatus,
                                                       String.Empty,
                                                       lItemStatus.DisplayName,
                                                       lReportItem.ReportID,
                                                       lReportItem.Report != null ? lReportItem.Report.ReportCode : null,
                                                       aContext));

                            // Iterates the ids of non-deleted direct children and loads each one
                            // through the shared loader. If a child fails to load, the method
                            // returns false from inside the try, and the using block disposes the
                            // uncommitted transaction.
                            foreach (int lSubreportItemId in aContext.ReportItems.Where(s => s.ParentReportItemID == lReportItem.ReportItemID && !s.IsDeleted).Select(s => s.ReportItemID))
                            {
                                if (!LoadAndRefreshReportItemFromContext(aEnvironment, lSubreportItemId, aContext, out ReportItem? lSubReportItem, out aStatus))
                                    return false;

                                // A child that loads as null is skipped entirely: it gets no
                                // status change, no log entries and no normalization.
                                if (lSubReportItem != null)
                                {
                                    // Registers the child for the normalization pass that runs
                                    // after the first SaveChanges.
                                    lReportItemIds.Add(lSubreportItemId);
                                    List<ReportItemLog> lChildLogs = new List<ReportItemLog>();

                                    // Only a child whose status differs gets a status entry. Its
                                    // ItemStatus reference is loaded explicitly first so that the
                                    // old display name is available for the log.
                                    if (lSubReportItem.ItemStatusID != lItemStatus.ItemStatusID)
                                    {
                                        aContext.Entry(lSubReportItem).Reference(s => s.ItemStatus).Load();
                                        lChildLogs.Add(new ReportItemLog(aEnvironment,
                                                                         LogModule.ReportItem,
                                                                         LogMethod.ResetStatus,
                                                                         LogType._6_EditReportItemStatus,
                                                                         lSubReportItem.ItemStatus != null ? lSubReportItem.ItemStatus.DisplayName : String.Empty,
                                                                         lItemStatus.DisplayName,
                                                                         lSubReportItem.ReportID,
                                                                         lSubReportItem.Report != null ? lSubReportItem.Report.ReportCode : null,
                                                                         aContext));
                                    }

                                    // LOG StatusCompletedDate
                                    if (lItemStatus.StatusType == ReportItemStatusType.Completed)
                                    {
                                        // Child date entries always use ResetStatus instead of
                                        // Add, Edit or Delete, and they compare against the dates
                                        // already adjusted for the parent.
                                        if (lSubReportItem.StatusCompletedDate != aReportItemCompletedDate)
                                        {
                                            lChildLogs.Add(new ReportItemLog(aEnvironment,
                                                                             LogModule.ReportItem,
                                                                             LogMethod.ResetStatus,
                                                                             LogType._34_EditReportItemStatus_CompletedDate,
                                                                             lSubReportItem.StatusCompletedDate.HasValue ? lSubReportItem.StatusCompletedDate.Value.ToShortDateString() : String.Empty,
                                                                             aReportItemCompletedDate.HasValue ? aReportItemCompletedDate.Value.ToShortDateString() : String.Empty,
                                                                             lSubReportItem.ReportID,
                                                                             lSubReportItem.Report != null ? lSubReportItem.Report.ReportCode : null,
                                                                             aContext));
                                        }
                                    }
                                    // LOG DeferredUntil
                                    if (lItemStatus.StatusType == ReportItemStatusType.Deferred ||
                                        lItemStatus.StatusType == ReportItemStatusType.Resubmission)
                                    {
                                        // The deferred-date entry for a child is written only when
                                        // the child's current value differs from the adjusted date
                                        // passed down from the parent.
                                        if (lSubReportItem.DeferredUntil != aReportItemDeferedUntilDate)
                                        {
                                            lChildLogs.Add(new ReportItemLog(aEnvironment,
                                                                             LogModule.ReportItem,
                                                                             LogMethod.ResetStatus,
                                                                             LogType._35_EditReportItemStatus_DeferredUntilDate,
                                                                             lSubReportItem.DeferredUntil != null ? lSubReportItem.DeferredUntil.Value.ToShortDateString() : String.Empty,
                                                                             aReportItemDeferedUntilDate != null ? aReportItemDeferedUntilDate.Value.ToShortDateString() : String.Empty,
                                                                             lSubReportItem.ReportID,
                                                                             lSubReportItem.Report != null ? lSubReportItem.Report.ReportCode : null,
                                                                             aContext));
                                        }
                                    }
                                    // Each child's entries are attached to the child itself rather
                                    // than added to the parent's list. The out status from this
                                    // call is not checked here.
                                    AddReportItemLogsToRoot(aEnvironment, lSubReportItem, lChildLogs, aContext, out aStatus);

                                    // The child receives the same status, the same guarded dates,
                                    // the same text and the same audit fields as the parent; its
                                    // Reactivated flag is left unchanged.
                                    lSubReportItem.ItemStatus = lItemStatus;
                                    lSubReportItem.ItemStatusID = aReportItemStatusId;
                                    lSubReportItem.StatusCompletedDate = (lItemStatus.StatusType == ReportItemStatusType.Completed && aReportItemCompletedDate.HasValue && aReportItemCompletedDate >= SqlDateTime.MinValue.Value) ? aReportItemCompletedDate : null;
                                    lSubReportItem.DeferredUntil = (lItemStatus.StatusType == ReportItemStatusType.Deferred || lItemStatus.StatusType == ReportItemStatusType.Resubmission) && aReportItemDeferedUntilDate.HasValue && aReportItemDeferedUntilDate >= SqlDateTime.MinValue.Value ? aReportItemDeferedUntilDate : null;
                                    lSubReportItem.StatusText = lItemStatus.LocalizedItemStatusName;
                                    lSubReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                                    lSubReportItem.LastModifiedDate = DateTime.Now;
                                }
                            }
                        }
                    }
                    // The parent's collected entries are attached last, after every child has been
                    // handled.
                    AddReportItemLogsToRoot(aEnvironment, lReportItem, logs, aContext, out aStatus);
                }
                catch (Exception ex)
                {
                    // The rollback undoes any log rows written during preparation on this
                    // transaction; the item's ID is still available for the error message because
                    // the item was loaded before the transaction.
                    RollbackTransactions(lDatabaseTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemStatus for: " + lReportItem.ReportItemID.ToString(), String.Format("Error preparing ReportItemID: {0}. ", lReportItem.ReportItemID), ex);
                    return false;
                }

                // SAVE
                try
                {
                    // A single SaveChanges writes the parent, the children and the log data
                    // together inside the open transaction; normalization runs only if this
                    // succeeds.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lDatabaseTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemStatus for: " + lReportItem.ReportItemID.ToString(), "Could not save ReportItem " + lReportItem.ReportAndReportItemCode + " - ID: " + lReportItem.ReportItemID + " ", ex);
                    return false;
                }

                // POST MODIFICATION
                try
                {
                    // Normalization runs per item in insertion order, starting with the parent and
                    // then the children. A false result becomes an exception, so both failure
                    // kinds reach the same catch.
                    foreach (Int32 lReportItemId in lReportItemIds)
                    {
                        if (!CreateNormalizedItemData(aEnvironment, lReportItemId, aContext))
                        {
                            throw new Exception("Error while Normalizing Item");
                        }
                    }
                    // A second SaveChanges persists whatever the normalization calls changed on
                    // the context, still inside the same uncommitted transaction.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemStatus for: " + lReportItem.ReportItemID.ToString(), "Error while Normalizing ReportItems", ex);
                    // Here the error is logged before the rollback, the reverse of the earlier
                    // catches; either way the method returns false with
                    // Error_Unspecified_ToPhenix.
                    RollbackTransactions(lDatabaseTransaction);
                    return false;
                }

                // WORKLOG 
                try
                {
                    // The work-log text contains the new numeric status id, not its display name.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Updating ReportItem-Status to " + lReportItem.ItemStatusID, lReportItem.ReportItemID, true);
                }
                catch (Exception ex)
                {
                    // A work-log failure does not stop the method. The commit still runs, and if
                    // it succeeds, the final assignment replaces this status with Successfull.
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemStatus for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", ex);
                }

                // DATABASE
                try
                {
                    // Info entries before and after the commit show whether a failure happened
                    // inside CommitAndDispose.
                    aEnvironment.Log(Log.ErrorLogLevel._6_INFO, "XControllerSave.SaveReportItemStatus for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.", null);
                    aContext.CommitAndDispose(lDatabaseTransaction);
                    aEnvironment.Log(Log.ErrorLogLevel._6_INFO, "XControllerSave.SaveReportItemStatus for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX", null);
                }
                catch (Exception ex)
                {
                    // A failed commit sets Error_CommittingTransaction_ToPhenix, logs the error
                    // and calls RollbackTransactions on the same transaction object.
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemStatus for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", ex);
                    RollbackTransactions(lDatabaseTransaction);
                    return false;
                }
            }

            // Success is reported only after the commit has completed.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Save NotPrintWholeItem
        /// </summary>
        public static Boolean SaveReportItemDoNotPrintWholeItem(CurrentUserEnvironment aEnvironment, Int32 aReportItemId, Boolean aToggleValue, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            // Follows the same load, prepare, save, work-log and commit sequence as the status
            // method, but changes a single flag and has no normalization or change-log entries.
            aStatus = Status_ReportItemSaving.NoErrors;

            // ReportItem
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out ReportItem? lReportItem, out aStatus))
                return false;

            // The transaction wraps the single SaveChanges and the work-log write, so the two are
            // committed together.
            using (DbContextTransaction lDatabaseTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // The preparation step only assigns properties, so its catch mainly guards the
                    // flag and audit-field writes.
                    lReportItem.NotPrintWholeItem = aToggleValue;
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = DateTime.Now;
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lDatabaseTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemDoNotPrintWholeItem for: " + lReportItem.ReportItemID.ToString(), String.Format("Error preparing ReportItemID: {0}. ", lReportItem.ReportItemID), ex);
                    return false;
                }

                // SAVE
                try
                {
                    // Writes the flag and the audit fields; on failure the transaction is rolled
                    // back and Error_Unspecified_ToPhenix is returned.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lDatabaseTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemDoNotPrintWholeItem for: " + lReportItem.ReportItemID.ToString(), "Could not save ReportItem " + lReportItem.ReportAndReportItemCode + " - ID: " + lReportItem.ReportItemID + " ", ex);
                    return false;
                }

                // WORKLOG 
                try
                {
                    // The work-log text records the new flag value as "True" or "False".
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Set ReportItem NotPrintWholeItem-Flag to " + aToggleValue.ToString(), lReportItem.ReportItemID, true);
                }
                catch (Exception ex)
                {
                    // As in the status method, this failure is recorded but the commit still runs,
                    // and a successful commit ends with Successfull.
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemDoNotPrintWholeItem for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", ex);
                }

                // DATABASE
                try
                {
                    aEnvironment.Log(Log.ErrorLogLevel._6_INFO, "XControllerSave.SaveReportItemDoNotPrintWholeItem for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.", null);
                    // CommitAndDispose finalizes both the saved flag and the work-log entry.
                    aContext.CommitAndDispose(lDatabaseTransaction);
                    aEnvironment.Log(Log.ErrorLogLevel._6_INFO, "XControllerSave.SaveReportItemDoNotPrintWholeItem for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX", null);
                }
                catch (Exception ex)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemDoNotPrintWholeItem for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", ex);
                    RollbackTransactions(lDatabaseTransaction);
                    return false;
                }
            }

            // Successfull is reached only when the commit did not throw.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Save HistoricItemIdsToNotBePrintedAsString
        /// </summary>
        public static Boolean SaveReportItemDoNotPrintByHistory(CurrentUserEnvironment aEnvironment, Int32 aReportItemId, String? aHistoryPrintList, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            // Uses the same staged pattern as the flag method, storing the caller's history print
            // list on the item.
            aStatus = Status_ReportItemSaving.NoErrors;

            // ReportItem
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out ReportItem? lReportItem, out aStatus))
                return false;

            // Opened only after a successful load, so a missing item returns false without a
            // transaction.
            using (DbContextTransaction lDatabaseTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // The string is stored exactly as passed, including null; it is not parsed or
                    // checked here.
                    lReportItem.HistoricItemIdsToNotBePrintedAsString = aHistoryPrintList;
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = DateTime.Now;
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lDatabaseTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), String.Format("Error preparing ReportItemID: {0}. ", lReportItem.ReportItemID), ex);
                    return false;
                }

                // SAVE
                try
                {
                    // Persists the list and the audit fields inside the transaction.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lDatabaseTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), "Could not save ReportItem " + lReportItem.ReportAndReportItemCode + " - ID: " + lReportItem.ReportItemID + " ", ex);
                    return false;
                }

                // WORKLOG 
                try
                {
                    // The raw list string is copied into the work-log message; a null list gives
                    // the message with nothing after the colon.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Set ReportItem print by history changed: " + aHistoryPrintList, lReportItem.ReportItemID, true);
                }
                catch (Exception ex)
                {
                    // Only records the failure; execution continues to the commit.
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", ex);
                }

                // DATABASE
                try
                {
                    aEnvironment.Log(Log.ErrorLogLevel._6_INFO, "XControllerSave.SaveReportItemDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.", null);
                    // Commits the list change and the work-log entry together.
                    aContext.CommitAndDispose(lDatabaseTransaction);
                    aEnvironment.Log(Log.ErrorLogLevel._6_INFO, "XControllerSave.SaveReportItemDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX", null);
                }
                catch (Exception ex)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(Log.ErrorLogLevel._4_ERROR, "XControllerSave.SaveReportItemDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", ex);
                    // The rollback follows the error log, and the method returns false with the
                    // commit-failure status.
                    RollbackTransactions(lDatabaseTransaction);
                    return false;
                }
            }

            // Successfull replaces any earlier status, including a recorded work-log failure.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }      
        #endregion       
    }
}
