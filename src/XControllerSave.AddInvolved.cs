/*
 * Adds new involved links to a report item within one database transaction. Each employee-project
 * entry and each employee-project group becomes a new InvolvedEntity, unless the item already
 * links that ID. A group request with no positive ID is resolved to the report's "all
 * participants" group or the project's "all employee project data" group, and that group is
 * created and saved on the spot if it is missing. After gathering log entries and refreshing the
 * change flag, the method saves, rebuilds normalized item data, writes work-log entries and
 * commits the transaction. A failure in any stage except the work log rolls back and returns
 * false.
 */
using System.Data.Entity;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data;

public static partial class XControllerSave
{
    #region AddInvolvedAndAddDefaultResultToReportItem

    /// <summary>
    /// Either list may be null and is then skipped. A work-log failure does not stop the method, so
    /// if the commit then succeeds, aStatus still ends as Successfull.
    /// </summary>
    public static bool AddInvolvedToReportItem(CurrentUserEnvironment aEnvironment,
                                               int aReportItemId,
                                               List<EmployeeProjectData> aEmployeeProjectDataList,
                                               List<EmployeeProjectDataGroup> aEmployeeProjectDataGroupList,
                                               Entities aContext,
                                               out Status_ReportItemSaving aStatus)
    {
        // An out parameter must be assigned on every path, including the early return below.
        aStatus = Status_ReportItemSaving.NoErrors;


        //Get Report/ReportItem
        if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out ReportItem lReportItem, out aStatus))
        {
            return false;
        }
        // The log entries built below read Report?.ReportCode from this reference.
        aContext.Entry(lReportItem).Reference(s => s.Report).Load();

        //Get InvolvedList
        aContext.Entry(lReportItem).Collection(s => s.InvolvedEntities).Load();
        // Holds the entities created in this call, so the work-log step can report each one's
        // InvolvedEntityID after SaveChanges has run.
        List<InvolvedEntity> lInvolvedToLogList = new();


        // The rollbacks and the final commit all receive this same handle, and the using
        // declaration disposes it when the method exits. The group inserts saved inside the loop
        // go through this transaction as well.
        using var _ = aContext.Database.BeginTransaction();

        //Create InvolvedList
        try
        {
            List<ReportItemLog> reportItemLogList = new();

            #region Employees
            if (aEmployeeProjectDataList != null)
            {
                foreach (var lEmployeeProjectData in aEmployeeProjectDataList)
                {
                    try
                    {
                        // An employee is added only if no existing link carries the same
                        // EmployeeProjectDataID. For example, with existing IDs {5, 7}, an
                        // incoming 7 is skipped and an incoming 9 is added. A duplicate within the
                        // input list is also skipped, because the first copy is already in the
                        // collection being checked.
                        if (!lReportItem.InvolvedEntities.Any(s => s.EmployeeProjectDataID != null) ||
                        (lReportItem.InvolvedEntities.Any(s => s.EmployeeProjectDataID != null) &&
                        !lReportItem.InvolvedEntities.Where(s => s.EmployeeProjectDataID != null).Select(s => s.EmployeeProjectDataID.Value).Contains(lEmployeeProjectData.EmployeeProjectDataID)))
                        {
                            InvolvedEntity lNewInvolvedEntity = new()
                            {
                                EmployeeProjectDataID = lEmployeeProjectData.EmployeeProjectDataID,
                                CreatedByID = aEnvironment.CurrentUserId,
                                CreationDate = DateTime.Now,
                            };
                            lReportItem.InvolvedEntities.Add(lNewInvolvedEntity);
                            lInvolvedToLogList.Add(lNewInvolvedEntity);
                            reportItemLogList.Add(new(aEnvironment, LogModule.Involved, LogMethod.New, LogType.None, string.Empty, lEmployeeProjectData.EmployeeShort, lReportItem.ReportID, lReportItem.Report?.ReportCode, aContext, lNewInvolvedEntity.InvolvedShortName));
                        }
                    }
                    catch (Exception ex)
                    {
                        // The rethrow reaches the outer catch, which rolls back again, logs and
                        // returns false.
                        RollbackTransactions(_);
                        aStatus = Status_ReportItemSaving.Error_HandlingInvolved_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.AddInvolvedToReportItem for: {lReportItem.ReportItemID}", $"Error preparing Involved for EmployeeProjectDataID: {lEmployeeProjectData.EmployeeProjectDataID}. ");
                        throw;
                    }
                }
            }
            #endregion Employees

            #region EmployeeProjectDataGroups
            if (aEmployeeProjectDataGroupList != null)
            {
                foreach (var lEmployeeProjectDataGroup in aEmployeeProjectDataGroupList)
                {
                    try
                    {
                        // The report is read again with its collection and folder, because
                        // resolving a group needs the folder's ProjectID.
                        var lReport = aContext.Reports.Include(s => s.ReportCollection.Folder).FirstOrDefault(s => s.ReportID == lReportItem.ReportID);
                        var lEmployeeProjectDataGroupId = lEmployeeProjectDataGroup.EmployeeProjectDataGroupID;
                        // Only IDs of zero or below are resolved, and a positive ID is used as
                        // given. If the report, collection or folder is missing, the ID stays
                        // non-positive and the check below skips the entry.
                        if (lReport is not null && lReport.ReportCollection is not null && lReport.ReportCollection.Folder is not null && lEmployeeProjectDataGroupId <= 0)
                        {
                            EmployeeProjectDataGroup lEmployeeProjectDataGroup1 = null;
                            // If both flags are set, IsAllParticipants wins, because it is tested
                            // first.
                            if (lEmployeeProjectDataGroup.IsAllParticipants)
                            {
                                // The "all participants" group is looked up per report.
                                lEmployeeProjectDataGroup1 = aContext.EmployeeProjectDataGroups.FirstOrDefault(
                                    s => s.ReportID == lReport.ReportID && s.IsAllParticipants == true);
                            }
                            else if (lEmployeeProjectDataGroup.IsAllEmployeeProjectData)
                            {
                                // The "all employee project data" group is looked up per project,
                                // through the report's folder.
                                lEmployeeProjectDataGroup1 = aContext.EmployeeProjectDataGroups.FirstOrDefault(
                                    s => s.ProjectID == lReport.ReportCollection.Folder.ProjectID && s.IsAllEmployeeProjectData == true);
                            }

                            if (lEmployeeProjectDataGroup1 is not null)
                            {
                                lEmployeeProjectDataGroupId = lEmployeeProjectDataGroup1.EmployeeProjectDataGroupID;
                            }
                            else
                            {
                                lEmployeeProjectDataGroup1 = new();
                                if (lEmployeeProjectDataGroup.IsAllParticipants)
                                {
                                    // These literal keys are stored as the group's names.
                                    lEmployeeProjectDataGroup1.GroupShortName = "DefaultGroupAllParticipantsGroupShort";
                                    lEmployeeProjectDataGroup1.GroupLongName = "DefaultGroupAllParticipantsGroupLong";
                                    lEmployeeProjectDataGroup1.ReportID = lReport.ReportID;
                                    lEmployeeProjectDataGroup1.IsAllParticipants = true;
                                }
                                else if (lEmployeeProjectDataGroup.IsAllEmployeeProjectData)
                                {
                                    lEmployeeProjectDataGroup1.GroupShortName = "DefaultGroupAllEmployeeProjectDataGroupShort";
                                    lEmployeeProjectDataGroup1.GroupLongName = "DefaultGroupAllEmployeeProjectDataGroupLong";
                                    lEmployeeProjectDataGroup1.ProjectID = lReport.ReportCollection.Folder.ProjectID;
                                    lEmployeeProjectDataGroup1.IsAllEmployeeProjectData = true;
                                }
                                lEmployeeProjectDataGroup1.CreatedByID = aEnvironment.CurrentUserId;
                                lEmployeeProjectDataGroup1.CreationDate = DateTime.Now;
                                lEmployeeProjectDataGroup1.LastModifiedByID = aEnvironment.CurrentUserId;
                                lEmployeeProjectDataGroup1.LastModifiedDate = DateTime.Now;
                                aContext.EmployeeProjectDataGroups.Add(lEmployeeProjectDataGroup1);
                                // Saving here gives the new group its ID before it is linked. This
                                // call also writes any involved entities already added to the
                                // report item.
                                aContext.SaveChanges();
                                lEmployeeProjectDataGroupId = lEmployeeProjectDataGroup1.EmployeeProjectDataGroupID;
                            }
                        }

                        // A link is added only for a resolved positive ID not already linked. For
                        // example, with existing group IDs {3}, an incoming 3 is skipped and an ID
                        // still at 0 is skipped.
                        if (lEmployeeProjectDataGroupId > 0 && (!lReportItem.InvolvedEntities.Any(s => s.EmployeeProjectDataGroupID != null) ||
                        (lReportItem.InvolvedEntities.Any(s => s.EmployeeProjectDataGroupID != null) &&
                        !lReportItem.InvolvedEntities.Where(s => s.EmployeeProjectDataGroupID != null).Select(s => s.EmployeeProjectDataGroupID.Value).Contains(lEmployeeProjectDataGroupId))))
                        {
                            InvolvedEntity lNewInvolvedEntity = new()
                            {
                                EmployeeProjectDataGroupID = lEmployeeProjectDataGroupId,
                                CreatedByID = aEnvironment.CurrentUserId,
                                CreationDate = DateTime.Now,
                            };
                            lReportItem.InvolvedEntities.Add(lNewInvolvedEntity);
                            lInvolvedToLogList.Add(lNewInvolvedEntity);
                            // The entry is labeled with the incoming group's GroupShortName, not
                            // the resolved group's name.
                            reportItemLogList.Add(new(aEnvironment, LogModule.EmployeeProjectDataGroup, LogMethod.New, LogType.None, string.Empty, lEmployeeProjectDataGroup.GroupShortName, lReportItem.ReportID, lReportItem.Report?.ReportCode, aContext, lNewInvolvedEntity.InvolvedShortName));
                        }
                    }
                    catch (Exception ex)
                    {
                        RollbackTransactions(_);
                        aStatus = Status_ReportItemSaving.Error_HandlingInvolved_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.AddInvolvedToReportItem for: {lReportItem.ReportItemID}", $"Error preparing Involved for EmployeeProjectDataGroup: {lEmployeeProjectDataGroup.GroupShortName}. ");
                        throw;
                    }
                }
            }
            #endregion EmployeeProjectDataGroups

            lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
            lReportItem.LastModifiedDate = DateTime.Now;

            #region ReportItemLog
            AddReportItemLogsToRoot(aEnvironment, lReportItem, reportItemLogList, aContext, out aStatus);
            #endregion

            #region ChangesWereMade
            // If the check fails, the transaction is rolled back and the method returns false.
            // Otherwise its result is stored on the report item.
            if (!CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out var _changesWereMade1, out aStatus))
            {
                RollbackTransactions(_);

                aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + "." + nameof(AddInvolvedToReportItem), $"Error while checking for Changes for {lReportItem.ReportAndReportItemCode}.");
                return false;
            }
            lReportItem.ChangesWereMade = _changesWereMade1;
            #endregion

        }
        catch (Exception ex)
        {
            // This catch also receives the rethrows from both loops.
            RollbackTransactions(_);
            aStatus = Status_ReportItemSaving.Error_HandlingInvolved_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.AddInvolvedToReportItem for: {lReportItem.ReportItemID}", $"Error preparing InvolvedList.");
            return false;
        }

        //Save to Db
        try
        {
            aContext.SaveChanges();
        }
        catch (Exception ex)
        {
            RollbackTransactions(_);
            aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.AddInvolvedToReportItem for: {lReportItem.ReportItemID}", $"Could not save ReportItem {lReportItem.ReportAndReportItemCode} - ID: {lReportItem.ReportItemID} ", ex);
            return false;
        }

        //Normalize
        try
        {
            // Normalization gets only the item ID and the context. A false result is turned into
            // an exception, so the catch below rolls back.
            if (!CreateNormalizedItemData(aEnvironment, lReportItem.ReportItemID, aContext))
            {
                throw new Exception("Error while Normalizing Item");
            }

            // This second save writes whatever normalization changed in the context.
            aContext.SaveChanges();
        }
        catch (Exception ex)
        {
            aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.AddInvolvedToReportItem for: {lReportItem.ReportItemID}", "Error while Normalizing ReportItem", ex);

            RollbackTransactions(_);
            return false;
        }

        //WorkLog
        try
        {
            // Entries are collected one per new entity, then written together by LogBulkCommit.
            foreach (InvolvedEntity lInvolvedEntity in lInvolvedToLogList)
            {
                WorkLogger.Instance.LogBulkAppend(WorkLogModule.Involved, WorkLogMethod.New, $"Adding new Involved to {lReportItem.ReportAndReportItemCode}", lInvolvedEntity.InvolvedEntityID);
            }
            WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
        }
        catch (Exception ex)
        {
            // Only the status changes here, and the method continues to the commit.
            aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.AddInvolvedToReportItem for: {lReportItem.ReportItemID}", "Error while commit Involved-WorkLog.", ex);
            //Do not leave due to Worklog!
        }

        //Commit
        try
        {
            aEnvironment.Log(ErrorLogLevel.Verbose, $"XControllerSave.AddInvolvedToReportItem for: {lReportItem.ReportItemID}", $"Committing to GartetixX.");
            // The transaction handle is passed here to be committed; any exception is handled by
            // the rollback below.
            aContext.CommitAndDispose(_);
            aEnvironment.Log(ErrorLogLevel.Verbose, $"XControllerSave.AddInvolvedToReportItem for: {lReportItem.ReportItemID}", $"Committed to GartetixX");
        }
        catch (Exception ex)
        {
            aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.AddInvolvedToReportItem for: {lReportItem.ReportItemID}", "Error while commit ReportItem/Involved Transaction to GartetixX.", ex);
            RollbackTransactions(_);
            return false;
        }

        // This overwrites any work-log error status recorded above.
        aStatus = Status_ReportItemSaving.Successfull;
        return true;
    }
    #endregion
}
