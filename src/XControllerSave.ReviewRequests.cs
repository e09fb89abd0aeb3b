/*
 * Saves one review request attached to a parent item, applying the pending edits held in an
 * unsaved-changes object and recording each edit in two logs. For a new request, SaveRequest
 * builds a TaskItemReviewRequest under its parent task item and gives it the next review number;
 * otherwise it reloads the stored request through XControllerRefreshEntity. It then opens a
 * database transaction and applies info text, requester, reviewer, confirmation, completion and
 * deletion changes in that order, collecting ItemLog entries and appending work-log lines as it
 * goes. Afterwards it commits the work log, attaches the item logs to the request, stamps the
 * parent's last-modified fields, runs SaveChanges and commits, and sends a refresh notification. A
 * failing stage records its own status in the out parameter and the transaction is rolled back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.Notify;
using Gartetix.GartetixX.Data.UnsavedChanges;
using System.Linq.Expressions;
using Project = Gartetix.GartetixX.Data.Project;
using ReportItem = Gartetix.GartetixX.Data.ReportItem;
using WorkLog = Gartetix.GartetixX.Data.WorkLog;
using WorkLogger = Gartetix.GartetixX.Data.WorkLogger;
using WorkLogMethod = Gartetix.GartetixX.Log.WorkLogMethod;
using WorkLogModule = Gartetix.GartetixX.Log.WorkLogModule;
using ReviewRequest = Gartetix.GartetixX.Data.ReviewRequest;
using TaskItemReviewRequest = Gartetix.GartetixX.Data.TaskItemReviewRequest;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Works on whatever the caller passes, but may replace aRequest with a newly built or
        /// reloaded instance, so callers must use the returned object. aUseMessageProgress advances
        /// MessageProgress once between stages. aStatus reports the stage that failed, or
        /// Error_Unspecified for an exception outside the guarded stages.
        /// </summary>
        public static ReviewRequest SaveRequest(CurrentUserEnvironment aEnvironment, ReviewRequest aRequest,
            UnsavedChanges_ReviewRequest aUnsavedChanges, Entities aContext, bool aUseMessageProgress, out Status_ReviewRequestSaving aStatus)
        {
            // Starts clean; each guarded stage below overwrites it only when that stage fails, and
            // the outer catch relies on NoErrors to tell whether a stage already named the
            // failure.
            aStatus = Status_ReviewRequestSaving.NoErrors;
            // Entries collected here are attached to the request only near the end by
            // AddItemLogsToEntity, so they are saved by the same SaveChanges call as the request
            // changes.
            List<ItemLog> ItemLogs = new List<ItemLog>();
            // itemNo and itemFormatted only feed the work-log message text; they keep 0 and empty
            // when no parent task item is found.
            int itemNo = 0;
            string itemFormatted = string.Empty;
            WorkLogModule workLogModuleType = WorkLogModule.TaskItem;
            try
            {
                // Checking , Attached to EntityID/Type -> Uses this for the creation method. (NEW ONLY)
                if (aUnsavedChanges.AttachedEntityType == EntityModelType.None && aRequest != default)
                {
                    // Derives the parent type from the runtime type of the passed request: a
                    // TaskItemReviewRequest maps to TaskItem, any other request type to
                    // ReportItem. The third argument is true exactly when the ID is 0, so an
                    // unsaved request with ID 0 passes true.
                    aUnsavedChanges.SetNewEntityIdAndType(aRequest.GetType() == typeof(TaskItemReviewRequest) ? EntityModelType.TaskItem : EntityModelType.ReportItem, aRequest.ID, aRequest.ID == 0);
                }

                // Each MessageProgress.Step marks the end of one stage, so the number of steps is
                // fixed by the number of stages reached.
                if (aUseMessageProgress) MessageProgress.Step();

                // Refreshing / Creating Request Object.
                if (aUnsavedChanges.RequestIsNew)
                {
                    // Only the TaskItem branch builds a new request; for ReportItem and other
                    // types aRequest is left as passed in.
                    switch (aUnsavedChanges.AttachedEntityType)
                    {
                        case EntityModelType.ReportItem:
                            break;
                        case EntityModelType.TaskItem:
                            // The passed-in request is discarded here and a fresh entity is
                            // created for the parent.
                            aRequest = new TaskItemReviewRequest();
                            TaskItem workItem = aContext.TaskItems.FirstOrDefault(s => s.TaskItemID == aUnsavedChanges.AttachedEntityId);
                            // Adding the new request to the parent's navigation collection links
                            // it to that task item, so SaveChanges inserts it with the parent
                            // relationship.
                            workItem.TaskItemReviewRequests.Add((TaskItemReviewRequest)(object)aRequest);

                            // At this point we need to figure a new Review Number.
                            int maxNumber = 1;
                            // Reads the parent's existing requests from the database; the request
                            // just created is not yet saved, so it is not part of this list. There
                            // is no IsDeleted filter, so deleted requests still count toward the
                            // highest number.
                            List<TaskItemReviewRequest> existingRequests =
                                aContext.TaskItemReviewRequests.Where(s => s.TaskItemID == aUnsavedChanges.AttachedEntityId).ToList();
                            // Example: existing review codes 1, 2 and 5 give max 5, and the new
                            // request gets 6; with no existing requests the code stays 1.
                            if (existingRequests.Any())
                            {
                                maxNumber = existingRequests.Select(s => s.ReviewCode).Max();
                                maxNumber++;
                            }
                            aRequest.ReviewCode = maxNumber;

                            
                            // Creation is stamped with local time and the current user.
                            aRequest.CreationDate = System.DateTime.Now;
                            aRequest.CreatedByID = aEnvironment.CurrentUserId;

                            // Keeps the parent's formatted code and ID for the work-log messages
                            // written below.
                            workLogModuleType = WorkLogModule.TaskItem;
                            itemFormatted = workItem.TaskItemCodeFormatted;
                            itemNo = workItem.TaskItemID;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Reloads the stored request into aRequest through the out parameter, so the
                    // edits below apply to that reloaded instance and not to the caller's copy.
                    XControllerRefreshEntity.RefreshReviewRequest(aEnvironment, aRequest.ID, aUnsavedChanges.AttachedEntityType, aContext, out aRequest);
                    aRequest.LastModifiedDate = System.DateTime.Now;
                    aRequest.LastModifiedByID = aEnvironment.CurrentUserId;
                    // The parent lookup is done only for task-item requests, and only to fill the
                    // work-log text.
                    if (aRequest is TaskItemReviewRequest lTaskRequest)
                    {
                        TaskItem parentItem = aContext.TaskItems.FirstOrDefault(s => s.TaskItemID == lTaskRequest.TaskItemID);
                        // A missing parent is tolerated here; the work-log values simply stay at
                        // their defaults.
                        if (parentItem != default)
                        {
                            itemFormatted = parentItem.TaskItemCodeFormatted;
                            itemNo = parentItem.TaskItemID;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures during this preparation end the method before any transaction is
                // opened, so nothing has been written; the caller gets whatever aRequest held at
                // that moment.
                aStatus = Status_ReviewRequestSaving.Error_RefreshingRequest;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                    $"Error during Initial refreshing/creating of Request", exc);
                return aRequest;
            }

            // All writes from here to the commit run inside one transaction, and the using block
            // disposes it on every exit.
            if (aUseMessageProgress) MessageProgress.Step();

            // Start Transaction.
            using (DbContextTransaction transaction = aContext.Database.BeginTransaction())
            {
                // Each stage below follows the same pattern: set its own status, log, and rethrow
                // so this outer try rolls back with that status kept.
                try
                {
                    // A new request gets a creation ItemLog with empty old and new values, plus
                    // one work-log line naming its review number.
                    if (aUnsavedChanges.RequestIsNew)
                    {
                        ItemLogs.Add(
                            CreateLogByType(aEnvironment, LogModule.ReviewRequest, LogMethod.New, LogType.RequestNew, string.Empty, string.Empty,
                                aUnsavedChanges.AttachedEntityType));
                        // LogBulkAppend lines written in the stages below are followed by a single
                        // LogBulkCommit call later in this method.
                        WorkLogger.Instance.LogBulkAppend(workLogModuleType, WorkLogMethod.New, $"Sending new ReviewRequest {aRequest.ReviewCode} for {(workLogModuleType == WorkLogModule.TaskItem ? "TaskItem" : "NONE")}:{itemFormatted}", itemNo);
                    }

                    if (aUseMessageProgress) MessageProgress.Step();

                    // InfoText Changed.
                    try
                    {
                        // Logs and assigns only when the change flag is set and the text actually
                        // differs. The old InfoText is read into the log before the assignment,
                        // because the entry needs both values.
                        if (aUnsavedChanges.ChangeTo_InfoText && aRequest.InfoText != aUnsavedChanges.InfoTextChanged)
                        {
                            ItemLogs.Add(
                                CreateLogByType(aEnvironment, LogModule.ReviewRequest, LogMethod.Update, LogType.RequestInfoText, aRequest.InfoText, aUnsavedChanges.InfoTextChanged,
                                    aUnsavedChanges.AttachedEntityType));
                            aRequest.InfoText = aUnsavedChanges.InfoTextChanged;
                            WorkLogger.Instance.LogBulkAppend(workLogModuleType, WorkLogMethod.Flow, $"ReviewRequest {itemFormatted} for {(workLogModuleType == WorkLogModule.TaskItem ? "TaskItem" : "NONE")}:{aRequest.ReviewCode} - InfoText: {aRequest.InfoText}", itemNo);
                        }
                    }
                    catch (Exception)
                    {
                        aStatus = Status_ReviewRequestSaving.Error_CoreData;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                            "Error handling CoreData (InfoText).");
                        // Rethrowing hands control to the outer catch, which rolls back; aStatus
                        // already names this stage, so it is not replaced by Error_Unspecified.
                        throw;
                    }

                    if (aUseMessageProgress) MessageProgress.Step();

                    // Requester.
                    try
                    {
                        if (aUnsavedChanges.ChangeTo_Requester)
                        {
                            // The previous requester is read before anything is cleared, so the
                            // ItemLog can record the before value.
                            bool isFirstRequesterSet = false;
                            bool isLasttRequesterSet = false;
                            string firstValue = string.Empty;

                            // Company takes precedence over employee, and a side counts only when
                            // both the ID and the loaded navigation object are present.
                            if (aRequest.RequesterCompanyID.HasValue && aRequest.RequesterCompany != default)
                            {
                                firstValue = aRequest.RequesterCompany.CompanyShort;
                                isFirstRequesterSet = true;
                            }
                            else if (aRequest.RequesterEmployeeID.HasValue && aRequest.RequesterEmployee != default)
                            {
                                // Employee requesters are shown as company short name in brackets
                                // followed by the employee short name; for example, company ABC
                                // and employee XY give [ABC]XY.
                                firstValue = $"[{aRequest.RequesterEmployee.Company.CompanyShort}]{aRequest.RequesterEmployee.EmployeeShort}";
                                isFirstRequesterSet = true;
                            }
                            // Both requester kinds and their navigation objects are cleared first,
                            // so after this stage at most one of company or employee is set.
                            aRequest.RequesterCompanyID = default;
                            aRequest.RequesterEmployeeID = default;
                            aRequest.RequesterCompany = default;
                            aRequest.RequesterEmployee = default;

                            string lastValue = string.Empty;
                            // A company change wins over an employee change if both are present;
                            // when neither is present the requester simply stays cleared, which is
                            // logged as a removal.
                            if (aUnsavedChanges.RequesterCompanyChanged != default)
                            {
                                lastValue = aUnsavedChanges.RequesterCompanyChanged.CompanyShort;
                                aRequest.RequesterCompanyID = aUnsavedChanges.RequesterCompanyChanged.CompanyID;
                                // The work-log line is written after the ID assignment, because
                                // its text reads the new RequesterCompanyID.
                                WorkLogger.Instance.LogBulkAppend(workLogModuleType, WorkLogMethod.Flow, $"ReviewRequest {itemFormatted} for {(workLogModuleType == WorkLogModule.TaskItem ? "TaskItem" : "NONE")}:{aRequest.ReviewCode} - CompanyRequesterID: {aRequest.RequesterCompanyID.Value}", itemNo);
                                isLasttRequesterSet = true;
                            }
                            else if (aUnsavedChanges.RequesterEmployeeChanged != default)
                            {
                                lastValue = $"[{aUnsavedChanges.RequesterEmployeeChanged.Company.CompanyShort}]{aUnsavedChanges.RequesterEmployeeChanged.EmployeeShort}";
                                aRequest.RequesterEmployeeID = aUnsavedChanges.RequesterEmployeeChanged.EmployeeID;
                                WorkLogger.Instance.LogBulkAppend(workLogModuleType, WorkLogMethod.Flow, $"ReviewRequest {itemFormatted} for {(workLogModuleType == WorkLogModule.TaskItem ? "TaskItem" : "NONE")}:{aRequest.ReviewCode} - EmployeeRequesterID: {aRequest.RequesterEmployeeID.Value}", itemNo);
                                isLasttRequesterSet = true;
                            }

                            // Maps before and after to a log method: unset to set gives New, set
                            // to unset gives Delete, set to set gives Update, and unset to unset
                            // gives None.
                            LogMethod requesterLogMethod = LogMethod.None;
                            if (!isFirstRequesterSet && isLasttRequesterSet)
                            {
                                requesterLogMethod = LogMethod.New;
                            }
                            else if (isFirstRequesterSet && !isLasttRequesterSet)
                            {
                                requesterLogMethod = LogMethod.Delete;
                            }
                            else if (isFirstRequesterSet && isLasttRequesterSet)
                            {
                                requesterLogMethod = LogMethod.Update;
                            }
                            else if (!isFirstRequesterSet && !isLasttRequesterSet)
                            {
                                requesterLogMethod = LogMethod.None;
                            }

                            // The entry is added whenever ChangeTo_Requester is set, even when the
                            // method works out to None.
                            ItemLogs.Add(
                                CreateLogByType(aEnvironment, LogModule.ReviewRequest, requesterLogMethod, LogType.RequestRequester, firstValue,
                                                        lastValue, aUnsavedChanges.AttachedEntityType));
                        }
                    }
                    catch (Exception)
                    {
                        // The status names the requester stage; the rethrow sends control to the
                        // rollback in the outer catch.
                        aStatus = Status_ReviewRequestSaving.Error_HandlingRequester;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                            "Error handling Requester.");
                        throw;
                    }
                    if (aUseMessageProgress) MessageProgress.Step();

                    // Reviewer
                    try
                    {
                        if (aUnsavedChanges.ChangeTo_Reviewer)
                        {
                            // The reviewer stage mirrors the requester stage, but it uses the
                            // project-data company and employee records and their IDs.
                            bool isFirstReviewerSet = false;
                            bool isLasttReviewerSet = false;
                            string firstValue = string.Empty;
                            // Again company takes precedence, and a side counts only when the ID
                            // and the loaded navigation object are both present.
                            if (aRequest.ReviewerCompanyProjectDataID.HasValue && aRequest.ReviewerCompanyProjectData != default)
                            {
                                firstValue = aRequest.ReviewerCompanyProjectData.CompanyShort;
                                isFirstReviewerSet = true;
                            }
                            else if (aRequest.ReviewerEmployeeProjectDataID.HasValue && aRequest.ReviewerEmployeeProjectData != default)
                            {
                                // Uses the same bracketed display format as the requester, with
                                // the company taken from the employee's CompanyProjectData.
                                firstValue = $"[{aRequest.ReviewerEmployeeProjectData.CompanyProjectData.CompanyShort}]{aRequest.ReviewerEmployeeProjectData.EmployeeShort}";
                                isFirstReviewerSet = true;
                            }
                            // Clearing all four reviewer fields leaves room for exactly one new
                            // reviewer, or none.
                            aRequest.ReviewerCompanyProjectDataID = default;
                            aRequest.ReviewerEmployeeProjectDataID = default;
                            aRequest.ReviewerCompanyProjectData = default;
                            aRequest.ReviewerEmployeeProjectData = default;

                            string lastValue = string.Empty;
                            // A company change is checked first, so it wins when both the company
                            // and the employee change are present.
                            if (aUnsavedChanges.ReviewerCompanyChanged != default)
                            {
                                lastValue = aUnsavedChanges.ReviewerCompanyChanged.CompanyShort;
                                aRequest.ReviewerCompanyProjectDataID = aUnsavedChanges.ReviewerCompanyChanged.CompanyProjectDataID;
                                WorkLogger.Instance.LogBulkAppend(workLogModuleType, WorkLogMethod.Flow, $"ReviewRequest {itemFormatted} for {(workLogModuleType == WorkLogModule.TaskItem ? "TaskItem" : "NONE")}:{aRequest.ReviewCode} - CompanyReviewerID: {aRequest.ReviewerCompanyProjectDataID.Value}", itemNo);
                                isLasttReviewerSet = true;
                            }
                            else if (aUnsavedChanges.ReviewerEmployeeChanged != default)
                            {
                                lastValue = $"[{aUnsavedChanges.ReviewerEmployeeChanged.CompanyProjectData.CompanyShort}]{aUnsavedChanges.ReviewerEmployeeChanged.EmployeeShort}";
                                aRequest.ReviewerEmployeeProjectDataID = aUnsavedChanges.ReviewerEmployeeChanged.EmployeeProjectDataID;
                                WorkLogger.Instance.LogBulkAppend(workLogModuleType, WorkLogMethod.Flow, $"ReviewRequest {itemFormatted} for {(workLogModuleType == WorkLogModule.TaskItem ? "TaskItem" : "NONE")}:{aRequest.ReviewCode} - EmployeeReviewerID: {aRequest.ReviewerEmployeeProjectDataID.Value}", itemNo);
                                isLasttReviewerSet = true;
                            }

                            // Uses the same before and after mapping as the requester: New,
                            // Delete, Update or None.
                            LogMethod reviewerLogMethod = LogMethod.None;
                            if (!isFirstReviewerSet && isLasttReviewerSet)
                            {
                                reviewerLogMethod = LogMethod.New;
                            }
                            else if (isFirstReviewerSet && !isLasttReviewerSet)
                            {
                                reviewerLogMethod = LogMethod.Delete;
                            }
                            else if (isFirstReviewerSet && isLasttReviewerSet)
                            {
                                reviewerLogMethod = LogMethod.Update;
                            }
                            else if (!isFirstReviewerSet && !isLasttReviewerSet)
                            {
                                reviewerLogMethod = LogMethod.None;
                            }

                            ItemLogs.Add(
                                CreateLogByType(aEnvironment, LogModule.ReviewRequest, reviewerLogMethod, LogType.RequestReviewer, firstValue,
                                                        lastValue, aUnsavedChanges.AttachedEntityType));
                        }
                    }
                    catch (Exception)
                    {
                        // The status names the reviewer stage before the rethrow triggers the
                        // rollback.
                        aStatus = Status_ReviewRequestSaving.Error_HandlingReviewer;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                            "Error handling Reviewer.");
                        throw;
                    }

                    if (aUseMessageProgress) MessageProgress.Step();

                    // Confirmed.
                    try
                    {
                        // The confirmation date defaults to now unless an explicit date change is
                        // pending. It is written even when the request is being unconfirmed.
                        if (aUnsavedChanges.ChangeTo_IsConfirmed)
                        {
                            DateTime date = System.DateTime.Now;
                            if (aUnsavedChanges.ChangeTo_ConfirmationDate)
                            {
                                date = aUnsavedChanges.ConfirmationDateChanged;
                            }

                            // Confirming logs New and unconfirming logs Delete. The new value is
                            // the date's tick count as a string, so a confirmation at a given
                            // moment is stored as that DateTime's Ticks number.
                            ItemLogs.Add(
                                CreateLogByType(aEnvironment, LogModule.ReviewRequest, aUnsavedChanges.IsConfirmedChanged ? LogMethod.New : LogMethod.Delete, LogType.RequestIsConfirmed, string.Empty,
                                                        date.Ticks.ToString(), aUnsavedChanges.AttachedEntityType));
                            aRequest.IsConfirmed = aUnsavedChanges.IsConfirmedChanged;
                            aRequest.ConfirmationDate = date;
                            WorkLogger.Instance.LogBulkAppend(workLogModuleType, WorkLogMethod.Flow, $"ReviewRequest {itemFormatted} for {(workLogModuleType == WorkLogModule.TaskItem ? "TaskItem" : "NONE")}:{aRequest.ReviewCode} - Confirmed: {aRequest.IsConfirmed}", itemNo);
                        }
                        else if (aUnsavedChanges.ChangeTo_ConfirmationDate)
                        {
                            aRequest.ConfirmationDate = aUnsavedChanges.ConfirmationDateChanged;
                        }
                        else if (aUnsavedChanges.RequestIsNew)
                        {
                            // A new request with no confirmation edits still gets ConfirmationDate
                            // set to the creation moment.
                            aRequest.ConfirmationDate = System.DateTime.Now;
                        }

                        if (aUseMessageProgress) MessageProgress.Step();

                        // Completed.
                        if (aUnsavedChanges.ChangeTo_IsCompleted)
                        {
                            // Completion logs only the direction, New for completed and Delete for
                            // reopened, with no old or new values.
                            ItemLogs.Add(
                                CreateLogByType(aEnvironment, LogModule.ReviewRequest, aUnsavedChanges.IsCompletedChanged ? LogMethod.New : LogMethod.Delete, LogType.RequestIsCompleted, string.Empty,
                                                        string.Empty, aUnsavedChanges.AttachedEntityType));
                            aRequest.IsCompleted = aUnsavedChanges.IsCompletedChanged;
                            WorkLogger.Instance.LogBulkAppend(workLogModuleType, WorkLogMethod.Flow, $"ReviewRequest {itemFormatted} for {(workLogModuleType == WorkLogModule.TaskItem ? "TaskItem" : "NONE")}:{aRequest.ReviewCode} - Completed: {aRequest.IsCompleted}", itemNo);
                        }

                        if (aUseMessageProgress) MessageProgress.Step();
                    }
                    catch (Exception)
                    {
                        // The confirmation and completion stages share one status value, so it
                        // does not say which of the two failed.
                        aStatus = Status_ReviewRequestSaving.Error_HandlingRequestState;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                            "Error handling Request-State (Completed/Confirmed).");
                        throw;
                    }

                    // IsDeleted - DeleteRequest
                    try
                    {
                        // Deletion is soft: the request stays in the store with IsDeleted, a
                        // deletion date and the deleting user, which is why review numbering still
                        // counts it.
                        if (aUnsavedChanges.ChangeTo_IsDeleted)
                        {
                            ItemLogs.Add(
                                CreateLogByType(aEnvironment, LogModule.ReviewRequest, LogMethod.Delete, LogType.RequestNew, string.Empty,
                                    string.Empty, aUnsavedChanges.AttachedEntityType));
                            aRequest.IsDeleted = true;
                            aRequest.DeletionDate = System.DateTime.Now;
                            aRequest.DeletedByID = aEnvironment.CurrentUserId;
                            WorkLogger.Instance.LogBulkAppend(workLogModuleType, WorkLogMethod.Delete, $"ReviewRequest {itemFormatted} for {(workLogModuleType == WorkLogModule.TaskItem ? "TaskItem" : "NONE")}:{aRequest.ReviewCode} - Deleted", itemNo);
                        }

                        if (aUseMessageProgress) MessageProgress.Step();
                    }
                    catch (Exception)
                    {
                        // The status names the deletion stage before the rethrow triggers the
                        // rollback.
                        aStatus = Status_ReviewRequestSaving.Error_DeletingRequest;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                            "Error deleting Request.");
                        throw;
                    }

                    // First do the WorkLog :)
                    try
                    {
                        // Flushes the work-log lines appended above, passing the same context the
                        // request uses.
                        WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                    }
                    catch (Exception exc) 
                    {
                        // Unlike the other stages this catch does not rethrow, so saving continues
                        // and the request can still be committed while aStatus reports
                        // Error_SavingWorkLog.
                        aStatus = Status_ReviewRequestSaving.Error_SavingWorkLog;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                                                                   $"Error while committing ReviewRequest-WorkLog.", exc);
                    }

                    // Supply Request with EntityLogs..
                    if (aUseMessageProgress) MessageProgress.Step();
                    try
                    {
                        // The collected entries are handed over only for task-item requests; the
                        // cast is valid because that branch is tied to TaskItemReviewRequest.
                        bool resultLog = false;
                        switch (aUnsavedChanges.AttachedEntityType)
                        {
                            case EntityModelType.ReportItem:
                                break;
                            case EntityModelType.TaskItem:
                                resultLog = ((TaskItemReviewRequest)(object)aRequest).AddItemLogsToEntity(ItemLogs, aContext);
                                // A false result is turned into an exception so that the catch
                                // just below records it the same way as a thrown error.
                                if (!resultLog) throw new Exception("Error in Request.AddItemLogsToEntity()");
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception exc)
                    {
                        // This catch also does not rethrow, so a failure to attach the item logs
                        // leaves the request changes to be saved and committed.
                        aStatus = Status_ReviewRequestSaving.Error_SavingItemLog;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                            $"Error while committing ItemLogs.", exc);
                    }

                    // Set EntityRequest LastModified.
                    if (aUseMessageProgress) MessageProgress.Step();
                    try
                    {
                        // Stamps the parent task item as modified by the current user. A parent
                        // that cannot be found is skipped without an error.
                        switch (aUnsavedChanges.AttachedEntityType)
                        {
                            case EntityModelType.ReportItem:
                                break;
                            case EntityModelType.TaskItem:
                                var result = aContext.TaskItems.Where(s => s.TaskItemID == aUnsavedChanges.AttachedEntityId).FirstOrDefault();
                                if (result != default)
                                {
                                    result.LastModifiedByID = aEnvironment.CurrentUserId;
                                    result.LastModifiedDate = System.DateTime.Now;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        // The status names the parent-stamping stage before the rethrow triggers
                        // the rollback.
                        aStatus = Status_ReviewRequestSaving.Error_HandlingParentLastModified;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                            "Error during setting LastModified for ParentEntity.");
                        throw;
                    }



                    // Save Changes.
                    if (aUseMessageProgress) MessageProgress.Step();
                    try
                    {

                        // Writes every tracked change, including the new or edited request, its
                        // item logs and the parent stamp. Nothing is permanent until the commit
                        // below.
                        aContext.SaveChanges();
                    }
                    catch (Exception)
                    {
                        aStatus = Status_ReviewRequestSaving.Error_SaveChanges;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                            "Error during SaveChanges.");
                        // A SaveChanges failure rethrows, so the outer catch rolls the transaction
                        // back.
                        throw;
                    }

                    // Commit Save.
                    try
                    {
                        // These two log calls at level None bracket the commit, marking its start
                        // and its end in the environment log.
                        aEnvironment.Log(ErrorLogLevel.None, "XControllerSave.SaveRequest",
                            $"Committing to GartetixX.");
                        // Commits the transaction and disposes the context's transaction in one
                        // call, after SaveChanges has succeeded.
                        aContext.CommitAndDispose(transaction);
                        aEnvironment.Log(ErrorLogLevel.None, "XControllerSave.SaveRequest",
                            $"Committed to GartetixX");
                    }
                    catch (Exception)
                    {
                        aStatus = Status_ReviewRequestSaving.Error_CommittingTransaction;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                            "Error while commit Request Transaction.");
                        // A commit failure rethrows, so the outer catch attempts a rollback and
                        // keeps Error_CommittingTransaction as the status.
                        throw;
                    }

                    // Call Refresh.
                    if (aUseMessageProgress) MessageProgress.Step();
                    // Sent only after the commit. It carries the request ID paired with the parent
                    // entity type so listeners can reload the active request.
                    NotificationCenter.SendNotification("NotificationRefreshActiveRequest",
                        new Notification("XControllerSave.SaveRequest()", new Tuple<int, EntityModelType>(aRequest.ID, aUnsavedChanges.AttachedEntityType), false));
                }
                catch (Exception exc)
                {
                    // Rolls back whatever the transaction holds. A stage that already set its
                    // status keeps it; any other exception is reported as Error_Unspecified.
                    RollbackTransactions(transaction);
                    if (aStatus == Status_ReviewRequestSaving.NoErrors)
                    {
                        aStatus = Status_ReviewRequestSaving.Error_Unspecified;
                    }
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveRequest",
                        $"Error during saving of ReviewRequestID {aRequest.ID} - Type {aUnsavedChanges.AttachedEntityType}.", exc);
                }
            }

            // Returns the working request instance, which may be a new or reloaded object and not
            // the one the caller passed in.
            return aRequest;
        }


    }
}
