/*
 * Saves document changes for one report item inside a single database transaction. It can append
 * new documents, or edit and soft-delete existing ones from the protocol view, and it also has a
 * helper that fetches a chapter from the change tracker or the database. Both save methods follow
 * the same order: reload the report item with LoadAndRefreshReportItemFromContext, change the
 * entities, gather ReportItemLog entries and pass them to AddReportItemLogsToRoot, recompute
 * ChangesWereMade, call SaveChanges, write a work-log line, then commit. Most failures map to
 * their own Status_ReportItemSaving value, are logged through the environment and roll the
 * transaction back. When aUseMessageProgress is set, a progress display is stepped between stages
 * and hidden when the method leaves.
 */
using DevExpress.Office.Utils;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {

        #region XReportItemDocument

        /// <summary>
        /// Appends the given new documents to the report item aReportItemId and commits them in one
        /// transaction. Each new document gets the next serial number, a generated code, creator
        /// and modifier stamps and, if needed, a sorting number, and a log entry is recorded for
        /// it. The method returns true with status Successfull only when the commit succeeds. Any
        /// other outcome returns false with an error status, except a failed work-log write, which
        /// is logged and does not stop the commit.
        /// </summary>
        public static bool SaveReportItemAddReportItemDocuments(
            CurrentUserEnvironment aEnvironment,
            int aReportItemId,
            List<ReportItemDocument> aReportItemDocuments,
            Entities aContext,
            bool aUseMessageProgress,
            out Status_ReportItemSaving aStatus)
        {
            // Starts from NoErrors. The out parameter is overwritten by each helper call below, so
            // the final value comes from the last step that ran.
            aStatus = Status_ReportItemSaving.NoErrors;
            // The report item must be loadable before anything else happens. On failure its status
            // is passed straight through, and the progress display is hidden here because no
            // try/finally is active yet.
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out ReportItem ltmpReportItem, out aStatus))
            {
                if (aUseMessageProgress)
                {
                    MessageProgress.Hide();
                }
                return false;
            }
            if (aUseMessageProgress)
            {
                MessageProgress.Step();
            }
            // Loads the owning Report explicitly so that ltmpReportItem.Report is available later
            // when each log entry reads ReportCode.
            aContext.Entry(ltmpReportItem).Reference(s => s.Report).Load();
            if (aUseMessageProgress)
            {
                MessageProgress.Step();
            }
            // Loads the existing documents so the sorting-number lookup and the Add call below
            // work on the full collection.
            aContext.Entry(ltmpReportItem).Collection(s => s.ReportItemDocuments).Load();
            if (aUseMessageProgress)
            {
                MessageProgress.Step();
            }
            // Root is loaded only when its foreign key is set. The following null check then sees
            // the loaded reference, so the root's Report is loaded only when a root exists.
            if (ltmpReportItem.RootID != null)
            {
                aContext.Entry(ltmpReportItem).Reference(s => s.Root).Load();
            }
            if (ltmpReportItem.Root != null)
            {
                aContext.Entry(ltmpReportItem.Root).Reference(s => s.Report).Load();
            }
            if (aUseMessageProgress)
            {
                MessageProgress.Step();
            }
            // The same two-step load as for Root: the parent item is loaded first, then its
            // Report.
            if (ltmpReportItem.ParentReportItemID != null)
            {
                aContext.Entry(ltmpReportItem).Reference(s => s.ParentReportItem).Load();
            }
            if (ltmpReportItem.ParentReportItem != null)
            {
                aContext.Entry(ltmpReportItem.ParentReportItem).Reference(s => s.Report).Load();
            }
            if (aUseMessageProgress)
            {
                MessageProgress.Step();
            }
            // Goes one level higher, to the parent's root and that root's Report. Each step is
            // guarded so that an item without a parent or a parent without a root skips the load.
            if (ltmpReportItem.ParentReportItem != null && ltmpReportItem.ParentReportItem.RootID != null)
            {
                aContext.Entry(ltmpReportItem.ParentReportItem).Reference(s => s.Root).Load();
            }
            if (ltmpReportItem.ParentReportItem != null && ltmpReportItem.ParentReportItem.Root != null)
            {
                aContext.Entry(ltmpReportItem.ParentReportItem.Root).Reference(s => s.Report).Load();
            }
            if (aUseMessageProgress)
            {
                MessageProgress.Step();
            }
            // Everything from here to the commit runs in one transaction. Inner try blocks turn
            // each stage's failure into its own status. The outer catch handles anything else, and
            // the finally hides the progress display on every return inside the block.
            using (DbContextTransaction ltmpTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    try
                    {
                        var ltmpReportItemLogs = new List<ReportItemLog>();
                        // Serial numbers start at 1 when the item has no non-deleted documents in
                        // ActualReportItemDocuments.
                        int ltmpNextSerialNumber = 1;
                        var entries = ltmpReportItem.ActualReportItemDocuments.Where(s => !s.IsDeleted);
                        if (entries != null && entries.Any())
                        {
                            // Continues after the highest serial number in use. For example,
                            // existing serials 1, 2 and 4 make the first new document 5 and the
                            // next one 6, because the counter is incremented per document later
                            // and not recomputed.
                            ltmpNextSerialNumber = entries.Select(s => s.SerialNumber).Max() + 1;
                        }
                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }
                        foreach (ReportItemDocument lDocument in aReportItemDocuments)
                        {
                            // The serial number is assigned before GenerateDocumentCode runs, so
                            // the document already carries its new number when its code is built.
                            lDocument.SerialNumber = ltmpNextSerialNumber;
                            lDocument.Code = ReportItemStaticMethods.GenerateDocumentCode(ltmpReportItem, lDocument);
                            if (aUseMessageProgress)
                            {
                                MessageProgress.Step();
                            }
                            // Creation and modification stamps are set to the current user and the
                            // local time, taken separately for each field.
                            lDocument.LastModifiedByID = aEnvironment.CurrentUserId;
                            lDocument.LastModifiedDate = DateTime.Now;
                            lDocument.CreatedByID = aEnvironment.CurrentUserId;
                            lDocument.CreationDate = DateTime.Now;
                            // Only documents that arrive without a sorting number get one. An
                            // explicit non-zero value from the caller is kept.
                            if (lDocument.SortingNumber == 0)
                            {
                                // Takes the highest sorting number among ReportItem-type documents
                                // plus one. If there are none, the value stays 0. Each new
                                // document is added to the collection right after this, so a
                                // second unsorted document in the same call sees the first one's
                                // number. For example, 3 and 5 give 6 and then 7.
                                if (ltmpReportItem.ReportItemDocuments.Any(s => s.DocumentType == DocumentType.ReportItem))
                                {
                                    int ltmpSortingNumber =
                                        ltmpReportItem.ReportItemDocuments
                                            .Where(s => s.DocumentType == DocumentType.ReportItem)
                                            .Max(s => s.SortingNumber) + 1;
                                    lDocument.SortingNumber = ltmpSortingNumber;
                                }
                            }
                            // Adding the document to the tracked item's collection makes
                            // SaveChanges insert it under this report item.
                            ltmpReportItem.ReportItemDocuments.Add(lDocument);
                            if (aUseMessageProgress)
                            {
                                MessageProgress.Step();
                            }
                            ltmpNextSerialNumber++;
                            // Ensures the document's ReportItem reference is set, loading it
                            // through the context when it is still null.
                            if (lDocument.ReportItem == null)
                            {
                                aContext.Entry(lDocument).Reference(s => s.ReportItem).Load();
                            }
                            if (aUseMessageProgress)
                            {
                                MessageProgress.Step();
                            }
                            // Records an AddRow protocol entry with an empty "from" value and the
                            // new document's formatted code and name as the "to" value. The Code
                            // assigned above is already set at this point.
                            ltmpReportItemLogs.Add(new ReportItemLog(
                                aEnvironment: aEnvironment,
                                aModule: LogModule.Protocol,
                                aMethod: LogMethod.AddRow,
                                aType: LogType.DocumentAddedToReportItem_41,
                                aChangeFromEntity: "",
                                aChangeToEntity: lDocument.DocumentCodeAndNameFormatted,
                                aReportID: ltmpReportItem.ReportID,
                                aReportCode: ltmpReportItem.Report == null ? null : ltmpReportItem.Report.ReportCode,
                                aContext: aContext));
                            if (aUseMessageProgress)
                            {
                                MessageProgress.Step();
                            }
                        }
                        // The report item itself is stamped as modified so that the document
                        // change is also visible on the parent record.
                        ltmpReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                        ltmpReportItem.LastModifiedDate = DateTime.Now;
                        // Hands all collected log entries over in one call after the loop. The
                        // status it returns is replaced by later steps.
                        AddReportItemLogsToRoot(aEnvironment, ltmpReportItem, ltmpReportItemLogs, aContext, out aStatus);
                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }
                        // Any non-deleted document is enough to mark the item as changed. Only
                        // when none remain does the slower CheckForChangesWereMade decide.
                        if (ltmpReportItem.ActualReportItemDocuments.Any(s => !s.IsDeleted))
                        {
                            ltmpReportItem.ChangesWereMade = true;
                        }
                        else
                        {
                            // A failure of the change check rolls back and returns its own status,
                            // so no partial document insert is committed.
                            if (!CheckForChangesWereMade(aEnvironment, ltmpReportItem, aContext, out bool lTmpChangesWereMade, out aStatus))
                            {
                                RollbackTransactions(ltmpTransaction);
                                aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                                aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemAddReportItemDocuments), "Error while checking for Changes for " + ltmpReportItem.ReportAndReportItemCode + ".");
                                return false;
                            }
                            ltmpReportItem.ChangesWereMade = lTmpChangesWereMade;
                        }
                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }
                    }
                    catch (Exception lException)
                    {
                        // Any exception while preparing the entities, including from the helpers
                        // above, is reported as a basic-information failure and the transaction is
                        // rolled back.
                        RollbackTransactions(ltmpTransaction);
                        aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemAddReportItemDocuments) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Error preparing ReportItemID: " + ltmpReportItem.ReportItemID.ToString() + " for new ReportItemDocuments. ", lException);
                        return false;
                    }

                    try
                    {
                        // Writes all tracked inserts and updates inside the open transaction.
                        // Nothing is final until the commit further down.
                        aContext.SaveChanges();
                    }
                    catch (Exception lException)
                    {
                        // A failed SaveChanges rolls back and returns the generic unspecified
                        // status.
                        RollbackTransactions(ltmpTransaction);
                        aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemAddReportItemDocuments) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Could not save ReportItem " + ltmpReportItem.ReportAndReportItemCode + " - ID: " + ltmpReportItem.ReportItemID.ToString() + " ", lException);
                        return false;
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                    try
                    {
                        // Lists the codes of the newly added documents, which were generated in
                        // the loop above, for the work-log text.
                        var ltmpDocCodes = aReportItemDocuments.Select(s => s.Code).ToArray();
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit,
                            $"Adding ReportItemDocument to {ltmpReportItem.ReportItemID} - New Documents: {string.Join(", ", ltmpDocCodes)}",
                            ltmpReportItem.ReportItemID);
                    }
                    catch (Exception lException)
                    {
                        // A work-log failure only sets a status and is logged. Execution continues
                        // to the commit, and the status is then replaced by Successfull if the
                        // commit works.
                        aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemAddReportItemDocuments) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lException);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Verbose, nameof(XControllerSave) + "." + nameof(SaveReportItemAddReportItemDocuments) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Committing to GartetixX.");
                        // The commit runs after SaveChanges and the work-log write, both of which
                        // used this context inside the open transaction.
                        aContext.CommitAndDispose(ltmpTransaction);
                        aEnvironment.Log(ErrorLogLevel.Verbose, nameof(XControllerSave) + "." + nameof(SaveReportItemAddReportItemDocuments) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Committed to GartetixX");
                    }
                    catch (Exception lException)
                    {
                        // A commit failure is logged before the rollback, so the log still
                        // captures the error even if the rollback also fails.
                        aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemAddReportItemDocuments) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", lException);
                        RollbackTransactions(ltmpTransaction);
                        return false;
                    }
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
                catch (Exception lException)
                {
                    // The outer catch handles exceptions not caught by the inner blocks, such as
                    // those thrown by a progress step or a log call.
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemAddReportItemDocuments) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Error in Method.", lException);
                    RollbackTransactions(ltmpTransaction);
                    return false;
                }
                finally
                {
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Hide();
                    }
                }
            }
            // Success is reported only after the using block has ended, so the transaction has
            // been committed and disposed by then.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Applies edits coming from the protocol view to existing documents of report item
        /// aReportItemId. Each passed document is reloaded from the context by its ID. Then the
        /// caller's deletion flag and custom name are applied, its type is set to ReportItem, and
        /// modifier stamps are written. The same save, work-log and commit order as the add method
        /// follows, after which every document is refreshed again.
        /// </summary>
        public static bool SaveReportItemDocumentFromProtocollView(
            CurrentUserEnvironment aEnvironment,
            int aReportItemId,
            List<ReportItemDocument> aReportItemDocuments,
            Entities aContext,
            bool aUseMessageProgress,
            out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;
            // Collects the IDs of documents soft-deleted in this call. Both the work-log text and
            // the choice of its message depend on whether this list is empty.
            var ltmpDeletedReportItemDocumentIds = new List<int>();

            // The report item is reloaded first. On failure the progress display is hidden here,
            // because the try/finally below has not started yet.
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out ReportItem ltmpReportItem, out aStatus))
            {
                if (aUseMessageProgress)
                {
                    MessageProgress.Hide();
                }
                return false;
            }
            if (aUseMessageProgress)
            {
                MessageProgress.Step();
            }
            using (DbContextTransaction ltmpTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    try
                    {
                        var ltmpReportItemLogs = new List<ReportItemLog>();
                        // Each entry in aReportItemDocuments is used only as a carrier of an ID, a
                        // deletion flag and a custom name. The entity that is actually changed is
                        // the one returned by RefreshReportItemDocumentFromContext.
                        foreach (ReportItemDocument lGUIReportItemDocument in aReportItemDocuments)
                        {
                            // The caller's values are read before the refresh, so that what the
                            // caller set is what gets applied to the refreshed entity afterwards.
                            var ltmpCustomizedDocumentName = lGUIReportItemDocument.DocumentNameCustomized;
                            var ltmpIsDeleted = lGUIReportItemDocument.IsDeleted;
                            if (aUseMessageProgress)
                            {
                                MessageProgress.Step();
                            }
                            // If one document cannot be refreshed, the method stops with the
                            // helper's status. The finally below still hides the progress display.
                            if (!RefreshReportItemDocumentFromContext(aEnvironment, lGUIReportItemDocument.ReportItemDocumentID, aContext, out ReportItemDocument ltmpReportItemDocument, out aStatus))
                            {
                                return false;
                            }
                            if (aUseMessageProgress)
                            {
                                MessageProgress.Step();
                            }

                            // Deletion is soft. The row stays and is only flagged, with the
                            // deleting user and local time recorded, and its ID is remembered for
                            // the work log.
                            if (ltmpIsDeleted)
                            {
                                ltmpDeletedReportItemDocumentIds.Add(ltmpReportItemDocument.ReportItemDocumentID);
                                ltmpReportItemDocument.IsDeleted = true;
                                ltmpReportItemDocument.DeletedByID = aEnvironment.CurrentUserId;
                                ltmpReportItemDocument.DeletionDate = DateTime.Now;
                                if (aUseMessageProgress)
                                {
                                    MessageProgress.Step();
                                }
                                // Ensures the document's ReportItem reference is set before the
                                // log entry is built, loading it through the context when it is
                                // still null.
                                if (ltmpReportItemDocument.ReportItem == null)
                                {
                                    aContext.Entry(ltmpReportItemDocument).Reference(s => s.ReportItem).Load();
                                }
                                if (aUseMessageProgress)
                                {
                                    MessageProgress.Step();
                                }
                                // Records a DeleteRow protocol entry whose "from" value is the
                                // document's formatted code and name and whose "to" value is
                                // empty. It reuses the same log type value as the add method.
                                ltmpReportItemLogs.Add(new ReportItemLog(
                                    aEnvironment: aEnvironment,
                                    aModule: LogModule.Protocol,
                                    aMethod: LogMethod.DeleteRow,
                                    aType: LogType.DocumentAddedToReportItem_41,
                                    aChangeFromEntity: ltmpReportItemDocument.DocumentCodeAndNameFormatted,
                                    aChangeToEntity: "",
                                    aReportID: ltmpReportItem.ReportID,
                                    aReportCode: ltmpReportItem.Report == null ? null : ltmpReportItem.Report.ReportCode,
                                    aContext: aContext));
                                if (aUseMessageProgress)
                                {
                                    MessageProgress.Step();
                                }
                            }

                            // The custom name is copied only when it differs, so an unchanged name
                            // leaves that property untouched on the entity.
                            if (ltmpCustomizedDocumentName != ltmpReportItemDocument.DocumentNameCustomized)
                            {
                                ltmpReportItemDocument.DocumentNameCustomized = ltmpCustomizedDocumentName;
                            }
                            if (aUseMessageProgress)
                            {
                                MessageProgress.Step();
                            }

                            // Every processed document, deleted or not, ends up with document type
                            // ReportItem and the current user as last modifier.
                            ltmpReportItemDocument.DocumentType = DocumentType.ReportItem;
                            ltmpReportItemDocument.LastModifiedByID = aEnvironment.CurrentUserId;
                            ltmpReportItemDocument.LastModifiedDate = DateTime.Now;
                            if (aUseMessageProgress)
                            {
                                MessageProgress.Step();
                            }
                        }
                        // The parent report item is stamped once after the loop, however many
                        // documents were changed.
                        ltmpReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                        ltmpReportItem.LastModifiedDate = DateTime.Now;
                        // Log entries exist only for deletions. Name-only edits add none, so this
                        // list may be empty.
                        AddReportItemLogsToRoot(aEnvironment, ltmpReportItem, ltmpReportItemLogs, aContext, out aStatus);
                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }
                        // After deletions the item may have no live documents left. In that case
                        // CheckForChangesWereMade decides the flag instead of setting it to true.
                        if (ltmpReportItem.ActualReportItemDocuments.Any(s => !s.IsDeleted))
                        {
                            ltmpReportItem.ChangesWereMade = true;
                        }
                        else
                        {
                            // A failing change check rolls back the whole edit, including any soft
                            // deletions made above.
                            if (!CheckForChangesWereMade(aEnvironment, ltmpReportItem, aContext, out bool lTmpChangesWereMade, out aStatus))
                            {
                                RollbackTransactions(ltmpTransaction);
                                aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                                aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemDocumentFromProtocollView), "Error while checking for Changes for " + ltmpReportItem.ReportAndReportItemCode + ".");
                                return false;
                            }
                            ltmpReportItem.ChangesWereMade = lTmpChangesWereMade;
                        }
                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }
                    }
                    catch (Exception lException)
                    {
                        // Any exception from the loop or the helpers is reported as a
                        // basic-information failure, and the transaction is rolled back.
                        RollbackTransactions(ltmpTransaction);
                        aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemDocumentFromProtocollView) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Error preparing ReportItemID: " + ltmpReportItem.ReportItemID.ToString() + " for ReportItemDocuments. ", lException);
                        return false;
                    }

                    try
                    {
                        // Persists the soft deletions, name changes and stamps inside the open
                        // transaction.
                        aContext.SaveChanges();
                    }
                    catch (Exception lException)
                    {
                        RollbackTransactions(ltmpTransaction);
                        aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemDocumentFromProtocollView) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Could not save ReportItem " + ltmpReportItem.ReportAndReportItemCode + " - ID: " + ltmpReportItem.ReportItemID.ToString() + " ", lException);
                        return false;
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                    try
                    {
                        var ltmpDocCodes = aReportItemDocuments.Select(s => s.Code).ToArray();
                        // If anything was deleted, the work log lists only the deleted IDs.
                        // Otherwise it lists the codes of all passed documents as edited.
                        if (ltmpDeletedReportItemDocumentIds.Any())
                        {
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit,
                                $"Deleting Documents from {ltmpReportItem.ReportItemID} - Deleted Documents: {string.Join(", ", ltmpDeletedReportItemDocumentIds)}",
                                ltmpReportItem.ReportItemID);
                        }
                        else
                        {
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit,
                                $"Editing Documents from {ltmpReportItem.ReportItemID} - Edited Documents: {string.Join(", ", ltmpDocCodes)}",
                                ltmpReportItem.ReportItemID);
                        }

                    }
                    catch (Exception lException)
                    {
                        // A work-log failure is logged but does not block the commit. The returned
                        // status is replaced by Successfull if the commit works.
                        aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemDocumentFromProtocollView) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lException);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Verbose, nameof(XControllerSave) + "." + nameof(SaveReportItemDocumentFromProtocollView) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Committing to GartetixX.");
                        // The commit follows SaveChanges and the work-log write, both done through
                        // this context inside the transaction.
                        aContext.CommitAndDispose(ltmpTransaction);
                        aEnvironment.Log(ErrorLogLevel.Verbose, nameof(XControllerSave) + "." + nameof(SaveReportItemDocumentFromProtocollView) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Committed to GartetixX");
                    }
                    catch (Exception lException)
                    {
                        // A failed commit is logged, then rolled back, and false is returned with
                        // the commit-failure status.
                        aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemDocumentFromProtocollView) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", lException);
                        RollbackTransactions(ltmpTransaction);
                        return false;
                    }
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
                catch (Exception lException)
                {
                    // The outer catch handles anything the staged blocks did not catch and rolls
                    // the transaction back.
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(SaveReportItemDocumentFromProtocollView) + " for: " + ltmpReportItem.ReportItemID.ToString(), "Error in Method.", lException);
                    RollbackTransactions(ltmpTransaction);
                    return false;
                }
                finally
                {
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Hide();
                    }
                }
            }
            // Runs after the transaction has been committed and disposed, so the changes are
            // already stored. Each document is refreshed again from the context, and a failure
            // here returns false with that helper's status even though the save has been
            // committed.
            foreach (var lGUIReportItemDocument in aReportItemDocuments)
            {
                if (!RefreshReportItemDocumentFromContext(aEnvironment, lGUIReportItemDocument.ReportItemDocumentID, aContext, out ReportItemDocument _, out aStatus))
                {
                    return false;
                }
            }
            // Calls XControllerDelete.DeleteEntity with a null entity and immediate clean-up but
            // without saving changes. Its result is discarded, so it cannot change this method's
            // return value.
            _ = XControllerDelete.DeleteEntity(aEnvironment, null, aContext, aCleanUpImmediately: true, aUseMessageProgress: true, aSaveChangesImmediately: false);
            // The success status is set only after the post-commit refresh loop and the delete
            // call have run.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }
        #endregion XReportItemDocument

        #region XChapter
        /// <summary>
        /// Returns the Chapter with aChapterId, making sure its values come from the database. A
        /// null ID is not an error: the method returns true with a null chapter and NoErrors. An ID
        /// that is not found returns false with ChapterNotFound, and an exception returns false
        /// with FetchingItemFromDatabase.
        /// </summary>
        public static bool RefreshChapterFromContext(CurrentUserEnvironment aEnvironment, int? aChapterId, Entities aContext, out Chapter aChapter, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;
            aChapter = null;
            if (aChapterId != null)
            {
                try
                {
                    // Looks first among entities already tracked by this context. That way the
                    // existing instance is reused rather than a second copy being loaded for the
                    // same key.
                    if (aContext.ChangeTracker.Entries<Chapter>().Any(s => s.Entity.ChapterID == aChapterId))
                    {
                        aChapter = aContext.ChangeTracker.Entries<Chapter>().FirstOrDefault(s => s.Entity.ChapterID == aChapterId).Entity;
                    }
                    if (aChapter == null)
                    {
                        // An untracked chapter is queried from the database, and the query result
                        // becomes tracked by the context.
                        aChapter = aContext.Chapters.FirstOrDefault(s => s.ChapterID == aChapterId);
                    }
                    else
                    {
                        // A tracked chapter is reloaded, so its current values are replaced by the
                        // database values and any unsaved edits on it are discarded.
                        aContext.Entry(aChapter).Reload();
                    }
                    // Reached only when the query found no row. A tracked instance is never null
                    // at this point.
                    if (aChapter == null)
                    {
                        aStatus = Status_ReportItemSaving.Error_ChapterNotFound_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(RefreshChapterFromContext), "No item with ChapterID " + aChapterId + " found. ");
                        return false;
                    }
                }
                catch (Exception lException)
                {
                    // Exceptions from the tracker lookup, the query or the reload are logged with
                    // the ID and reported as a fetch error. In that case aChapter may already hold
                    // the tracked instance.
                    aStatus = Status_ReportItemSaving.Error_FetchingItemFromDatabase_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(RefreshChapterFromContext), "Error while fetching and refreshing ChapterID " + aChapterId + ". ", lException);
                    return false;
                }
            }
            return true;
        }
        #endregion XChapter
    }
}
