/*
 * Saves single-field edits to a report item, such as the list of historic items whose images are
 * not printed, struck-out involved dates, the day-format flag, a reset status text, and the
 * entry-completed toggle. Each method first loads and refreshes the item through
 * LoadAndRefreshReportItemFromContext, outside any transaction, and then opens one database
 * transaction on aContext. Inside it, the method changes the item, calls SaveChanges, writes audit
 * entries, and finally commits with CommitAndDispose. If an earlier step fails, the method rolls
 * back, sets a specific Status_ReportItemSaving value and returns false. A work-log failure is
 * only recorded in aStatus and logged, and the commit still runs.
 */
namespace Gartetix.GartetixX.Data
{
    using Gartetix.GartetixX.Log;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;

    public static partial class XControllerSave
    {
        /// <summary>
        /// Stores aHistoryPrintList unchanged on the item, with no parsing or checking here. Unlike
        /// the other methods in this file, it does not recompute ChangesWereMade and writes no
        /// ReportItemLog entries, only a work-log line. It returns true after a successful commit,
        /// and false when loading, preparing, saving or committing fails.
        /// </summary>
        public static bool SaveReportItemImagesDoNotPrintByHistory(CurrentUserEnvironment aEnvironment, int aReportItemId, string aHistoryPrintList, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;

            ReportItem? lReportItem;
            // If the item cannot be loaded, this returns false at once, and aStatus keeps whatever
            // the helper set. No transaction has been opened yet, so there is nothing to roll
            // back.
            if (LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out lReportItem, out aStatus) == false)
            { return false; }

            // Every write below, including SaveChanges and the work log, runs in this transaction.
            // Each fatal branch calls RollbackTransactions before it returns, so a failure leaves
            // none of the item's changes committed.
            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // These are plain property assignments on a tracked entity. The try block only
                    // catches a failure raised by the item's setters.
                    lReportItem.HistoricItemIdsToNotPrintImagesAsString = aHistoryPrintList;
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = DateTime.Now;
                }
                catch (Exception lException)
                {
                    // Rollback comes before the status and log calls, so the transaction is
                    // released even if logging itself throws.
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemImagesDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), $"Error preparing ReportItemID: {lReportItem.ReportItemID}. ", lException);
                    return false;
                }

                try
                {
                    // SaveChanges sends the pending item changes to the database inside
                    // lTransaction. They only become durable when that transaction is committed
                    // further down.
                    aContext.SaveChanges();
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemImagesDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), $"Could not save ReportItem {lReportItem.ReportAndReportItemCode} - ID: {lReportItem.ReportItemID} ", lException);

                    return false;
                }

                try
                {
                    // The work log runs after SaveChanges, on the same context and transaction.
                    // Its failure is not fatal: the catch only records
                    // Error_SavingWorkLog_ToPhenix and logs it, then the commit still runs.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Set ReportItemImages print by history changed: " + aHistoryPrintList, lReportItem.ReportItemID, true);
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemImagesDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lException);
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.SaveReportItemImagesDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.");
                    // CommitAndDispose gets the transaction that the earlier SaveChanges calls ran
                    // in. If it throws, the catch rolls back and reports a commit error.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.SaveReportItemImagesDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX");
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemImagesDoNotPrintByHistory for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", lException);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            // This line is reached only after the commit succeeded. It replaces any work-log error
            // status set above, so a work-log failure still ends in a true result.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Replaces the struck-out involved-ID list with aStrikeoutList. It compares the parsed ID
        /// lists from before and after the change and writes one ReportItemLog per ID that was
        /// removed or added. If an ID in the difference has no InvolvedEntities row, the whole save
        /// rolls back with Error_InvolvedNotFound_ToPhenix.
        /// </summary>
        public static bool SaveReportItemToggleInvolvedDateStrikeout(CurrentUserEnvironment aEnvironment, int aReportItemId, string aStrikeoutList, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;

            ReportItem? lReportItem;
            if (LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out lReportItem, out aStatus) == false)
            { return false; }

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                // This list collects the Add and Remove audit entries built from the difference of
                // the two ID lists. It is handed to AddReportItemLogsToRoot only when it is not
                // empty.
                List<ReportItemLog> lReportItemLogList = new List<ReportItemLog>();

                List<int> lOldIdList = new List<int>();
                List<int> lNewIdList = new List<int>();
                try
                {
                    // The old IDs are read before the string property is replaced, so this holds
                    // the previous IDs. ToList copies them into a new list, so the later string
                    // change does not alter it.
                    lOldIdList = lReportItem.HistoricInvolvedIdsToBeCrossedThroughDateTime.ToList();

                    lReportItem.HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString = aStrikeoutList;
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = DateTime.Now;

                    // This reads the same list property again after the string was set, giving the
                    // new ID set to diff against lOldIdList.
                    lNewIdList = lReportItem.HistoricInvolvedIdsToBeCrossedThroughDateTime.ToList();

                    // If the change check fails, the status the helper set is replaced by
                    // Error_CheckForChangesWereMade_ToPhenix. The method then rolls back and
                    // returns false.
                    if (CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out bool lChangesMade, out aStatus) == false)
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout", $"Error while checking for Changes for {lReportItem.ReportAndReportItemCode}.", null);
                        return false;
                    }
                    // The helper's result is stored on the item before SaveChanges, so it is saved
                    // together with the new strikeout list.
                    lReportItem.ChangesWereMade = lChangesMade;
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout for: " + lReportItem.ReportItemID.ToString(), $"Error preparing ReportItemID: {lReportItem.ReportItemID}. ", lException);
                    return false;
                }

                try
                {
                    // The Report navigation is loaded explicitly so that
                    // lReportItem.Report?.ReportCode below yields the report code, not null, for
                    // the log entries.
                    aContext.Entry(lReportItem).Reference(s => s.Report).Load(); //Fuer Log notwendig 

                    // Removed IDs are those in the old list but not the new one. For old [3, 5, 8]
                    // and new [5, 9], the removed IDs are 3 and 8, which produce two Remove
                    // entries, and 9 is the only added ID. An unchanged list produces no entries
                    // at all.
                    foreach (int lRemovedId in lOldIdList.Where(s => !lNewIdList.Contains(s)).ToList())
                    {
                        // Each ID is looked up individually, so the method makes one query per
                        // changed ID.
                        var lEntity = aContext.InvolvedEntities.FirstOrDefault(s => s.InvolvedEntityID == lRemovedId);
                        if (lEntity != null)
                        {
                            // For a removal, the short name is passed as the old value and
                            // string.Empty as the new value. The Add branch below reverses this
                            // order.
                            lReportItemLogList.Add(new ReportItemLog(aEnvironment, EntityLogging.LogModule.Item, EntityLogging.LogMethod.Remove, EntityLogging.LogType.ItemInvolved, lEntity.InvolvedShortName, string.Empty, lReportItem.ReportID, lReportItem.Report?.ReportCode, aContext, lEntity.InvolvedShortName));
                        }
                        else
                        {
                            // A single unknown ID aborts the whole save, including the string
                            // change already made on the tracked item, which is never saved
                            // because of the rollback.
                            RollbackTransactions(lTransaction);
                            aStatus = Status_ReportItemSaving.Error_InvolvedNotFound_ToPhenix;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout", $"Error could not find Removed InvolvedId {lRemovedId}.", null);
                            return false;
                        }
                    }

                    // Added IDs are those in the new list that are absent from the old one. This
                    // is the mirror of the removal loop above.
                    foreach (int lAddedId in lNewIdList.Where(s => !lOldIdList.Contains(s)).ToList())
                    {
                        var lEntity = aContext.InvolvedEntities.FirstOrDefault(s => s.InvolvedEntityID == lAddedId);
                        if (lEntity != null)
                        {
                            lReportItemLogList.Add(new ReportItemLog(aEnvironment, EntityLogging.LogModule.Item, EntityLogging.LogMethod.Add, EntityLogging.LogType.ItemInvolved, string.Empty, lEntity.InvolvedShortName, lReportItem.ReportID, lReportItem.Report?.ReportCode, aContext, lEntity.InvolvedShortName));
                        }
                        else
                        {
                            RollbackTransactions(lTransaction);
                            aStatus = Status_ReportItemSaving.Error_InvolvedNotFound_ToPhenix;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout", $"Error could not find Added InvolvedId {lAddedId}.", null);
                            return false;
                        }
                    }
                    if (lReportItemLogList.Any())
                    {
                        // This runs before the SaveChanges call below, so any entities it adds to
                        // aContext are saved in the same transaction as the item. Its boolean
                        // result is not checked here, but its out value overwrites aStatus.
                        AddReportItemLogsToRoot(aEnvironment, lReportItem, lReportItemLogList, aContext, out aStatus);
                    }
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    // A failure while loading Report, querying involved entities or writing logs
                    // rolls back the transaction with Handling_ItemLogs_ToPhenix.
                    aStatus = Status_ReportItemSaving.Handling_ItemLogs_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout for: " + lReportItem.ReportItemID.ToString(), $"Error preparing ReportItemLogs for ReportItemID: {lReportItem.ReportItemID}. ", lException);
                    return false;
                }

                try
                {
                    // This single SaveChanges persists both the item's new strikeout list and the
                    // ChangesWereMade flag.
                    aContext.SaveChanges();
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout for: " + lReportItem.ReportItemID.ToString(), $"Could not save ReportItem {lReportItem.ReportAndReportItemCode} - ID: {lReportItem.ReportItemID} ", lException);

                    return false;
                }

                try
                {
                    // The work-log text uses the item's stored string, which equals
                    // aStrikeoutList, and not the parsed ID lists.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Set ReportItem Historic.List of Involved Dates Strikethrough changed: " + lReportItem.HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString, lReportItem.ReportItemID, true);
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lException);
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.");
                    // The commit makes the item update and the audit entries durable together. If
                    // it fails, both are rolled back.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX");
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemToggleInvolvedDateStrikeout for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", lException);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }


            // A work-log failure earlier still leads here, and aStatus is replaced with
            // Successfull.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Sets UseDayFormat to aToggleValue, whatever its current value. It recomputes
        /// ChangesWereMade, saves, writes a work-log line, and commits. It writes no ReportItemLog
        /// entries.
        /// </summary>
        public static bool SaveReportItemUseDayFormat(CurrentUserEnvironment aEnvironment, int aReportItemId, bool aToggleValue, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;

            ReportItem? lReportItem;
            if (LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out lReportItem, out aStatus) == false)
            { return false; }

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // The flag is assigned directly rather than inverted, so calling this twice
                    // with the same value leaves the same result.
                    lReportItem.UseDayFormat = aToggleValue;
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = DateTime.Now;
                    // The change check runs after all field assignments, so it sees the new
                    // UseDayFormat and the modification stamp together.
                    if (CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out bool lChangesMade, out aStatus) == false)
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemUseDayFormat", $"Error while checking for Changes for {lReportItem.ReportAndReportItemCode}.", null);
                        return false;
                    }
                    lReportItem.ChangesWereMade = lChangesMade;
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemUseDayFormat for: " + lReportItem.ReportItemID.ToString(), $"Error preparing ReportItemID: {lReportItem.ReportItemID}. ", lException);
                    return false;
                }

                try
                {
                    // Only the item row changes here, so this SaveChanges is the only persistence
                    // step before the audit and commit phases.
                    aContext.SaveChanges();
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemUseDayFormat for: " + lReportItem.ReportItemID.ToString(), $"Could not save ReportItem {lReportItem.ReportAndReportItemCode} - ID: {lReportItem.ReportItemID} ", lException);

                    return false;
                }

                try
                {
                    // The work log records the requested value, for example "Set ReportItem
                    // UseDayFormat to True". As elsewhere, a failure here does not stop the
                    // commit.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Set ReportItem UseDayFormat to " + aToggleValue.ToString(), lReportItem.ReportItemID, true);
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemUseDayFormat for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lException);
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.SaveReportItemUseDayFormat for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.");
                    // Commit follows the work log, so a committed flag change normally has its
                    // work-log entry in the same transaction.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.SaveReportItemUseDayFormat for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX");
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemUseDayFormat for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", lException);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Replaces the item's StatusText with the localized name of the status that matches its
        /// ItemStatusID. It saves, rebuilds the normalized item data and saves again, then logs the
        /// old and new text. Failure of the normalization step is fatal and rolls back. Failure of
        /// the logging step is not.
        /// </summary>
        public static bool ResetReportItemStatusDisplayText(CurrentUserEnvironment aEnvironment, int aReportItemId, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;

            ReportItem? lReportItem;
            if (LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out lReportItem, out aStatus) == false)
            { return false; }

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                // This is declared outside the try so the later audit block can log the text as it
                // was before the reset.
                string lOldStatus = string.Empty;

                try
                {
                    // The status row is matched by the item's current ItemStatusID. If no row
                    // matches, lStatus is null, the dereference two lines below throws, and the
                    // outer catch rolls back.
                    ReportItemStatus? lStatus = aContext.ReportItemStatus.FirstOrDefault(s => s.ItemStatusID == lReportItem.ItemStatusID);

                    // Null, empty or whitespace-only status text is logged as string.Empty. For
                    // example, "   " is recorded as an empty old value.
                    lOldStatus = !string.IsNullOrWhiteSpace(lReportItem.StatusText) ? lReportItem.StatusText : string.Empty;

                    // This overwrites any custom display text with the status's localized name,
                    // which is the "reset" this method performs.
                    lReportItem.StatusText = lStatus.LocalizedItemStatusName;
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = DateTime.Now;

                    if (CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out bool lChangesMade, out aStatus) == false)
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.ResetReportItemStatusDisplayText", $"Error while checking for Changes for {lReportItem.ReportAndReportItemCode}.", null);
                        return false;
                    }
                    lReportItem.ChangesWereMade = lChangesMade;
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.ResetReportItemStatusDisplayText for: " + lReportItem.ReportItemID.ToString(), $"Error preparing ReportItemID: {lReportItem.ReportItemID}. ", lException);
                    return false;
                }

                try
                {
                    // SaveChanges runs first so the new StatusText is already written in the
                    // transaction before normalization. Normalization receives only the item ID
                    // and the context.
                    aContext.SaveChanges();
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.ResetReportItemStatusDisplayText for: " + lReportItem.ReportItemID.ToString(), $"Could not save ReportItem {lReportItem.ReportAndReportItemCode} - ID: {lReportItem.ReportItemID} ", lException);

                    return false;
                }

                try
                {
                    // A false result is turned into an exception so that it shares the catch path.
                    // Unlike the audit block below, this path is fatal: it rolls back and returns
                    // false.
                    if (CreateNormalizedItemData(aEnvironment, lReportItem.ReportItemID, aContext) == false)
                    {
                        throw new Exception("Error while Normalizing Item");
                    }

                    // The second SaveChanges persists whatever the normalization step added to or
                    // changed in aContext, within the same transaction.
                    aContext.SaveChanges();
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.ResetReportItemStatusDisplayText for: " + lReportItem.ReportItemID.ToString(), "Error while Normalizing ReportItem", lException);
                    // Here the status and log are set before rollback, the reverse of the order
                    // used in the earlier catch blocks. The method returns false either way.
                    RollbackTransactions(lTransaction);
                    return false;
                }

                try
                {
                    List<ReportItemLog> lList = new List<ReportItemLog>();
                    // The Reset entry records lOldStatus as the old value and the new localized
                    // text as the new value. Report is not loaded explicitly in this method, so if
                    // it is null the ?. passes null as the report code.
                    lList.Add(new ReportItemLog(aEnvironment, EntityLogging.LogModule.Status, EntityLogging.LogMethod.Reset, EntityLogging.LogType.Status, lOldStatus, lReportItem.StatusText, lReportItem.ReportID, lReportItem.Report?.ReportCode, aContext, null));
                    if (AddReportItemLogsToRoot(aEnvironment, lReportItem, lList, aContext, out aStatus) == false)
                    {
                        // Throwing here skips the WorkLogger call below. The catch then reports a
                        // work-log error but lets the commit go ahead.
                        throw new Exception("Could not write ReportItemLogs");
                    }

                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Reset StatusText to " + lReportItem.StatusText, lReportItem.ReportItemID, true);
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.ResetReportItemStatusDisplayText for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lException);
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.ResetReportItemStatusDisplayText for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.");
                    // The commit covers the status text, the normalized data and any audit
                    // entries. A failure rolls all of them back.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.ResetReportItemStatusDisplayText for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX");
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.ResetReportItemStatusDisplayText for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", lException);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Inverts IsHistoryCompleted rather than setting it from a parameter. When the flag
        /// becomes true, aCompletedDate, or the current time when that is null, is stored as
        /// HistoryCompletedDate. The change is saved, an Add or Remove log entry is written, and
        /// the transaction is committed.
        /// </summary>
        public static bool SaveReportItemEntryCompleted(CurrentUserEnvironment aEnvironment, int aReportItemId, DateTime? aCompletedDate, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;

            ReportItem? lReportItem;
            if (LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out lReportItem, out aStatus) == false)
            { return false; }

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // This is a toggle, so two successive calls return the flag to its starting
                    // value. The caller must know the current state to get a particular result.
                    lReportItem.IsHistoryCompleted = !lReportItem.IsHistoryCompleted;
                    // Only the false-to-true direction writes a date. When the flag is turned off,
                    // HistoryCompletedDate keeps its previous value.
                    if (lReportItem.IsHistoryCompleted == true)
                    {
                        DateTime lDate = DateTime.Now;
                        // A supplied date wins over the current time. For example, if
                        // aCompletedDate is null and the flag flips from false to true, the
                        // completed date becomes DateTime.Now.
                        if (aCompletedDate.HasValue)
                        { lDate = aCompletedDate.Value; }

                        lReportItem.HistoryCompletedDate = lDate;
                    }
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = DateTime.Now;

                    // The change check sees both the flipped flag and any new date, so
                    // ChangesWereMade reflects the toggle.
                    if (CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out bool lChangesMade, out aStatus) == false)
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemEntryCompleted", $"Error while checking for Changes for {lReportItem.ReportAndReportItemCode}.", null);
                        return false;
                    }
                    lReportItem.ChangesWereMade = lChangesMade;
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemEntryCompleted for: " + lReportItem.ReportItemID.ToString(), $"Error preparing ReportItemID: {lReportItem.ReportItemID}. ", lException);
                    return false;
                }

                try
                {
                    // The toggle and date are persisted here, before any audit entry exists.
                    aContext.SaveChanges();
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemEntryCompleted for: " + lReportItem.ReportItemID.ToString(), $"Could not save ReportItem {lReportItem.ReportAndReportItemCode} - ID: {lReportItem.ReportItemID} ", lException);

                    return false;
                }

                try
                {
                    List<ReportItemLog> lList = new List<ReportItemLog>();
                    // Add is logged when the flag is now true and Remove when it is false. The new
                    // value is HistoryCompletedDate as a short date string, which on Remove is the
                    // date kept from the earlier completion. An empty string is used only when no
                    // date was ever set.
                    lList.Add(new ReportItemLog(aEnvironment, EntityLogging.LogModule.Status, lReportItem.IsHistoryCompleted ? EntityLogging.LogMethod.Add : EntityLogging.LogMethod.Remove, EntityLogging.LogType.EntryCompletedStatus, string.Empty, lReportItem.HistoryCompletedDate.HasValue ? lReportItem.HistoryCompletedDate.Value.ToShortDateString() : string.Empty, lReportItem.ReportID, lReportItem.Report?.ReportCode, aContext, null));
                    // If writing the log fails, the exception skips the work log. The catch keeps
                    // the save non-fatal and records Error_SavingWorkLog_ToPhenix.
                    if (AddReportItemLogsToRoot(aEnvironment, lReportItem, lList, aContext, out aStatus) == false)
                    {
                        throw new Exception("Could not write ReportItemLogs");
                    }

                    // The work-log text is built from StatusText, not from the completion flag or
                    // date.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Reset StatusText to " + lReportItem.StatusText, lReportItem.ReportItemID, true);
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemEntryCompleted for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lException);
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.SaveReportItemEntryCompleted for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.");
                    // The commit makes the toggle, the date and the audit entries durable
                    // together. If it fails, the catch rolls back and returns false.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Production, "XControllerSave.SaveReportItemEntryCompleted for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX");
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemEntryCompleted for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", lException);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            // Reached after a successful commit. The caller gets true with Successfull, even if
            // the audit step above failed.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }
    }
}
