/*
 * Rewrites report item codes, code lengths and sorting numbers, and refreshes a single
 * InvolvedEntity from the context. The three saving methods follow one path: open a transaction on
 * the given context, change tracked entities, add ReportItemLog entries through
 * AddReportItemLogsToRoot and WorkLogger lines, call SaveChanges, and then call
 * CreateNormalizedItemData for each touched item where codes changed. After that they write the
 * work log and finish with CommitAndDispose. A failure in a change, save or normalization stage
 * usually calls RollbackTransactions and returns false, with a Status_ReportItemSaving value in
 * the out parameter. A work-log failure only sets a status and lets the commit go ahead.
 */
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Applies each (ReportItemID, new code) pair to the item's whole root chain and to the
        /// chain's child items, and rewrites the codes of attached documents to match. It logs each
        /// change and normalizes every touched item before committing. Returns false with aStatus
        /// set on failures up to the commit; a work-log failure still returns true.
        /// </summary>
        public static bool SaveReportItemCodes(CurrentUserEnvironment aEnvironment, List<Tuple<int, string>> aReportItemCodeSets, Entities aContext,
            out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;
            // Root IDs that already have a log entry in this call. Only the child loop adds to
            // this set; the chain loop only reads it.
            HashSet<int> lAlreadyHandledRootsIds = new HashSet<int>();

            using var lTransaction = aContext.Database.BeginTransaction();
            // IDs passed to CreateNormalizedItemData after the first SaveChanges. The list is not
            // deduplicated, so an item reached both as a chain member and as a child is normalized
            // more than once.
            var lCompleteChainHasToBeNormalizedIds = new List<int>();

            foreach (var itemPair in aReportItemCodeSets)
            {
                // A false return ends the method at once with the helper's status. A true return
                // with a null item skips the pair.
                if (!LoadAndRefreshReportItemFromContext(aEnvironment, itemPair.Item1, aContext, out var lReportItem, out aStatus))
                    return false;
                if (lReportItem == null)
                    continue;

                // Pairs whose code already matches are skipped, with no query and no log.
                if (lReportItem.ReportItemCode != itemPair.Item2)
                {
                    try
                    {
                        var lAllChainItems = default(List<ReportItem>);
                        try
                        {
                            // Root resolution: a root uses its own ID, and a non-root uses RootID.
                            // A non-root without RootID falls back to its own ID.
                            int lRootId = lReportItem.ReportItemID;
                            if (!lReportItem.IsRoot)
                                if (lReportItem.RootID.HasValue)
                                    lRootId = lReportItem.RootID.Value;

                            // Loads the root and every item that has it as RootID. Documents and
                            // children are loaded with them, so the loops below work on tracked
                            // entities.
                            lAllChainItems = aContext.ReportItems.Include(s => s.ReportItemDocuments).Include(s => s.ChildReportItems).Where(s => s.RootID == lRootId || s.ReportItemID == lRootId).ToList();
                            if (lAllChainItems.Any())
                                lCompleteChainHasToBeNormalizedIds.AddRange(lAllChainItems.Select(s => s.ReportItemID));
                        }
                        catch (Exception)
                        {
                            // Each inner catch only logs which stage failed and rethrows. The
                            // outer catch of the pair sets the status, rolls back and returns
                            // false.
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", "Error getting RootID and fetching Chain.", null);
                            throw;
                        }

                        // Every chain item, the root included, is set to exactly itemPair.Item2.
                        // Children get a prefix-adjusted code further down.
                        foreach (var curItem in lAllChainItems)
                        {
                            // Kept before the assignment below because the child rewrite and the
                            // log entries need the previous code.
                            string oldReportItemCode = curItem.ReportItemCode;
                            try
                            {
                                // A non-root item whose RootID is null makes the cast throw, and
                                // the outer catch turns that into a failed call.
                                if (!lAlreadyHandledRootsIds.Contains((curItem.IsRoot ? curItem.ReportItemID : (int)curItem.RootID)))
                                {
                                    List<ReportItemLog> lLogList = new List<ReportItemLog>();
                                    lLogList.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, LogMethod.Edit, LogType.Modified, oldReportItemCode, itemPair.Item2,
                                        curItem.ReportID,
                                curItem.Report?.ReportCode, aContext));
                                    // A false return ends the method with the helper's status,
                                    // without calling RollbackTransactions.
                                    if (!AddReportItemLogsToRoot(aEnvironment, curItem, lLogList, aContext, out aStatus))
                                        return false;
                                }
                                // Lines appended here are written by the single LogBulkCommit call
                                // near the end of the method.
                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Edit, $"Code changed from {oldReportItemCode} to {itemPair.Item2}.", curItem.ReportItemID);
                                curItem.ReportItemCode = itemPair.Item2;
                                curItem.LastModifiedDate = DateTime.Now;
                                curItem.LastModifiedByID = aEnvironment.CurrentUserId;
                            }
                            catch (Exception)
                            {
                                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", "Error handling ReportItemCode change.", null);
                                throw;
                            }

                            try
                            {
                                // Only documents of type ReportItem are rewritten. The new Code
                                // keeps the text before the first '.' of the first '/' segment and
                                // the last '/' segment. Example: "A.17/3" with new code "20"
                                // splits into ["A.17","3"] and ["A","17"] and becomes "A.20/3".
                                // "A.17/x/3" also becomes "A.20/3", and a code without '/' or
                                // without a '.' before it stays as it is.
                                foreach (var curReportItemDocument in curItem.ReportItemDocuments.Where(s => s.DocumentType == DocumentType.ReportItem))
                                {
                                    var lOldCode = curReportItemDocument.Code;
                                    string[] lFirstArray = curReportItemDocument.Code.Split('/');
                                    if (lFirstArray != null && lFirstArray.Length > 1)
                                    {
                                        string[] lSecondArray = lFirstArray.First().Split('.');
                                        if (lSecondArray != null && lSecondArray.Length > 1)
                                        {
                                            // Reads the code assigned above, so the document
                                            // receives the new item code.
                                            curReportItemDocument.Code = $"{lSecondArray.First()}.{curItem.ReportItemCode}/{lFirstArray.Last()}";
                                            curReportItemDocument.LastModifiedByID = aEnvironment.CurrentUserId;
                                            curReportItemDocument.LastModifiedDate = DateTime.Now;
                                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Flow, $"AttachedDocument Code changed from {lOldCode} to {curReportItemDocument.Code}.", curReportItemDocument.ReportItemDocumentID);
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", "Error handling ReportItemDocumentCode change.", null);
                                throw;
                            }

                            // Each child of a chain item gets a code derived from the parent's old
                            // code and is queued for normalization.
                            foreach (var lSubReportItem in curItem.ChildReportItems)
                            {
                                lCompleteChainHasToBeNormalizedIds.Add(lSubReportItem.ReportItemID);
                                try
                                {
                                    var lOldCode = lSubReportItem.ReportItemCode;
                                    // A child code that starts with the old code has that prefix
                                    // swapped: old "17", new "20", child "17.2" becomes "20.2".
                                    // Any other child code has every occurrence of the old code
                                    // replaced, so "A17.2" becomes "A20.2".
                                    lSubReportItem.ReportItemCode = lSubReportItem.ReportItemCode.StartsWith(oldReportItemCode, StringComparison.Ordinal)
                                        ? itemPair.Item2 + lSubReportItem.ReportItemCode.Substring(oldReportItemCode.Length)
                                        : lSubReportItem.ReportItemCode.Replace(oldReportItemCode, itemPair.Item2);
                                    lSubReportItem.LastModifiedDate = DateTime.Now;
                                    lSubReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                                    // Unlike the chain loop, this branch records the root after
                                    // logging. Later items with the same root then skip the
                                    // ReportItemLog entry but still get a work-log line.
                                    if (!lAlreadyHandledRootsIds.Contains((lSubReportItem.IsRoot ? lSubReportItem.ReportItemID : (int)lSubReportItem.RootID)))
                                    {
                                        List<ReportItemLog> lLogList = new List<ReportItemLog>();
                                        lLogList.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, LogMethod.Edit, LogType.Modified, lOldCode, lSubReportItem.ReportItemCode,
                                            lSubReportItem.ReportID,
                                    lSubReportItem.Report?.ReportCode, aContext));
                                        if (!AddReportItemLogsToRoot(aEnvironment, lSubReportItem, lLogList, aContext, out aStatus))
                                            return false;
                                        lAlreadyHandledRootsIds.Add(lSubReportItem.IsRoot ? lSubReportItem.ReportItemID : (int)lSubReportItem.RootID);
                                    }
                                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Flow, $"SubItem Code changed from {lOldCode} to {lSubReportItem.ReportItemCode}.", lSubReportItem.ReportItemID);
                                }
                                catch (Exception)
                                {
                                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", "Error handling SubReportItemCode change.", null);
                                    throw;
                                }

                                try
                                {
                                    // Child documents are not part of the eager load, so they are
                                    // queried here and materialized with ToList before they are
                                    // changed. The rewrite rule is the one used above, applied
                                    // with the child's new code.
                                    foreach (var curReportItemDocument in aContext.ReportItemDocuments.Where(i => i.ReportItemID == lSubReportItem.ReportItemID && i.DocumentType == DocumentType.ReportItem).ToList())
                                    {
                                        var lOldCode = curReportItemDocument.Code;
                                        string[] lFirstArray = curReportItemDocument.Code.Split('/');
                                        if (lFirstArray != null && lFirstArray.Length > 1)
                                        {
                                            string[] lSecondArray = lFirstArray.First().Split('.');
                                            if (lSecondArray != null && lSecondArray.Length > 1)
                                            {
                                                curReportItemDocument.Code = $"{lSecondArray.First()}.{lSubReportItem.ReportItemCode}/{lFirstArray.Last()}";
                                                curReportItemDocument.LastModifiedByID = aEnvironment.CurrentUserId;
                                                curReportItemDocument.LastModifiedDate = DateTime.Now;
                                                // Setting the state to Modified marks every property
                                                // of the document as changed, so SaveChanges writes
                                                // the whole row.
                                                aContext.Entry(curReportItemDocument).State = EntityState.Modified;
                                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Flow, $"SubItem AttachedDocument Code changed from {lOldCode} to {curReportItemDocument.Code}.", curReportItemDocument.ReportItemDocumentID);
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", "Error handling SubReportItemDocumentCode change.", null);
                                    throw;
                                }
                            }
                        }
                    }
                    catch (Exception lOuterException6)
                    {
                        // Any exception from chain loading through child documents lands here.
                        // Nothing from earlier pairs has been saved yet, and the method returns
                        // before SaveChanges.
                        aStatus = Status_ReportItemSaving.Error_FetchingItemFromDatabase_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", $"Error while setting new ReportItemCodes.", lOuterException6);
                        RollbackTransactions(lTransaction);
                        return false;
                    }
                }
            }

            try
            {
                // All code changes of all pairs are written in a single SaveChanges inside the
                // open transaction.
                aContext.SaveChanges();
            }
            catch (Exception ex)
            {
                RollbackTransactions(lTransaction);
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", $"Could not save ReportItemCodes.", ex);
                return false;
            }

            try
            {
                // Normalization runs after the first SaveChanges, so the new codes are already in
                // the database within this transaction. Its results get their own SaveChanges, and
                // a false return is turned into an exception so the catch rolls back.
                foreach (var curReportItemID in lCompleteChainHasToBeNormalizedIds)
                {
                    if (!CreateNormalizedItemData(aEnvironment, curReportItemID, aContext))
                        throw new Exception("Error while Normalizing Item");
                }
                aContext.SaveChanges();
            }
            catch (Exception ex)
            {
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", "Error while Normalizing ReportItems", ex);
                RollbackTransactions(lTransaction);
                return false;
            }

            try
            {
                // A work-log failure only sets aStatus. The transaction is still committed, and
                // the method returns true with that status.
                WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
            }
            catch (Exception ex)
            {
                aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", "Error while commit ReportItem-WorkLog.", ex);
            }
            try
            {
                aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveReportItemCodes()", "Committing to GartetixX.", null);
                aContext.CommitAndDispose(lTransaction);
                aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveReportItemCodes()", "Committed to GartetixX", null);
            }
            catch (Exception ex)
            {
                // A failed commit rolls back all changes saved through this transaction,
                // normalization included.
                aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemCodes()", "Error while commit ReportItem Transaction to GartetixX.", ex);
                RollbackTransactions(lTransaction);
                return false;
            }
            // aStatus is not reset here, so it holds whatever the last helper call or the work-log
            // stage left in it.
            return true;
        }

        /// <summary>
        /// Compares the length of the item's code (for a sub-item, the part before the first '.')
        /// with the collection's NumberOfDigitsForReportItemCode. When the code is longer, it
        /// re-pads or trims every code in the collection to that length and raises the setting.
        /// Returns true when nothing needs changing or the change commits. Returns false when the
        /// report, collection or setting is missing, or on failure.
        /// </summary>
        public static bool CheckForReportItemCodeDigitLength(CurrentUserEnvironment aEnvironment, int aReportItemId, Entities aContext,
            out bool aRefreshRequired, out Status_ReportItemSaving aStatus)
        {
            // Only the outermost catch sets lPass to false, so the lPass checks on the loading
            // steps below always pass.
            bool lPass = true;
            aRefreshRequired = false;
            aStatus = Status_ReportItemSaving.NoErrors;
            try
            {
                // When no adjustment is needed, the transaction is disposed without a commit; this
                // method writes nothing in that case.
                using var lTransaction = aContext.Database.BeginTransaction();
                try
                {
                    int lCurrentDigitCount = 0;
                    int lCurrentReportItemCodeLength = 0;
                    string lCurrentReportItemCodeRootOnly = string.Empty;
                    if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out var lReferenceReportItem, out aStatus)) 
                        return false;

                    try
                    {
                        if (lPass)
                        {
                            // Report, collection and setting are loaded one level at a time. A
                            // missing link returns false with no log entry and with aStatus as
                            // LoadAndRefreshReportItemFromContext left it.
                            aContext.Entry(lReferenceReportItem).Reference(s => s.Report).Load();
                            if (lReferenceReportItem.Report == null)
                                return false;
                        }
                        if (lPass)
                        {
                            aContext.Entry(lReferenceReportItem.Report).Reference(s => s.ReportCollection).Load();
                            if (lReferenceReportItem.Report.ReportCollection == null)
                                return false;
                        }
                        if (lPass)
                        {
                            aContext.Entry(lReferenceReportItem.Report.ReportCollection).Reference(s => s.ReportCollectionSetting).Load();
                            if (lReferenceReportItem.Report.ReportCollection.ReportCollectionSetting == null)
                                return false;
                        }
                        lCurrentDigitCount = lReferenceReportItem.Report.ReportCollection.ReportCollectionSetting.NumberOfDigitsForReportItemCode;
                        lCurrentReportItemCodeRootOnly = lReferenceReportItem.ReportItemCode;
                        lCurrentReportItemCodeLength = lCurrentReportItemCodeRootOnly.Length;
                        // A sub-item's code counts only up to the first '.', so "0017.2" gives
                        // "0017" and length 4. Other codes count in full.
                        if (lReferenceReportItem._IsSubReportItem && lCurrentReportItemCodeRootOnly.Contains('.'))
                        {
                            lCurrentReportItemCodeRootOnly = (lCurrentReportItemCodeRootOnly.Split('.').First());
                            lCurrentReportItemCodeLength = lCurrentReportItemCodeRootOnly.Length;
                        }
                    }
                    catch (Exception)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.CheckForReportItemCodeDigitLength", "Error while determining CurrentItem values.", null);
                        throw;
                    }

                    // Only growth is handled. Example: setting 3 and code "1000" give length 4 and
                    // trigger the adjustment. A setting of 4 or more changes nothing, and the
                    // method returns true.
                    if (lCurrentDigitCount < lCurrentReportItemCodeLength)
                    {
                        List<int> lCompleteChainHasToBeNormalizedIds = new List<int>();
                        try
                        {
                            // Every item of every report in the same collection is adjusted, not
                            // only items of the reference item's report.
                            List<int> lReportIds = aContext.Reports.Where(s => s.ReportCollectionID == lReferenceReportItem.Report.ReportCollectionID).Select(s => s.ReportID).ToList();
                            foreach (var lItemInCollection in aContext.ReportItems.Where(s=> lReportIds.Contains(s.ReportID)).ToList())
                            {
                                lCompleteChainHasToBeNormalizedIds.Add(lItemInCollection.ReportItemID);
                                string lTempCode = lItemInCollection.ReportItemCode;
                                string lTempSubRootOnlyCode = string.Empty;
                                int lTempLength = lTempCode.Length;
                                // Here a sub-item is recognized by ParentReportItemID, not by
                                // _IsSubReportItem. The suffix kept is '.' plus the part after the
                                // last '.', so "17.2.5" yields the root "17" and the suffix ".5".
                                if (lItemInCollection.ParentReportItemID != null && lTempCode.Contains('.'))
                                {
                                    var lSubTempArray = lTempCode.Split('.');
                                    lTempCode = lSubTempArray.First();
                                    lTempSubRootOnlyCode = "." + lSubTempArray.Last();
                                    lTempLength = lTempCode.Length;
                                }
                                // Shorter roots are left-padded with '0'. With length 4, "17"
                                // becomes "0017", "17.2" becomes "0017.2", and "17.2.5" becomes
                                // "0017.5". Codes of the target length are not reassigned.
                                if (lTempLength < lCurrentReportItemCodeLength)
                                {
                                    lTempCode = lTempCode.PadLeft(lCurrentReportItemCodeLength, '0');
                                    lItemInCollection.ReportItemCode = $"{lTempCode}{lTempSubRootOnlyCode}";
                                }
                                else if (lTempLength > lCurrentReportItemCodeLength)
                                {
                                    // Longer roots are trimmed only when every surplus leading
                                    // character is '0'. With length 4, "000123" becomes "0123",
                                    // while "100123" stays unchanged.
                                    bool lPassCheck = true;
                                    for (int i = 0; i < (lTempLength - lCurrentReportItemCodeLength); i++)
                                    {
                                        if (lTempCode[i] != '0')
                                        {
                                            lPassCheck = false;
                                            break;
                                        }
                                    }
                                    if (lPassCheck)
                                    {
                                        lTempCode = lTempCode.Substring(lTempLength - lCurrentReportItemCodeLength);
                                        lItemInCollection.ReportItemCode = $"{lTempCode}{lTempSubRootOnlyCode}";
                                    }
                                }
                            }
                            // The setting is raised only after all codes are rewritten in memory.
                            // aRefreshRequired tells the caller that any item in the collection
                            // may have a new code.
                            lReferenceReportItem.Report.ReportCollection.ReportCollectionSetting.NumberOfDigitsForReportItemCode = lCurrentReportItemCodeLength;
                            aRefreshRequired = true;
                        }
                        catch (Exception)
                        {
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.CheckForReportItemCodeDigitLength", "Error while adjusting codes of collection values.", null);
                            throw;
                        }
                        
                        try
                        {
                            // Codes and the new setting are saved before normalization, so the new
                            // codes are already in the database within this transaction when it
                            // runs.
                            aContext.SaveChanges();
                        }
                        catch (Exception lOuterException)
                        {
                            RollbackTransactions(lTransaction);
                            aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.CheckForReportItemCodeDigitLength()", $"Could not save ReportItemCodes.", lOuterException);
                            return false;
                        }

                        try
                        {
                            // Every item of the collection is normalized again, including those
                            // whose code did not change.
                            foreach (var curReportItemID in lCompleteChainHasToBeNormalizedIds)
                            {
                                if (!CreateNormalizedItemData(aEnvironment, curReportItemID, aContext))
                                    throw new Exception("Error while Normalizing Item");
                            }
                            aContext.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.CheckForReportItemCodeDigitLength()", "Error while Normalizing ReportItems", ex);
                            RollbackTransactions(lTransaction);
                            return false;
                        }
                        
                        try
                        {
                            // A work-log failure sets aStatus but does not stop the commit. The
                            // end of the method then replaces that status with
                            // Success_RefreshAllItemsInCollection.
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Collection, WorkLogMethod.Edit, $"ReportItemCodes adjusted Codes from {lCurrentDigitCount} to {lCurrentReportItemCodeLength} Digits by new ReportItemID {aReportItemId} in ReportCollectionID { lReferenceReportItem.Report.ReportCollectionID}");
                        }
                        catch (Exception ex)
                        {
                            aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.CheckForReportItemCodeDigitLength()", "Error while commit ReportItem-WorkLog.", ex);
                        }

                        try
                        {
                            aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.CheckForReportItemCodeDigitLength()", "Committing to GartetixX.", null);
                            aContext.CommitAndDispose(lTransaction);
                            aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.CheckForReportItemCodeDigitLength()", "Committed to GartetixX", null);
                        }
                        catch (Exception ex)
                        {
                            aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.CheckForReportItemCodeDigitLength()", "Error while commit ReportItem Transaction to GartetixX.", ex);
                            RollbackTransactions(lTransaction);
                            return false;
                        }
                    } 
                }
                catch (Exception)
                {
                    // Exceptions rethrown by the inner stages are rolled back here and thrown
                    // again. The outer catch turns them into a false return.
                    RollbackTransactions(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.CheckForReportItemCodeDigitLength", "Error during transaction phase.", null);
                    throw;
                }
            }
            catch (Exception lOuterException)
            {
                // Also catches a failing BeginTransaction. This is the only place lPass becomes
                // false, so the method returns false instead of throwing.
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.CheckForReportItemCodeDigitLength", $"Error while check and adjust of ReportItemCodes for ReportItemId: " + aReportItemId.ToString(), lOuterException);
                lPass = false;
            }
            // The refresh status is set only when the adjustment ran and no exception reached the
            // outer catch. It overwrites any work-log error status.
            if (aRefreshRequired & lPass)
                aStatus = Status_ReportItemSaving.Success_RefreshAllItemsInCollection;

            return lPass;
        }

        /// <summary>
        /// Sets the sorting number for each (ReportItemID, SortingNumber) pair, logging changed
        /// values to the item's root. It then saves, writes one work-log entry for the batch and
        /// commits. IDs that are not found are skipped without notice.
        /// </summary>
        public static bool SaveReportItemSorting(CurrentUserEnvironment aEnvironment, List<Tuple<int, int>> aItemSortingList, Entities aContext,
            out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;
            // Holds the ReportID of the last item whose number changed. It stays 0 when nothing
            // changed, which suppresses the work-log entry below.
            int lReportID = 0;
            using var lTransaction = aContext.Database.BeginTransaction();
            try
            {
                foreach(var lItemSorting in aItemSortingList)
                {
                    // Each pair runs its own query, with Report included so the log gets its
                    // ReportCode.
                    var curReportItem = aContext.ReportItems.Include(s => s.Report).FirstOrDefault(s => s.ReportItemID == lItemSorting.Item1);
                    if(curReportItem != null)
                    {
                        if (curReportItem.SortingNumber != lItemSorting.Item2)
                        {
                            var lLog = new ReportItemLog(aEnvironment, LogModule.ReportItem, LogMethod.Refresh, LogType.SortingNumber, curReportItem.SortingNumber.ToString(),
                                lItemSorting.Item2.ToString(), curReportItem.ReportID, curReportItem.Report?.ReportCode, aContext);
                            // The return value is ignored, so a failed log attachment does not
                            // stop the update. The helper's aStatus is replaced at the end on
                            // success.
                            AddReportItemLogsToRoot(aEnvironment, curReportItem, new List<ReportItemLog>() { lLog }, aContext, out aStatus);
                            curReportItem.SortingNumber = lItemSorting.Item2;
                            lReportID = curReportItem.ReportID;
                        }
                    }
                  
                }
            }
            catch (Exception lOuterException)
            {
                RollbackTransactions(lTransaction);
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemSorting", $"Error setting new SortingNumbers for Items with ID: " + string.Join(",", aItemSortingList.Select(s => s.Item1)) + ".", lOuterException);
                return false;
            }

            try
            {
                aContext.SaveChanges();
            }
            catch (Exception lOuterException)
            {
                RollbackTransactions(lTransaction);
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemSorting", "Could not save new SortingNumbers", lOuterException);
                return false;
            }

            try
            {
                // The entry lists every requested pair, including unchanged and missing IDs, and
                // is logged against the report of the last changed item only.
                if (aItemSortingList.Any() && lReportID > 0)
                {
                    StringBuilder lBuilder = new StringBuilder();
                    foreach(var lItem in aItemSortingList)
                    {
                        // Example: pairs (5, 10) and (7, 20) produce " ID: 5 SN: 10 | ID: 7 SN: 20
                        // |".
                        lBuilder.Append($" ID: {lItem.Item1} SN: {lItem.Item2} |");
                    }
                    
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, $"Updating SortingNumbers for Items: {lBuilder}", lReportID);
                }
            }
            catch (Exception lOuterException)
            {
                aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemSorting", "Error while committin Logs.", lOuterException);
            }
            try
            {
                aContext.CommitAndDispose(lTransaction);
            }
            catch (Exception lOuterException)
            {
                aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemSorting", "Error while commit ReportItem Transaction to GartetixX.", lOuterException);
                RollbackTransactions(lTransaction);
                return false;
            }

            // Overwrites any earlier status, including Error_SavingWorkLog_ToPhenix after a
            // work-log failure.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Returns the InvolvedEntity with the given ID. An instance the context already tracks is
        /// reused and reloaded from the database; otherwise the entity is queried. Returns false
        /// with Error_InvolvedNotFound_ToPhenix when no row exists, or with
        /// Error_FetchingInvolvedFromDatabase_ToPhenix on an exception.
        /// </summary>
        public static bool RefreshInvolvedFromContext(CurrentUserEnvironment aEnvironment, int aInvolvedId, Entities aContext,
            out InvolvedEntity aInvolved, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;
            aInvolved = null;
            try
            {
                // The tracked instance is kept so other references to it see the refreshed values.
                // Reload overwrites its properties with database values and discards unsaved
                // changes to it.
                if (aContext.ChangeTracker.Entries<InvolvedEntity>().Any(s => s.Entity.InvolvedEntityID == aInvolvedId))
                    aInvolved = (aContext.ChangeTracker.Entries<InvolvedEntity>().FirstOrDefault(s => s.Entity.InvolvedEntityID == aInvolvedId)).Entity;
                if (aInvolved == null)
                    aInvolved = aContext.InvolvedEntities.FirstOrDefault(s => s.InvolvedEntityID == aInvolvedId);
                else
                    aContext.Entry(aInvolved).Reload();
                if (aInvolved == null)
                {
                    aStatus = Status_ReportItemSaving.Error_InvolvedNotFound_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshInvolvedFromContext", $"No item with InvolvedEntityID {aInvolvedId} found. ");
                    return false;
                }
            }
            catch (Exception ex)
            {
                aStatus = Status_ReportItemSaving.Error_FetchingInvolvedFromDatabase_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshInvolvedFromContext", $"Error while fetching and refreshing InvolvedEntityID {aInvolvedId}. ", ex);
                return false;
            }

            return true;
        }
    }
}
