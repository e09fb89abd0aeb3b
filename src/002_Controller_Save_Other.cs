/*
 * Runs the database writes for report-item chapters and participant mailing items. Each method
 * takes a caller-supplied Entities context and reports its outcome through a bool return plus a
 * status out parameter. The chapter and both sorting methods open a transaction on that context,
 * stage entity changes, call SaveChanges, append work-log entries and finally call
 * CommitAndDispose. An exception while loading, preparing or first saving calls
 * RollbackTransactions and yields false, while a work-log failure is only logged and the commit
 * still runs. AddAllInvolvedFromReportToParticipants opens no transaction itself and hands any new
 * employees to SaveParticipantMailingItemForProtocollView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Gartetix.GartetixX.Log;
using System.Data.SqlClient;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Partial class handling everything that changes the or adds to the database.
    /// In addition sets the ChangedByUser and ChangedDate fields.
    /// </summary>
    public static partial class XControllerSave
    {
        /// <summary>
        /// Saves the Chapter of a ReportItem.
        /// </summary>
        /// <param name="aEnvironment"></param>
        /// <param name="aReportItemId"></param>
        /// <param name="aChapterId"></param>
        /// <param name="aStatus"></param>
        /// <returns></returns>
        public static bool SaveReportItemChapter(CurrentUserEnvironment aEnvironment, int aReportItemId, int? aChapterId, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            // A chapter id of 0 is handled exactly like null, so aChapterId = 0 writes ChapterID =
            // null and Chapter = null on every item and skips the chapter lookup below.
            if (aChapterId != null && aChapterId.Value == 0)
                aChapterId = null;


            // aStatus is an out parameter and must be assigned before any return path; it stays
            // NoErrors until a stage sets an error code, and becomes Successfull only after the
            // commit.
            aStatus = Status_ReportItemSaving.NoErrors;
            // Collects the whole family of items (the parent and all of its direct children); the
            // preparation loop and the work-log loop further down both iterate this same list.
            List<ReportItem> lReportItems = new List<ReportItem>();
            Chapter lNewChapter = null;
            // Every SaveChanges in this method runs inside this transaction, so none of the
            // chapter or normalization writes become permanent until CommitAndDispose is reached.
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // FirstOrDefault yields null for an unknown id, which leads to the else branch
                    // that rolls back and reports a loading error.
                    ReportItem lCurrentReportItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == aReportItemId);
                    if(lCurrentReportItem != null)
                    {
                        ReportItem lReportItemParent = null;
                        // The chapter is applied to the whole family, not just the given item: for
                        // a sub item 12 whose parent is 10, item 10 and every child of 10
                        // (including 12) are updated; a top-level item is its own parent.
                        if (lCurrentReportItem._IsSubReportItem)
                        {
                            lReportItemParent = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == lCurrentReportItem.ParentReportItemID);
                        }
                        else
                        {
                            lReportItemParent = lCurrentReportItem;
                        }

                        // Loads every direct child of the parent; the parent itself is appended
                        // afterwards, so it is the last element in the list.
                        lReportItems = aContext.ReportItems.Where(s => s.ParentReportItemID != null && s.ParentReportItemID == lReportItemParent.ReportItemID).ToList();
                        lReportItems.Add(lReportItemParent);

                        // Each item is refreshed through RefreshReportItemFromContext before it is
                        // modified; a false result ends the method immediately with the status
                        // that call put into aStatus.
                        foreach(var item in lReportItems)
                        {
                            if (!RefreshReportItemFromContext(aEnvironment, item, aContext, out aStatus))
                                return false;
                        }

                        // The chapter entity is only resolved when an id remains after the zero
                        // check; otherwise lNewChapter stays null and the items lose their
                        // chapter.
                        if (aChapterId != null && !RefreshChapterFromContext(aEnvironment, aChapterId, aContext, out lNewChapter, out aStatus))
                            return false;
                    }
                    else
                    {
                        // An unknown aReportItemId counts as a loading failure, so it gets the
                        // same status and log text as an exception in this stage.
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_PreparingChapterAndLoadingItems_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemChapter", string.Format("Error while loading Chapter {0} or Chain/Child-Items for ReportItemId {1}.",
                            aChapterId != null ? aChapterId.ToString() : "NULL", aReportItemId));
                        return false;
                    }
                }
                catch(Exception aEx)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_PreparingChapterAndLoadingItems_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemChapter", string.Format("Error while loading Chapter {0} or Chain/Child-Items for ReportItemId {1}.",
                        aChapterId != null ? aChapterId.ToString() : "NULL", aReportItemId), aEx);
                    return false;
                }
                // Ids are collected here because the normalization step after the first
                // SaveChanges works from ids rather than from the entity list.
                List<int> lReportItemIds = new List<int>();
                try
                {
                    foreach (var item in lReportItems)
                    {
                        if(item != null)
                        {
                            lReportItemIds.Add(item.ReportItemID);
                            bool lChangesWhereMade = false;
                            // The change check runs before the new chapter is assigned, so it sees
                            // the item as refreshed from the context rather than the pending
                            // chapter change.
                            if (!CheckForChangesWereMade(aEnvironment, item, aContext, out lChangesWhereMade, out aStatus))
                            {
                                RollbackTransactions(lTransaction);
                                // The status reported by the check is overwritten with this fixed
                                // error code, so callers see the same code whatever the check
                                // itself reported.
                                aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemChapter", string.Format("Error while checking for Changes for {0}.", item.ReportAndReportItemCode));
                                return false;
                            }

                            item.ChangesWereMade = lChangesWhereMade;
                            // Navigation property and foreign key are set together to the same
                            // chapter, or both to null, so the context records one consistent
                            // change.
                            item.Chapter = lNewChapter;
                            item.ChapterID = aChapterId;
                            item.LastModifiedByID = aEnvironment.CurrentUserId;
                            // Uses local server time, as DateTime.Now returns the machine's local
                            // clock and not UTC.
                            item.LastModifiedDate = DateTime.Now;
                        }
                    }
                }
                catch (Exception aEx)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemChapter for: " + aReportItemId.ToString(), string.Format("Error preparing ReportItemID: {0}. ", aReportItemId), aEx);
                    return false;
                }

                //save ReportItem
                try
                {
                    // Flushes the chapter changes inside the open transaction before
                    // normalization, which is handed only the item ids and the same context.
                    aContext.SaveChanges();
                }
                catch (Exception aEx)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemChapter for: " + aReportItemId.ToString(), string.Format("Could not save new Chapter for ReportItemID: {0} - ChapterID: {1} ",
                        aReportItemId, aChapterId != null ? aChapterId.ToString() : "NULL"), aEx);
                    return false;
                }

                try
                {
                    // One normalization call per collected id; a false result is turned into an
                    // exception so that both failure kinds reach the same catch block and status.
                    foreach (var lReportItemId in lReportItemIds)
                    {
                        if (!CreateNormalizedItemData(aEnvironment, lReportItemId, aContext))
                        {
                            throw new Exception("Error while Normalizing Item");
                        }
                    }

                    // A second SaveChanges persists whatever the normalization calls staged on the
                    // context, still inside the same transaction.
                    aContext.SaveChanges();
                }
                catch (Exception aEx)
                {
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemChapter for: " + aReportItemId.ToString(), "Error while Normalizing ReportItem", aEx);
                    return false;
                }

                try
                {
                    // One work-log entry per family member records the new chapter id, or "NULL"
                    // when the chapter was cleared; the entries are appended first and then
                    // written together by a single LogBulkCommit.
                    foreach (var item in lReportItems)
                    {
                        //LogTime with WorkLogger
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Modified, string.Format("Updating ReportItem-Chapter to {0}", item.ChapterID != null ? item.ChapterID.Value.ToString() : "NULL"), item.ReportItemID);
                    }
                    WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                }
                catch (Exception aEx)
                {
                    // A work-log failure is logged but does not return, so the transaction commit
                    // below still runs.
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemChapter for: " + aReportItemId.ToString(), "Error while commit ReportItem-WorkLog.", aEx);
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveReportItemChapter for: " + aReportItemId.ToString(), "Committing to GartetixX.");
                    // The commit comes last, after both SaveChanges calls and the work log; if it
                    // throws, the transaction is rolled back and false is returned.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveReportItemChapter for: " + aReportItemId.ToString(), "Committed to GartetixX");
                }
                catch (Exception aEx)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportItemChapter for: " + aReportItemId.ToString(), "Error while commit ReportItem Transaction to GartetixX.", aEx);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            // Reached only after the commit succeeded.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        #region Participant

        /// <summary>
        /// Fetches the Participant with the participantId and sets them to the feeded out variable. Alway refreshes the result from the GartetixX database.   
        /// </summary>
        /// <param name="aEnvironment"></param>
        /// <param name="aParticipantId"></param>
        /// <param name="aContext"></param>
        /// <param name="aParticipant"></param>
        /// <param name="aStatus"></param>
        /// <returns></returns>
        public static bool RefreshParticipantFromContext(CurrentUserEnvironment aEnvironment, int aParticipantId, Entities aContext, out ParticipantMailingItem aParticipant, out Status_ParticipantSaving aStatus)
        {
            // Both out values are set first so every return path, including the catch, leaves them
            // defined; aParticipant stays null on failure.
            aStatus = Status_ParticipantSaving.NoErrors;
            aParticipant = null;

            try
            {
                //get ParticipantMailingItemto work With
                if(aContext.ChangeTracker.Entries<ParticipantMailingItem>().Any(s => s.Entity.ParticipantMailingItemID == aParticipantId))
                {
                    // Any above guarantees a match, so FirstOrDefault cannot return null here and
                    // reading Entity is safe.
                    aParticipant = aContext.ChangeTracker.Entries<ParticipantMailingItem>().FirstOrDefault(s => s.Entity.ParticipantMailingItemID == aParticipantId).Entity;
                }

                if (aParticipant == null)
                {
                    // Queried only when no tracked instance exists; a freshly loaded entity
                    // already carries database values and therefore needs no reload.
                    aParticipant = aContext.ParticipantMailingItems.FirstOrDefault(s => s.ParticipantMailingItemID == aParticipantId);
                }
                else
                {
                    // Reload overwrites the tracked entity's property values with the current
                    // database row, so any unsaved edits on that instance are discarded.
                    aContext.Entry(aParticipant).Reload();
                }

                // Null here means the id was neither tracked nor present in the database.
                if (aParticipant == null)
                {
                    aStatus = Status_ParticipantSaving.Error_ParticipantNotFound_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.LoadAndRefreshParticipantFromContext", string.Format("No ParticipantMailingItem with ParticipantID {0} found. ", aParticipantId));
                    return false;
                }
            }
            catch (Exception aEx)
            {
                aStatus = Status_ParticipantSaving.Error_FetchingParticipantFromDatabase_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.LoadAndRefreshParticipantFromContext", string.Format("Error while fetching and refreshing ParticipantID {0}. ", aParticipantId), aEx);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds all INvolved persons to the report report list
        /// </summary>
        /// <param name="aEnvironment"></param>
        /// <param name="aReportId"></param>
        /// <param name="aContext"></param>
        /// <param name="aStatus"></param>
        /// <returns></returns>
        public static bool AddAllInvolvedFromReportToParticipants(CurrentUserEnvironment aEnvironment, int aReportId, Entities aContext, out Status_ParticipantSaving aStatus)
        {
            bool lSavingSeccessfull = true;
            aStatus = Status_ParticipantSaving.NoErrors;

            try
            {
                // Existing participants of the report are loaded so that employees who already
                // have a mailing item are not added twice.
                var lParticipants = aContext.ParticipantMailingItems.Where(s => s.ReportID == aReportId).ToList();
                // Involved entities are gathered across all report items of the report, keeping
                // only those linked to an employee record.
                var lInvolved = aContext.InvolvedEntities.Where(s => s.ReportItem.ReportID == aReportId && s.EmployeeProjectDataID != null).ToList();

                //get employee for whom a participant already exists
                List<int> lParticipantEmployeeIds = new List<int>();
                if(lParticipants.Any())
                {
                    // Employee ids that already have a participant row; the list stays empty when
                    // the report has no participants yet.
                    lParticipantEmployeeIds = lParticipants.Select(s => s.EmployeeProjectDataID).ToList();
                }


                //get EmployeeProjectDataID for InvolvedEntities
                List<EmployeeProjectData> lNewParticipantEmployee = new List<EmployeeProjectData>();
                if (lInvolved.Any())
                {
                    List<int> lEmployeeIdsToAdd = new List<int>();
                    // Removes employees that are already participants and collapses duplicates:
                    // involved employee ids [5, 7, 7, 9] with existing participant [7] give [5,
                    // 9]. The cast cannot fail because null ids are filtered first.
                    lEmployeeIdsToAdd = (from s in lInvolved
                                         where s.EmployeeProjectDataID != null && !lParticipantEmployeeIds.Contains((int)s.EmployeeProjectDataID)
                                         select (int)s.EmployeeProjectDataID).Distinct().ToList();

                    // Loads the employee records for the new ids with Contains, so a single query
                    // fetches all of them.
                    lNewParticipantEmployee = aContext.EmployeeProjectData.Where(s => lEmployeeIdsToAdd.Contains(s.EmployeeProjectDataID)).ToList();
                }

                //add new ones
                if(lNewParticipantEmployee.Any())
                {
                    // The save call runs only when there is something to add, and its bool and
                    // status become this method's result unchanged.
                    lSavingSeccessfull = SaveParticipantMailingItemForProtocollView(aEnvironment, aReportId, lNewParticipantEmployee, aContext, out aStatus);
                }
            }
            catch(Exception aEx)
            {
                // A status already set by the save call is kept as the more specific reason; only
                // an untouched NoErrors is replaced by the unspecified error.
                aStatus = (aStatus == Status_ParticipantSaving.NoErrors) ? Status_ParticipantSaving.Error_Unspecified_ToPhenix : aStatus;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.AddAllInvolvedFromReportToParticipants", string.Format("Error while adding Invovled as Participants to ReportID {0}. ", aReportId), aEx);
                lSavingSeccessfull = false;
            }

            return lSavingSeccessfull;
        }
       
        /// <summary>
        /// Sets new SortingNumbers for OPCA Protocol of the given banch
        /// </summary>
        /// <param name="aEnvironment"></param>
        /// <param name="aReportId"></param>
        /// <param name="aType"></param>
        /// <param name="aContext"></param>
        /// <param name="aStatus"></param>
        /// <returns></returns>
        public static bool SetParticipantSortingBySortingType(CurrentUserEnvironment aEnvironment, int aReportId, ParticipantSortingType aType, Entities aContext, out Status_ParticipantSaving aStatus)
        {
            bool lSavingSeccessfull = true;
            aStatus = Status_ParticipantSaving.NoErrors;

            // The sorting numbers, the SaveChanges and the work log all run inside this
            // transaction, and nothing is kept until CommitAndDispose succeeds.
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // The inner catch records a specific status and rethrows, and the outer catch
                    // keeps that status because it no longer equals NoErrors.
                    try
                    {
                        //get Participants
                        List<ParticipantMailingItem> lProtocollParticipants = aContext.ParticipantMailingItems.Include(s => s.EmployeeProjectData).Where(s => s.ReportID == aReportId).ToList();

                        if (lProtocollParticipants.Any())
                        {
                            // Numbering starts at 0 and i is incremented once per participant,
                            // giving a gap-free sequence in the alphabetical and employee
                            // orderings.
                            int i = 0;
                            //set new SortingNumbers according to Type
                            switch (aType)
                            {
                                // Alphabetical and AlphabeticalAsc behave the same: short names B,
                                // A, C get A = 0, B = 1, C = 2. Enum values without a case change
                                // nothing, but are still saved and logged.
                                case ParticipantSortingType.Alphabetical:
                                case ParticipantSortingType.AlphabeticalAsc:
                                    foreach (var lParticipant in lProtocollParticipants.OrderBy(s => s.ParticipantShortName))
                                    {
                                        lParticipant.SortingNumber = i;
                                        lParticipant.LastModifiedByID = aEnvironment.CurrentUserId;
                                        lParticipant.LastModifiedDate = DateTime.Now;
                                        i++;
                                    }
                                    break;
                                
                                // Reverse order of the short names: B, A, C get C = 0, B = 1, A =
                                // 2.
                                case ParticipantSortingType.AlphabeticalDesc:
                                    foreach (var lParticipant in lProtocollParticipants.OrderByDescending(s => s.ParticipantShortName))
                                    {
                                        lParticipant.SortingNumber = i;
                                        lParticipant.LastModifiedByID = aEnvironment.CurrentUserId;
                                        lParticipant.LastModifiedDate = DateTime.Now;
                                        i++;
                                    }
                                    break;

                                // Orders by the employee record's own SortingNumber, with
                                // EmployeeShort breaking ties between employees that share a
                                // number.
                                case ParticipantSortingType.ByEmployees:
                                    foreach (var lParticipant in lProtocollParticipants.OrderBy(s => s.EmployeeProjectData.SortingNumber).ThenBy(s => s.EmployeeProjectData.EmployeeShort))
                                    {
                                        lParticipant.SortingNumber = i;
                                        lParticipant.LastModifiedByID = aEnvironment.CurrentUserId;
                                        lParticipant.LastModifiedDate = DateTime.Now;
                                        i++;
                                    }
                                    break;

                                case ParticipantSortingType.ByLastReport:
                                    // Copies the numbering from the predecessor report; a missing
                                    // report, a root report or one without a predecessor leaves
                                    // every number unchanged.
                                    Report lReport = aContext.Reports.FirstOrDefault(s => s.ReportID == aReportId);

                                    if (lReport != null && !lReport.IsRoot)
                                    {
                                        if (lReport.PredecessorID != null)
                                        {
                                            List<ParticipantMailingItem> lProtokollParticipantsOfPredecessor = aContext.ParticipantMailingItems.Include(s => s.EmployeeProjectData).Where(s => s.ReportID == lReport.PredecessorID.Value).ToList();

                                            List<ParticipantMailingItem> lNewParticipantList = new List<ParticipantMailingItem>();
                                            foreach (var lParticipant in lProtocollParticipants)
                                            {
                                                // Participants are matched to the predecessor's
                                                // participants through EmployeeProjectDataID, not
                                                // through the mailing item id.
                                                var lParticipantOfPredecessor = lProtokollParticipantsOfPredecessor.FirstOrDefault(s => s.EmployeeProjectDataID == lParticipant.EmployeeProjectDataID);
                                                if (lParticipantOfPredecessor != null)
                                                {
                                                    lParticipant.SortingNumber = lParticipantOfPredecessor.SortingNumber;
                                                    // i tracks the highest copied number so that
                                                    // participants not found in the predecessor can be
                                                    // placed after all of the copied ones.
                                                    if (i < lParticipant.SortingNumber)
                                                    {
                                                        i = lParticipant.SortingNumber;
                                                    }

                                                    lParticipant.LastModifiedByID = aEnvironment.CurrentUserId;
                                                    lParticipant.LastModifiedDate = DateTime.Now;
                                                }
                                                else
                                                {
                                                    lNewParticipantList.Add(lParticipant);
                                                }
                                            }

                                            //set Sorting for new Participants
                                            if (lNewParticipantList.Any())
                                            {
                                                // New participants continue after the highest copied
                                                // number in alphabetical order: copied numbers 0, 3,
                                                // 1 leave i = 3, so new X and Y get 4 and 5. If
                                                // nothing matched, i is still 0 and the new ones
                                                // start at 1.
                                                i++;
                                                foreach (var lParticipant in lNewParticipantList.OrderBy(s => s.ParticipantShortName))
                                                {
                                                    lParticipant.SortingNumber = i;
                                                    lParticipant.LastModifiedByID = aEnvironment.CurrentUserId;
                                                    lParticipant.LastModifiedDate = DateTime.Now;
                                                    i++;
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    catch(Exception)
                    {
                        // Sets the specific status, then rethrows so the outer catch rolls back
                        // and returns false.
                        aStatus = Status_ParticipantSaving.Error_SettingNewSortingNumbers_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingBySortingType", "Error setting new SortingNumbers.");
                        throw;
                    }

                    //save ParticipantMailingItem
                    try
                    {
                        // Persists the new numbers and modification fields inside the open
                        // transaction.
                        aContext.SaveChanges();
                    }
                    catch (Exception aEx)
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ParticipantSaving.Error_Unspecified_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingBySortingType", string.Format("Could not save SortingNumbers for ReportID: {0} Type {1}.",
                            aReportId, aType), aEx);
                        return false;
                    }

                    //LogTime with WorkLogger
                    try
                    {
                        // A work-log failure is logged and sets its status, but the commit below
                        // still runs, so the method can return true together with the work-log
                        // error status.
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Participant, WorkLogMethod.Edit, string.Format("Setting Participant of ReportID {0} to SortingType {1}", aReportId, aType), aReportId, true);
                    }
                    catch (Exception aEx)
                    {
                        aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingBySortingType", "Error while commit Participant-WorkLog.", aEx);
                    }

                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SetParticipantSortingBySortingType", "Committing to GartetixX.");
                        // The commit comes last; if it throws, the transaction is rolled back and
                        // false is returned.
                        aContext.CommitAndDispose(lTransaction);
                        aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SetParticipantSortingBySortingType", "Committed to GartetixX");
                    }
                    catch (Exception aEx)
                    {
                        aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingBySortingType", "Error while commit ParticipantMailingItem Transaction to GartetixX.", aEx);
                        RollbackTransactions(lTransaction);
                        return false;
                    }
                }
                catch (Exception aEx)
                {
                    // Handles exceptions rethrown from the sorting step or raised anywhere else in
                    // the block, rolling back and keeping any specific status that was already
                    // set.
                    RollbackTransactions(lTransaction);
                    aStatus = (aStatus == Status_ParticipantSaving.NoErrors) ? Status_ParticipantSaving.Error_Unspecified_ToPhenix : aStatus;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingBySortingType", string.Format("Error while setting new SortingNumbers for Participants of ReportID: {0} to Type {1}. ",
                        aReportId, aType), aEx);
                    lSavingSeccessfull = false;
                }

            }
            return lSavingSeccessfull;
        }

        /// <summary>
        /// Sets new SortingNumbers or OPCA Protocol of the given banch
        /// </summary>
        /// <param name="aEnvironment"></param>
        /// <param name="aIdsAndSortingNumbers"></param>
        /// <param name="aContext"></param>
        /// <param name="aStatus"></param>
        /// <returns></returns>
        public static bool SetParticipantSortingByIDAndSortingNumber(CurrentUserEnvironment aEnvironment, List<Tuple<int, int>> aIdsAndSortingNumbers, Entities aContext, out Status_ParticipantSaving aStatus)
        {
            bool lSavingSeccessfull = true;
            aStatus = Status_ParticipantSaving.NoErrors;

            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    try
                    {
                        // Item1 is the participant mailing item id and Item2 its new sorting
                        // number. Unknown ids are skipped, each pair costs one query, and for a
                        // repeated id the last pair wins. An empty list saves nothing but still
                        // commits.
                        foreach(var lIdAndSortingNumber in aIdsAndSortingNumbers)
                        {
                            var lParticipant = aContext.ParticipantMailingItems.FirstOrDefault(s => s.ParticipantMailingItemID == lIdAndSortingNumber.Item1);
                            if(lParticipant != null)
                            {
                                lParticipant.SortingNumber = lIdAndSortingNumber.Item2;
                            }
                        }                            
                    }
                    catch (Exception)
                    {
                        aStatus = Status_ParticipantSaving.Error_SettingNewSortingNumbers_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingByIDAndSortingNumber", "Error setting new SortingNumbers for Participants.");
                        throw;
                    }

                    //save ParticipantMailingItem
                    try
                    {
                        // Persists all assigned numbers at once inside the open transaction.
                        aContext.SaveChanges();
                    }
                    catch (Exception aEx)
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ParticipantSaving.Error_Unspecified_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingByIDAndSortingNumber", "Could not save SortingNumbers for Participants", aEx);
                        return false;
                    }

                    //LogTime with WorkLogger
                    try
                    {
                        // Each pair is appended and committed on its own, and entries are written
                        // for every pair in the input, including ids that were skipped above.
                        foreach (var lIdAndSortingNumber in aIdsAndSortingNumbers)
                        {
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.Participant, WorkLogMethod.Edit, string.Format("Setting Participant SortingNumber to {0}", lIdAndSortingNumber.Item2), lIdAndSortingNumber.Item1);
                            WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                        }
                    }
                    catch (Exception aEx)
                    {
                        aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingByIDAndSortingNumber", "Error while commit Participant-WorkLog.", aEx);
                        // After a work-log failure, pending work-log entries are cleared and the
                        // commit below still proceeds.
                        WorkLogger.Instance.ClearWorkLogEntries();
                    }

                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SetParticipantSortingByIDAndSortingNumber", "Committing to GartetixX.");
                        // Commits only after the numbers were saved; if the commit throws, the
                        // transaction is rolled back and false is returned.
                        aContext.CommitAndDispose(lTransaction);
                        aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SetParticipantSortingByIDAndSortingNumber", "Committed to GartetixX");
                    }
                    catch (Exception aEx)
                    {
                        aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingByIDAndSortingNumber", "Error while commit ParticipantMailingItem Transaction to GartetixX.", aEx);
                        RollbackTransactions(lTransaction);
                        return false;
                    }
                }
                catch (Exception aEx)
                {
                    // Catches the exception rethrown from the assignment loop, rolls back and
                    // keeps its specific status rather than replacing it with the unspecified
                    // error.
                    RollbackTransactions(lTransaction);
                    aStatus = (aStatus == Status_ParticipantSaving.NoErrors) ? Status_ParticipantSaving.Error_Unspecified_ToPhenix : aStatus;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetParticipantSortingByIDAndSortingNumber", "Error while setting new ParticipantList.", aEx);
                    lSavingSeccessfull = false;
                }                
            }
            return lSavingSeccessfull;
        }

        #endregion 

    }
}
