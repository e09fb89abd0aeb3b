/*
 * Propagates changes from a report item to its stored children, checks document files, and saves
 * edited content or free text with change logs, work logs and normalized search data, all through
 * one shared Entities context. The recursive child updates and the status handling only modify
 * tracked entities and leave persisting to a caller's SaveChanges. The Save and Normalize methods
 * open their own database transaction, call SaveChanges, and commit or roll back. The two
 * text-saving methods follow one order: load and refresh the item, collect ReportItemLog entries
 * for changed text, set the new values and modifier, attach the logs, compute ChangesWereMade,
 * save, write a work log, then commit. Failures are reported through the out
 * Status_ReportItemSaving value and a log entry; the helpers rethrow after logging, whereas the
 * public save methods catch, roll back and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Notify;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Localization;
using System.IO;
using Gartetix.GartetixX.Coop;
using Gartetix.GartetixX.Message;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// ControllerKlasse für XControllerSave
    /// </summary>
    public static partial class XControllerSave
    {
        #region Status

        /// <summary>
        /// Verändern des Status eines Child-ReportItems, sobald der Status des ParentItems geändert wurde.
        /// </summary>
        private static bool HandleParentStatusChangeForChilds(
            CurrentUserEnvironment aEnvironment,
            ReportItem aReportItem,
            Entities aContext,
            out Status_ReportItemSaving aStatus)
        {
            // The status starts at the in-progress value and ends as whatever the last
            // AddReportItemLogsToRoot call sets. The method itself either returns true or
            // rethrows, and nothing here calls SaveChanges.
            aStatus = Status_ReportItemSaving.HandleParentStatusChangeForChilds_ToPhenix;
            try
            {
                // Only a parent that has children and is Canceled or Completed pushes its status
                // down; any other parent status leaves the children untouched.
                if (aReportItem.ChildReportItems.Any())
                {
                    if (aReportItem.ItemStatus.StatusType == ReportItemStatusType.Canceled || aReportItem.ItemStatus.StatusType == ReportItemStatusType.Completed)
                    {
                        // Children already in a final or template state (OneTimeInfo,
                        // PermanentTemplate, Canceled, Completed) are skipped, so a Canceled child
                        // under a parent being Completed keeps its own status and date.
                        var ChildItemsWithWrongStatus = aReportItem.ChildReportItems.Where(s => s.ItemStatus.StatusType != ReportItemStatusType.OneTimeInfo && s.ItemStatus.StatusType != ReportItemStatusType.PermanentTemplate && s.ItemStatus.StatusType != ReportItemStatusType.Canceled && s.ItemStatus.StatusType != ReportItemStatusType.Completed);
                        foreach (var childItem in ChildItemsWithWrongStatus)
                        {
                            // Each child gets its own log list, which is handed to
                            // AddReportItemLogsToRoot after the child's fields are overwritten.
                            List<ReportItemLog> lLogs = new List<ReportItemLog>();

                            // A status log entry is written only when the child's status foreign
                            // key differs from the parent's.
                            if (childItem.ItemStatusID != aReportItem.ItemStatusID)
                            {
                                // The child's status navigation is loaded explicitly so that the
                                // log records the old display name; if it stays null, the old
                                // value is logged as an empty string.
                                aContext.Entry(childItem).Reference(s => s.ItemStatus).Load();
                                lLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, LogMethod.Modify, LogType.ReportItemStatusModify,
                                    (childItem.ItemStatus != null ? childItem.ItemStatus.DisplayName : string.Empty), aReportItem.ItemStatus.DisplayName,
                                    childItem.ReportID, childItem.Report != null ? childItem.Report.ReportCode : null, aContext: aContext));
                            }

                            // The completed-date change is logged only when the parent is
                            // Completed; for a Canceled parent the date is still copied below but
                            // not logged. Example: a Completed parent with a date and a child with
                            // no date gives a log entry from an empty string to the parent's short
                            // date.
                            if (aReportItem.ItemStatus.StatusType == ReportItemStatusType.Completed)
                            {
                                if (childItem.StatusCompletedDate != aReportItem.StatusCompletedDate)
                                {
                                    lLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, LogMethod.Modify, LogType.ReportItemStatusCompletedDateModify,
                                        (childItem.StatusCompletedDate.HasValue ? childItem.StatusCompletedDate.Value.ToShortDateString() : string.Empty),
                                        (aReportItem.StatusCompletedDate.HasValue ? aReportItem.StatusCompletedDate.Value.ToShortDateString() : string.Empty),
                                        childItem.ReportID, childItem.Report != null ? childItem.Report.ReportCode : null, aContext: aContext));
                                }
                            }

                            // Normalization for different ItemStatus Assignments
                            childItem.ItemStatus = null;
                            // The navigation was cleared just above, so the already-loaded status
                            // entity cannot contradict this new foreign key when the context
                            // detects changes.
                            childItem.ItemStatusID = aReportItem.ItemStatusID;
                            childItem.StatusCompletedDate = aReportItem.StatusCompletedDate;
                            // StatusText takes the localized name of the parent's status, so
                            // children carry the parent's wording rather than their own.
                            childItem.StatusText = aReportItem.ItemStatus.LocalizedItemStatusName;
                            childItem.LastModifiedByID = aEnvironment.CurrentUserId;
                            childItem.LastModifiedDate = System.DateTime.Now;

                            // The child is passed as the log owner; the out status is overwritten
                            // on every iteration, so after the loop it reflects the last child
                            // processed.
                            AddReportItemLogsToRoot(aEnvironment, childItem, lLogs, aContext, out aStatus);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including one inside AddReportItemLogsToRoot, is logged with the
                // parent's report and item code and rethrown, so the caller's transaction handling
                // decides what to undo.
                aStatus = Status_ReportItemSaving.Error_HandleParentStatusChangeForChilds_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.HandleParentStatusChangeForChilds", string.Format("Error while handling Parent Status for ChildItems for item {0}.", aReportItem.ReportAndReportItemCode));
                throw;
            }
            return true;
        }
        #endregion Status

        #region Printing

        /// <summary>
        /// Funktion zum rekursiven setzen der Parent-Chapters für alle ReportItems
        /// </summary>
        private static bool SaveParentChapterToChilds(
            CurrentUserEnvironment aEnvironment,
            ReportItem aParentReportItem,
            Entities aContext,
            out Status_ReportItemSaving aStatus)
        {
            // Walks the child tree depth-first and copies the top parent's ChapterID down every
            // level, because each child's own children are visited with that child as the new
            // parent.
            aStatus = Status_ReportItemSaving.SavingParentChapterToChilds_ToPhenix;
            try
            {
                // The query reads the database, so children are found by their stored
                // ParentReportItemID; children the context already tracks come back as the tracked
                // instances with their pending edits.
                var lChildReportItems = aContext.ReportItems.Where(ri => ri.ParentReportItemID == aParentReportItem.ReportItemID).ToList();

                foreach (var lChildReportItem in lChildReportItems)
                {
                    lChildReportItem.ChapterID = aParentReportItem.ChapterID;
                    lChildReportItem.LastModifiedDate = System.DateTime.Now;
                    lChildReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    // Forcing the entry to Modified makes the next SaveChanges write the row even
                    // if ChapterID already matched.
                    aContext.Entry(lChildReportItem).State = EntityState.Modified;

                    // The same out status is passed down, so a deeper call's value overwrites this
                    // one's; the result decides whether the remaining siblings are processed.
                    bool lResult = SaveParentChapterToChilds(aEnvironment, lChildReportItem, aContext, out aStatus);
                    if (!lResult)
                        return false;
                }
            }
            catch (Exception)
            {
                // Each recursion level catches, logs and rethrows. A failure three levels down
                // therefore produces one log entry per level on the way up, each with that level's
                // parent ID.
                aStatus = Status_ReportItemSaving.Error_SavingParentChapterToChilds_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveParentChapterToChilds", "Error while saving parent chapters to childs. ParentId: " + aParentReportItem.ReportItemID);
                throw;
            }

            return true;
        }

        /// <summary>
        /// Setzen der Parent-PrintOptions für alle Kindposten
        /// </summary>
        private static bool SaveParentPrintOptionsToChilds(
            CurrentUserEnvironment aEnvironment,
            ReportItem aParentReportItem,
            Entities aContext,
            out Status_ReportItemSaving aStatus)
        {
            // The same depth-first walk as SaveParentChapterToChilds, but it copies
            // NotPrintWholeItem, so the parent's value reaches every descendant.
            aStatus = Status_ReportItemSaving.SavingParentPrintOptionsToChilds_ToPhenix;
            try
            {
                var lChildReportItems = aContext.ReportItems.Where(ri => ri.ParentReportItemID == aParentReportItem.ReportItemID).ToList();

                foreach (var lChildReportItem in lChildReportItems)
                {
                    lChildReportItem.NotPrintWholeItem = aParentReportItem.NotPrintWholeItem;
                    lChildReportItem.LastModifiedDate = System.DateTime.Now;
                    lChildReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    // As in the chapter walk, the entry is forced to Modified and nothing is saved
                    // here; the caller's SaveChanges persists the whole subtree.
                    aContext.Entry(lChildReportItem).State = EntityState.Modified;

                    bool lResult = SaveParentPrintOptionsToChilds(aEnvironment, lChildReportItem, aContext, out aStatus);
                    if (!lResult)
                        return false;
                }
            }
            catch (Exception)
            {
                // Logged and rethrown once for each recursion level the exception passes through.
                aStatus = Status_ReportItemSaving.Error_SavingParentPrintOptionsToChilds_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveParentPrintOptionsToChilds", "Error while saving parent PrintOptions to childs. ParentId: " + aParentReportItem.ReportItemID);
                throw;
            }

            return true;
        }

        #endregion Printing

        #region Documents

        /// <summary>
        /// Checkt, ob ein UploadDocument am Server vorhanden ist
        /// </summary>
        private static bool DocumentExists(
            CurrentUserEnvironment aEnvironment,
            ReportItemDocument aDocument,
            out Status_ReportItemSaving aStatus)
        {
            // Returns false only when File.Exists reports no file at the full path. File.Exists
            // also yields false, rather than throwing, for a null, empty or malformed path or one
            // the process cannot access.
            aStatus = Status_ReportItemSaving.CheckingForDocumentExistence_ToPhenix;
            try
            {
                string lDocPath = aDocument.DocumentFullPath;
                if (!File.Exists(aDocument.DocumentFullPath))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Exceptions here come from evaluating the document's properties; they are logged
                // with the document ID and rethrown.
                aStatus = Status_ReportItemSaving.Error_CheckingForDocumentExistence_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.DocumentExists", "Error while checking for Document existence. DocID: " + aDocument.ReportItemDocumentID);
                throw;
            }
            return true;
        }

        #endregion Documents

        #region Normalization

        /// <summary>
        /// Säubert die ReportItemList nach TextInhalten, sodass bei Suchen nicht falsch _ oder . bzw. falsch interviert wird (z.B.: Planerstellung.Leistung => arbeit ==> erbei)
        /// </summary>
        public static bool CreateNormalizedItemData(
            CurrentUserEnvironment aEnvironment,
            int aReportItemId,
            Entities aContext)
        {
            // Passes straight through to NormalizedReportItem with the same context and returns
            // its success flag; callers in this class follow it with SaveChanges.
            return NormalizedReportItem.CreateNormalizedItemData(aEnvironment, aReportItemId, aContext);
        }

        /// <summary>
        /// Wird nach vorgenommener Normalisierung aufgerufen
        /// </summary>
        public static bool SaveChangedNormalizedReportItem(
            CurrentUserEnvironment aEnvironment,
            int aReportItemId,
            Entities aContext,
            out Status_ReportItemSaving aStatus)
        {
            // Normalizes and saves one item inside its own transaction. SaveChanges here also
            // writes any other pending changes the context tracks, so those are committed or
            // rolled back together with the item.
            aStatus = Status_ReportItemSaving.NoErrors;
            bool lResultChanged = true;

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // Normalize the changed ReportItem
                    if (!CreateNormalizedItemData(aEnvironment, aReportItemId, aContext))
                    {
                        // A false result from normalization is turned into an exception so that
                        // both kinds of failure take the same rollback path.
                        throw new Exception("Error Normalizing Item");
                    }

                    // Save the changed ReportItem
                    aContext.SaveChanges();
                    aContext.CommitAndDispose(lTransaction);
                    aStatus = Status_ReportItemSaving.Successfull;
                }
                catch (Exception lEnt)
                {
                    // Errors are not rethrown: the caller sees false plus
                    // Error_Unspecified_ToPhenix, and the exception appears only in the log.
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveChangedNormalizedReportItem", $"Error during Normalizing Item with ID: {aReportItemId}", lEnt);
                    return false;
                }
            }

            // Reached only after a successful commit, when the flag is still true.
            return lResultChanged;
        }

        /// <summary>
        /// Wird nach vorgenommener Normalisierung einer Liste von Items aufgerufen
        /// </summary>
        public static bool SaveChangedNormalizedReportItems(
            CurrentUserEnvironment aEnvironment,
            List<int> aReportItemIds,
            Entities aContext,
            out Status_ReportItemSaving aStatus)
        {
            // All IDs share one transaction and one SaveChanges, so the list is all-or-nothing: if
            // the third of five items fails to normalize, the first two are rolled back too. An
            // empty list still saves, commits and reports Successfull.
            aStatus = Status_ReportItemSaving.NoErrors;
            bool lResultChanged = true;

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    foreach (int aId in aReportItemIds)
                    {
                        // Normalize the changed ReportItem
                        if (!CreateNormalizedItemData(aEnvironment, aId, aContext))
                        {
                            // The failing ID is carried in the exception message, which is logged
                            // below.
                            throw new Exception($"Error Normalizing Item at ID: {aId}");
                        }
                    }
                    // Save the changed ReportItemList in one transaction
                    aContext.SaveChanges();
                    aContext.CommitAndDispose(lTransaction);
                    aStatus = Status_ReportItemSaving.Successfull;
                }
                catch (Exception lEnt)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    // As in the single-item version, the error is logged and swallowed, and the
                    // method returns false.
                    aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveChangedNormalizedReportItem", $"Error during Normalizing ItemList", lEnt);
                    return false;
                }
            }

            return lResultChanged;
        }

        /// <summary>
        /// Wird nach vorgenommener Normalisierung eines BaumesProject aufgerufen.
        /// Es werden alle Korrespondenzen, Vermerke, Aufgaben, Berichte usw. der Projekte normalisiert.
        /// </summary>
        public static bool NormalizeItemsOfProjects(
            CurrentUserEnvironment aEnvironment,
            List<int> aProjectIds,
            Entities aContext,
            out Status_ReportItemSaving aStatus)
        {
            // When nothing is found, the method returns true and leaves the status at NoErrors;
            // otherwise the result and status come from SaveChangedNormalizedReportItems.
            aStatus = Status_ReportItemSaving.NoErrors;
            bool lResult = true;

            try
            {
                var lItemIdList = new List<int>();

                // Walks from project to folder to collection to report to item. The intermediate
                // queries stay IQueryable, so each Contains below becomes a subquery in SQL rather
                // than an in-memory list.
                var lFolderIds = aContext.Folders
                    .AsNoTracking()
                    .Where(s => aProjectIds.Contains(s.ProjectID))
                    .Select(s => s.FolderID);

                // Each Any() is its own round trip and ends the walk early when a level is empty;
                // for example, an empty aProjectIds yields no folders and stops here.
                if (lFolderIds.Any())
                {
                    var lCollectionIds = aContext.ReportCollections
                        .AsNoTracking()
                        .Where(s => lFolderIds.Contains(s.FolderID))
                        .Select(s => s.ReportCollectionID);

                    if (lCollectionIds.Any())
                    {
                        var lReportIds = aContext.Reports
                            .AsNoTracking()
                            .Where(s => lCollectionIds.Contains(s.ReportCollectionID))
                            .Select(s => s.ReportID);

                        if (lReportIds.Any())
                        {
                            // Only this last query is materialized, producing the ID list handed
                            // to the batch save.
                            lItemIdList = aContext.ReportItems
                                .AsNoTracking()
                                .Where(s => lReportIds.Contains(s.ReportID))
                                .Select(s => s.ReportItemID)
                                .ToList();
                        }
                    }
                }

                if (lItemIdList.Any())
                {
                    // This call manages its own transaction and catches its own failures, so the
                    // catch below mainly sees errors from the ID queries.
                    lResult = XControllerSave.SaveChangedNormalizedReportItems(aEnvironment, lItemIdList, aContext, out aStatus);
                }
            }
            catch (Exception)
            {
                // Errors are logged with the project IDs and swallowed, and the method returns
                // false instead of rethrowing.
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.NormalizeItemsOfProjects", "Error during Normalizing Items for ProjectIds " + string.Join(", ", aProjectIds));
                lResult = false;
            }

            return lResult;
        }

        #endregion Normalization

        #region SaveReportItemContent

        /// <summary>
        /// Speichert Content-Daten
        /// </summary>
        public static bool SaveReportItemContent(
            CurrentUserEnvironment aEnvironment,
            int aReportItemId,
            Entities aContext,
            string aContentRtf,
            string aContentPlain,
            bool aUseMessageProgress,
            out Status_ReportItemSaving aStatus)
        {
            // Loading and refreshing happen before any transaction is opened. If they fail, the
            // progress display is hidden here, because the finally block further down covers only
            // the transactional part.
            aStatus = Status_ReportItemSaving.NoErrors;

            // Laden des ReportItems mit allen EntityRelations
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out ReportItem lReportItem, out aStatus))
            {
                if (aUseMessageProgress)
                {
                    MessageProgress.Hide();
                }

                return false;
            }

            if (aUseMessageProgress)
            {
                // MessageProgress is called statically, so every Step and Hide is guarded by
                // aUseMessageProgress.
                MessageProgress.Step();
            }

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // The inner try covers only preparation of the tracked changes. Its failures
                    // report Error_SavingBasicInformation_ToPhenix, distinct from the save,
                    // normalization, work-log and commit stages that follow.
                    try
                    {
                        List<ReportItemLog> lLogs = new List<ReportItemLog>();

                        // Only the plain text is compared, so an RTF-only edit that leaves the
                        // plain text unchanged is saved without a content log entry. Blank or
                        // whitespace-only text is logged as an empty string on either side.
                        if (lReportItem.ReportItemContentText != aContentPlain)
                        {
                            lLogs.Add(
                                new ReportItemLog(
                                    aEnvironment, LogModule.ReportItem, LogMethod.Edit, LogType.ReportItemContentModify,
                                    (string.IsNullOrWhiteSpace(lReportItem.ReportItemContentText) ? string.Empty : lReportItem.ReportItemContentText),
                                    (string.IsNullOrWhiteSpace(aContentPlain) ? string.Empty : aContentPlain),
                                    lReportItem.ReportID,
                                    lReportItem.Report != null ? lReportItem.Report.ReportCode : null,
                                    aContext: aContext));
                        }

                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }

                        // Neuer Text wird gesetzt
                        lReportItem.ReportItemContentRTF = aContentRtf;
                        lReportItem.ReportItemContentText = aContentPlain;

                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }

                        // Modifier and date are set on every call, even when the text did not
                        // change.
                        lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                        lReportItem.LastModifiedDate = System.DateTime.Now;

                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }

                        // The log list is empty when the plain text was unchanged.
                        AddReportItemLogsToRoot(aEnvironment, lReportItem, lLogs, aContext, out aStatus);

                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }

                        // ChangesWereMade is computed from the modified item and stored on it
                        // before SaveChanges, so the flag is persisted with the content. A failed
                        // check rolls back and returns with its own status.
                        if (!CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out bool lChangesWereMade, out aStatus))
                        {
                            RollbackTransactions(lTransaction);
                            aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                            aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemContent", string.Format("Error while checking for Changes for {0}.", lReportItem.ReportAndReportItemCode));
                            return false;
                        }
                        lReportItem.ChangesWereMade = lChangesWereMade;

                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }
                    }
                    catch (Exception lEnt)
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemContent for: " + lReportItem.ReportItemID,
                            string.Format("Error preparing ReportItemID: {0}. ", lReportItem.ReportItemID), lEnt);
                        return false;
                    }

                    try
                    {
                        // The first save flushes the content and flag inside the open transaction,
                        // so the normalization below runs against the saved text.
                        aContext.SaveChanges();
                    }
                    catch (Exception lEnt)
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemContent for: " + lReportItem.ReportItemID, $"Could not save ReportItem {lReportItem.ReportAndReportItemCode} - ID: {lReportItem.ReportItemID}", lEnt);
                        return false;
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    #region Normalisierung

                    // A normalization failure rolls back the content save as well, since both sit
                    // in the same uncommitted transaction.
                    try
                    {
                        // mit nehmen der Aenderungen fuer Normalisierung
                        if (!CreateNormalizedItemData(aEnvironment, lReportItem.ReportItemID, aContext))
                        {
                            throw new Exception("Error while Normalizing Item");
                        }

                        // A second SaveChanges stores the normalized data produced for the item.
                        aContext.SaveChanges();
                    }
                    catch (Exception lEnt)
                    {
                        aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemContent for: " + lReportItem.ReportItemID, "Error while Normalizing ReportItem.", lEnt);
                        RollbackTransactions(lTransaction);
                        return false;
                    }

                    #endregion Normailisation

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    try
                    {
                        // The work-log text records only the length of the plain content: for
                        // example, "Characters:5" for "Hello", or "Empty Content" for blank text.
                        // Count() here is the LINQ count of characters.
                        WorkLogger.Instance.Log(
                                aEnvironment,
                                aContext,
                                WorkLogModule.ReportItem,
                                WorkLogMethod.Edit,
                                string.Format("Updating ReportItem-Content ({0})", (string.IsNullOrWhiteSpace(lReportItem.ReportItemContentText) ? "Empty Content" : "Characters:" + lReportItem.ReportItemContentText.Count())),
                                lReportItem.ReportItemID, aSaveInMethod: false);
                    }
                    catch (Exception lEnt)
                    {
                        // A work-log failure is logged but does not abort. The transaction is
                        // still committed, and the status set here is replaced by Successfull at
                        // the end when the commit succeeds.
                        aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemContent for: " + lReportItem.ReportItemID, "Error while commit ReportItem-WorkLog.", lEnt);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Full, "XControllerSave.SaveReportItemContent for: " + lReportItem.ReportItemID, "Committing to GartetixX.");
                        // On a commit failure the rollback below is attempted and false is
                        // returned.
                        aContext.CommitAndDispose(lTransaction);
                        aEnvironment.Log(ErrorLogLevel.Full, "XControllerSave.SaveReportItemContent for: " + lReportItem.ReportItemID, "Committed to GartetixX");
                    }
                    catch (Exception lEnt)
                    {
                        aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemContent for: " + lReportItem.ReportItemID, "Error while commit ReportItem Transaction to GartetixX.", lEnt);
                        RollbackTransactions(lTransaction);
                        return false;
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
                catch (Exception lEnt)
                {
                    // Catches anything that escapes the staged handlers, including an exception
                    // thrown by a rollback inside them, and reports it as a commit error.
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemContent for: " + lReportItem.ReportItemID, "Error in Method.", lEnt);
                    RollbackTransactions(lTransaction);
                    return false;
                }
                finally
                {
                    // The finally hides the progress display on every exit from the transactional
                    // part, including the early returns inside the handlers.
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Hide();
                    }
                }
            }

            // Reached only after the commit succeeded.
            aStatus = Status_ReportItemSaving.Successfull;

            return true;
        }

        #endregion SaveReportItemContent

        #region SaveReportItemFreeText

        /// <summary>
        /// Speichert FreeText-Daten
        /// </summary>
        public static bool SaveReportItemFreeText(
            CurrentUserEnvironment aEnvironment,
            int aReportItemId,
            Entities aContext,
            string aFreeTextRtf,
            string aFreeTextPlain,
            out Status_ReportItemSaving aStatus)
        {
            // Mirrors SaveReportItemContent for the free-text fields, without progress reporting
            // and without renormalizing the item afterwards.
            aStatus = Status_ReportItemSaving.NoErrors;

            // Laden des Basic-ReportItems
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out ReportItem lReportItem, out aStatus))
            {
                return false;
            }

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    List<ReportItemLog> lLogs = new List<ReportItemLog>();

                    // As with content, only the plain free text is compared, so an RTF-only change
                    // is saved without a log entry, and blank values are logged as empty strings.
                    if (lReportItem.ReportItemFreeText != aFreeTextPlain)
                    {
                        lLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, LogMethod.Edit, LogType.ReportItemFreeTextModify,
                            (string.IsNullOrWhiteSpace(lReportItem.ReportItemFreeText) ? string.Empty : lReportItem.ReportItemFreeText),
                            (string.IsNullOrWhiteSpace(aFreeTextPlain) ? string.Empty : aFreeTextPlain),
                            lReportItem.ReportID,
                            lReportItem.Report != null ? lReportItem.Report.ReportCode : null,
                            aContext: aContext));
                    }

                    // Neuer Text
                    lReportItem.ReportItemFreeTextRTF = aFreeTextRtf;
                    lReportItem.ReportItemFreeText = aFreeTextPlain;

                    // Ändern der Properies des ReportItems
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = System.DateTime.Now;

                    AddReportItemLogsToRoot(aEnvironment, lReportItem, lLogs, aContext, out aStatus);

                    // Change detection runs after the new values and logs are in place, and its
                    // result is stored on the item before saving; a failed check rolls back and
                    // returns.
                    if (!CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out bool lChangesWereMade, out aStatus))
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemFreeText", string.Format("Error while checking for Changes for {0}.", lReportItem.ReportAndReportItemCode));
                        return false;
                    }
                    lReportItem.ChangesWereMade = lChangesWereMade;
                }
                catch (Exception lEnt)
                {
                    // Preparation failures roll back and return false with
                    // Error_SavingBasicInformation_ToPhenix; the item was already loaded, so its
                    // ID is available for the log.
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemFreeText for: " + lReportItem.ReportItemID,
                        string.Format("Error preparing ReportItemID: {0}. ", lReportItem.ReportItemID), lEnt);
                    return false;
                }

                // Änderungen und Datenbank festschreiben
                try
                {
                    // SaveChanges runs inside the transaction opened above; a failure here rolls
                    // back and returns false.
                    aContext.SaveChanges();
                }
                catch (Exception lEnt)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemFreeText for: " + lReportItem.ReportItemID,
                        string.Format("Could not save ReportItem {0} - ID: {1} ", lReportItem.ReportAndReportItemCode, lReportItem.ReportItemID), lEnt);
                    return false;
                }

                try
                {
                    WorkLogger.Instance.Log(
                        aEnvironment,
                        aContext,
                        WorkLogModule.ReportItem,
                        WorkLogMethod.Edit,
                        "Updating ReportItem-FreeText",
                        lReportItem.ReportItemID,
                        aSaveInMethod: false);
                }
                catch (Exception lEnt)
                {
                    // As in the content method, a work-log failure is only logged; the commit
                    // still runs, and a successful commit ends with Successfull.
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemFreeText for: " + lReportItem.ReportItemID, "Error while commit ReportItem-WorkLog.", lEnt);
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Full, "XControllerSave.SaveReportItemFreeText for: " + lReportItem.ReportItemID, "Committing to GartetixX.");
                    // If the commit throws, the rollback is attempted and false is returned; the
                    // using block disposes the transaction in every case.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Full, "XControllerSave.SaveReportItemFreeText for: " + lReportItem.ReportItemID, "Committed to GartetixX");
                }
                catch (Exception lEnt)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Always, "XControllerSave.SaveReportItemFreeText for: " + lReportItem.ReportItemID, "Error while commit ReportItem Transaction to GartetixX.", lEnt);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            // Reached only when every stage up to the commit succeeded.
            aStatus = Status_ReportItemSaving.Successfull;

            return true;
        }

        #endregion SaveReportItemFreeText
    }
}
