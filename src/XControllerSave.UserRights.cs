/*
 * Saves user-rights sets, licence usages and task-watch items through the Entity Framework context
 * passed in by the caller. The first three methods follow the same pattern: open a transaction on
 * that context, stage the changes, call SaveChanges, then CommitAndDispose. On failure they call
 * RollbackTransactions, record the failing phase in an out status enum and return false.
 * SaveUserRightsSet also writes a work-log entry after the commit, and a failure there does not
 * change its true result. SaveUserTaskWatchItem can advance the shared Message.MessageProgress
 * indicator after each phase, and the last method passes a single id on to a list-based overload.
 */
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Finds or creates the rights set for a user and scope, copies only the flagged changes
        /// onto it, clears ownership on other users' sets in the same scope, then saves, commits
        /// and writes a work log. It returns false with Error_PreparingValues, Error_SaveChanges or
        /// Error_CommittingTransaction when one of those phases fails. It returns true once the
        /// commit succeeds, even when the later work-log step sets Error_SavingWorkLog.
        /// </summary>
        public static bool SaveUserRightsSet(CurrentUserEnvironment aEnvironment, UnsavedChanges_UserRightsSet aUnsavedChanges, Entities aContext, out Status_UserRightsSetSaving aStatus)
        {
            // NoErrors means "nothing failed yet". It only becomes Successfull at the end if no
            // later step replaced it, which is how a true result can still carry
            // Error_SavingWorkLog.
            aStatus = Status_UserRightsSetSaving.NoErrors;
            // Drives the work-log wording below. It becomes New when a row is added, and Delete
            // whenever ChangeTo_IsDeleted is set, whatever IsDeleted's new value; Delete is
            // assigned later, so it wins over New.
            WorkLogMethod lWorkLogAction = WorkLogMethod.Edit;

            UserRightsSet lUserRightsSet = null;

            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // An id of 0 selects a shared default set, and UserID is ignored in that case.
                    // ProjectID 0 gives the default-project set, even if ReportCollectionID is
                    // also 0. A ReportCollectionID of 0 with ProjectID null or non-zero gives the
                    // default-collection set. Example: ProjectID null, ReportCollectionID 0 passes
                    // the outer test, fails the inner ProjectID == 0 test, and reads
                    // IsDefaultCollection. Any other input matches on user, project and collection
                    // ids together.
                    if ((aUnsavedChanges.ProjectID != null && aUnsavedChanges.ProjectID == 0) || (aUnsavedChanges.ReportCollectionID != null && aUnsavedChanges.ReportCollectionID == 0))
                        if (aUnsavedChanges.ProjectID == 0)
                            lUserRightsSet = aContext.UserRightsSets.FirstOrDefault(s => s.IsDefaultProject);
                        else
                            lUserRightsSet = aContext.UserRightsSets.FirstOrDefault(s => s.IsDefaultCollection);
                    else
                        lUserRightsSet = aContext.UserRightsSets.FirstOrDefault(s => s.UserID == aUnsavedChanges.UserID
                                                                                  && s.ProjectID == aUnsavedChanges.ProjectID
                                                                                  && s.ReportCollectionID == aUnsavedChanges.ReportCollectionID);

                    if (lUserRightsSet != null)
                    {
                        // The found row is reloaded by id and replaces lUserRightsSet. When the
                        // refresh reports failure, the method returns false with the status that
                        // call set and does not call RollbackTransactions here.
                        if (!RefreshUserRightsSetFromContext(aEnvironment, lUserRightsSet.UserRightsSetID, aContext, out lUserRightsSet, out aStatus))
                            return false;
                    }
                    else
                    {
                        // Reached when no row matches, including when no default set exists for a
                        // 0 id. In that case the new set keeps the 0 id, and the existence check
                        // below then needs a project or collection with id 0.
                        lUserRightsSet = new UserRightsSet();
                        lUserRightsSet.UserID = aUnsavedChanges.UserID;
                        lUserRightsSet.ProjectID = aUnsavedChanges.ProjectID;
                        lUserRightsSet.ReportCollectionID = aUnsavedChanges.ReportCollectionID;

                        // The new set is only added when the user exists and every non-null parent
                        // id exists; a null ProjectID or ReportCollectionID skips its check.
                        if (aContext.Users.Any(s => s.UserID == lUserRightsSet.UserID)
                         && (lUserRightsSet.ProjectID == null || aContext.Projects.Any(s => s.ProjectID == lUserRightsSet.ProjectID.Value))
                         && (lUserRightsSet.ReportCollectionID == null || aContext.ReportCollections.Any(s => s.ReportCollectionID == lUserRightsSet.ReportCollectionID.Value)))
                        {
                            aContext.UserRightsSets.Add(lUserRightsSet);
                            lWorkLogAction = WorkLogMethod.New;
                        }
                        else
                        {
                            // Validation failed before anything was staged. The ids are logged,
                            // the transaction is rolled back and the method returns false with
                            // Error_PreparingValues.
                            aEnvironment.Log(ErrorLogLevel.Error
                                            , "XControllerSave.SaveUserRightsSet"
                                            , "Could not add UserRightsSet with POrojectID: " + (lUserRightsSet.ProjectID == null ? "NULL" : lUserRightsSet.ProjectID.Value.ToString())
                                                         + ", ReportCollectionID: " + (lUserRightsSet.ReportCollectionID == null ? "NULL" : lUserRightsSet.ReportCollectionID.Value.ToString())
                                                         + ", UserID: " + lUserRightsSet.UserID
                                            , null);
                            RollbackTransactions(lTransaction);
                            aStatus = Status_UserRightsSetSaving.Error_PreparingValues;
                            return false;
                        }
                    }

                    // Each right is copied only when its ChangeTo_ flag is set, so unflagged
                    // rights keep their stored values on an existing row and entity defaults on a
                    // new one.
                    if (aUnsavedChanges.ChangeTo_IsOwner)
                        lUserRightsSet.IsOwner = aUnsavedChanges.IsOwner;
                    if (aUnsavedChanges.ChangeTo_IsEntityAdmin)
                        lUserRightsSet.IsEntityAdmin = aUnsavedChanges.IsEntityAdmin;
                    if (aUnsavedChanges.ChangeTo_AllowContentCreation)
                        lUserRightsSet.AllowContentCreation = aUnsavedChanges.AllowContentCreation;
                    if (aUnsavedChanges.ChangeTo_AllowEdit)
                        lUserRightsSet.AllowEdit = aUnsavedChanges.AllowEdit;
                    if (aUnsavedChanges.ChangeTo_AllowRead)
                        lUserRightsSet.AllowRead = aUnsavedChanges.AllowRead;
                    if (aUnsavedChanges.ChangeTo_IsEnabled)
                        lUserRightsSet.IsEnabled = aUnsavedChanges.IsEnabled;
                    if (aUnsavedChanges.ChangeTo_IsVisible)
                        lUserRightsSet.IsVisible = aUnsavedChanges.IsVisible;

                    try
                    {
                        // This tests IsOwner itself, not ChangeTo_IsOwner, so it runs whenever the
                        // incoming value is true. Every other user's set with the same project and
                        // collection ids loses IsOwner, and those edits are saved with this set in
                        // one SaveChanges.
                        if (aUnsavedChanges.IsOwner)
                        {
                            var lOthers = aContext.UserRightsSets.Where(s => s.UserID != lUserRightsSet.UserID && s.ProjectID == lUserRightsSet.ProjectID && s.ReportCollectionID == lUserRightsSet.ReportCollectionID && s.IsOwner).ToList();
                            foreach (var item in lOthers)
                                item.IsOwner = false;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The rethrow sends the exception to the outer catch, which rolls back and
                        // reports Error_PreparingValues.
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserRightsSet", "Error adding new User to Group.");
                        throw;
                    }
                    // Deletion only sets the IsDeleted column; the row itself stays in the table.
                    if (aUnsavedChanges.ChangeTo_IsDeleted)
                    {
                        lUserRightsSet.IsDeleted = aUnsavedChanges.IsDeleted;
                        lWorkLogAction = WorkLogMethod.Delete;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception from lookup, refresh or staging ends here. Nothing has been
                    // saved yet, so rolling back discards only the pending transaction.
                    RollbackTransactions(lTransaction);
                    aStatus = Status_UserRightsSetSaving.Error_PreparingValues;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserRightsSet", "Error preparing UserRightsSet.", ex);
                    return false;
                }

                try
                {
                    // Writes the staged inserts and updates inside the open transaction; they
                    // become permanent only after the commit below.
                    aContext.SaveChanges();
                }
                catch (System.Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_UserRightsSetSaving.Error_SaveChanges;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserRightsSet", "Could not save UserRightsSet.", ex);
                    return false;
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveUserRightsSet", "Committing to GartetixX.");
                    // On a commit failure the status is set before the rollback is attempted, so
                    // the status survives even if the rollback also has trouble.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveUserRightsSet", "Committed to GartetixX");
                }
                catch (System.Exception ex)
                {
                    aStatus = Status_UserRightsSetSaving.Error_CommittingTransaction;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserRightsSet", "Error while commit User Transaction to GartetixX.", ex);
                    RollbackTransactions(lTransaction);
                    return false;
                }

                try
                {
                    // The work log is built only after the commit, so a failure from here on
                    // cannot undo the saved rights. lEntityComplete is never filled, so it adds
                    // nothing to the texts below.
                    string lWorkLogActionDescription = string.Empty;
                    string lUserDescription = string.Empty;
                    string lEntityType = "Default Right";
                    string lEntityComplete = string.Empty;
                    string lEntitySecondComplete = string.Empty;
                    string lDetails = string.Empty;

                    // Turns the chosen WorkLogMethod into the verb that starts the log text.
                    switch (lWorkLogAction)
                    {
                        case WorkLogMethod.New: lWorkLogActionDescription = "New"; break;
                        case WorkLogMethod.Edit: lWorkLogActionDescription = "Edit"; break;
                        case WorkLogMethod.Delete: lWorkLogActionDescription = "Delete"; break;
                    }

                    // A user missing here still produces a log line, with the text NULL in place
                    // of the user name.
                    var lUser = aContext.Users.FirstOrDefault(s => s.UserID == lUserRightsSet.UserID);
                    if (lUser != null)
                        lUserDescription = lUser.UserName;
                    else
                        lUserDescription = "NULL";

                    // With a project id, the project text is used without parentheses.
                    if (lUserRightsSet.ProjectID != null)
                    {
                        lEntityType = "Project";
                        var lProject = aContext.Projects.FirstOrDefault(s => s.ProjectID == lUserRightsSet.ProjectID.Value);
                        if (lProject != null)
                            lEntitySecondComplete = lProject.ProjectComplete;
                        else
                            lEntitySecondComplete = "NULL";
                    }
                    // This runs after the project branch, so when both ids are set it wins.
                    // Example: ProjectID 3 and ReportCollectionID 7 give entity type Collection
                    // and the text " (collection name)".
                    if (lUserRightsSet.ReportCollectionID != null)
                    {
                        lEntityType = "Collection";
                        var lReportCollection = aContext.ReportCollections.FirstOrDefault(s => s.ReportCollectionID == lUserRightsSet.ReportCollectionID.Value);
                        if (lReportCollection != null)
                            lEntitySecondComplete = " (" + lReportCollection.CollectionComplete + ")";
                        else
                            lEntitySecondComplete = " (" + "NULL" + ")";
                    }

                    // Delete entries use a short removal text; every other action lists the rights
                    // that were flagged as changed.
                    if (lWorkLogAction != WorkLogMethod.Delete)
                    {
                        List<string> lDetailList = new List<string>();

                        // Unflagged rights still add empty strings, which the space join keeps.
                        // Example: if only AllowRead changed to true, the details are four spaces,
                        // "Allow Read: True", then two spaces.
                        var lIsOwner = aUnsavedChanges.ChangeTo_IsOwner ? "Is Owner: " + aUnsavedChanges.IsOwner.ToString() : string.Empty;
                        lDetailList.Add(lIsOwner);
                        var lIsEntityAdmin = aUnsavedChanges.ChangeTo_IsEntityAdmin ? "Is Admin: " + aUnsavedChanges.IsEntityAdmin.ToString() : string.Empty;
                        lDetailList.Add(lIsEntityAdmin);
                        var lAllowContentCreation = aUnsavedChanges.ChangeTo_AllowContentCreation ? "Allow Content Creation: " + aUnsavedChanges.AllowContentCreation.ToString() : string.Empty;
                        lDetailList.Add(lAllowContentCreation);
                        var lAllowEdit = aUnsavedChanges.ChangeTo_AllowEdit ? "Allow Edit: " + aUnsavedChanges.AllowEdit.ToString() : string.Empty;
                        lDetailList.Add(lAllowEdit);
                        var lAllowRead = aUnsavedChanges.ChangeTo_AllowRead ? "Allow Read: " + aUnsavedChanges.AllowRead.ToString() : string.Empty;
                        lDetailList.Add(lAllowRead);
                        var lIsEnabled = aUnsavedChanges.ChangeTo_IsEnabled ? "Is Enabled: " + aUnsavedChanges.IsEnabled.ToString() : string.Empty;
                        lDetailList.Add(lIsEnabled);
                        var lIsVisible = aUnsavedChanges.ChangeTo_IsVisible ? "Is Visible: " + aUnsavedChanges.IsVisible.ToString() : string.Empty;
                        lDetailList.Add(lIsVisible);

                        // Seven entries always give six separating spaces, whichever rights
                        // changed.
                        lDetails = string.Join(" ", lDetailList);

                        string lLogMethod = lWorkLogActionDescription;
                        string lLoginUser = lUserDescription + "(" + lUserRightsSet.UserID + ")";
                        string lEntityDescription = lEntityType;
                        string lEntityDescription2 = lEntitySecondComplete;
                        // Example for an edit with ProjectID set and user id 12: "Edit Rights for
                        // <name>(12) in Project <project text> - <details>". For a collection
                        // there are two spaces before the parenthesised name, because
                        // lEntityComplete is empty.
                        string lDescription = lLogMethod + " Rights for " + lLoginUser + " in " + lEntityDescription + " " + lEntityComplete + lEntityDescription2 + " - " + lDetails;
                        // The same text goes to the work log under the Rights module, credited to
                        // the current user, and to the environment log at Info level.
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Rights, lWorkLogAction, lDescription, aEnvironment.CurrentUserId, true);
                        aEnvironment.Log(GartetixX.Log.ErrorLogLevel.Info, "XControllerSave.SaveUserRightsSet", lDescription);
                    }
                    else
                    {
                        // Builds the removal text from the same user and entity parts, with no
                        // details list.
                        string lDeleteDescription = "Removed RightsSet for User " + lUserDescription + "(" + lUserRightsSet.UserID + ")" + " in " + lEntityType + " " + lEntityComplete + lEntitySecondComplete;
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Rights, lWorkLogAction, lDeleteDescription, aEnvironment.CurrentUserId, true);
                        aEnvironment.Log(GartetixX.Log.ErrorLogLevel.Info, "XControllerSave.SaveUserRightsSet", lDeleteDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    // The rights are already committed, so only the status records this failure;
                    // the method still returns true.
                    aStatus = Status_UserRightsSetSaving.Error_SavingWorkLog;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserRightsSet", "Error while commit User-WorkLog.", ex);
                    //returning TRUE as UserRightsSet was saved successfully
                }
            }

            // Promotes the untouched NoErrors status to Successfull; any error status set earlier
            // is left as it is.
            if (aStatus == Status_UserRightsSetSaving.NoErrors)
                aStatus = Status_UserRightsSetSaving.Successfull;

            return true;
        }

        /// <summary>
        /// Ends the licence use for a user name. It closes the linked licence log entry with the
        /// current time and the current user as the admin who took it offline, deletes the usage
        /// row, then saves and commits. When no usage matches, only an Info line is logged, and the
        /// empty save and commit still lead to true with Successfull.
        /// </summary>
        public static bool DeleteLicenceUsageForUserName(CurrentUserEnvironment aEnvironment, string aUserName, Entities aContext, out Status_LicenceUsage aStatus)
        {
            aStatus = Status_LicenceUsage.NoErrors;

            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // Matches the first usage with this exact user name; any further matches are
                    // left untouched.
                    LicenceUsage lLicenceUsage = aContext.LicenceUsages.FirstOrDefault(s => s.GartetixUserName == aUserName);

                    if (lLicenceUsage != null)
                    {
                        // The log entry is optional: if it is missing, the usage is still deleted
                        // without a closing timestamp.
                        LicenceLog lLicenceLog = aContext.LicenceLogs.FirstOrDefault(s => s.LicenceLogID == lLicenceUsage.LicenceLogID);
                        if (lLicenceLog != null)
                        {
                            // Uses local server time, not UTC.
                            lLicenceLog.EndDateTime = DateTime.Now;
                            lLicenceLog.TakenOfflineByID = aEnvironment.CurrentUserId;
                            lLicenceLog.TakenOfflineByAdmin = true;
                        }

                        // Marking the entry Deleted makes the SaveChanges below remove the row
                        // instead of flagging it.
                        aContext.Entry(lLicenceUsage).State = EntityState.Deleted;
                    }
                    else
                        aEnvironment.Log(ErrorLogLevel.Info, "XControllerSave.DeleteLicenceUsageForUserName", "LicenceUsage for " + aUserName + " not found for deleting.");
                }
                catch (Exception ex)
                {
                    // Only the lookup and staging above can fail here, so the rollback discards
                    // nothing that has been written.
                    RollbackTransactions(lTransaction);
                    aStatus = Status_LicenceUsage.Error_SettingDeleted;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.DeleteLicenceUsageForUserName", "Error setting deleted state for LicenceUsage for " + aUserName, ex);
                    return false;
                }

                try
                {
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_LicenceUsage.Error_SaveChanges;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.DeleteLicenceUsageForUserName", "Could not delete LicenceUsage for " + aUserName, ex);
                    return false;
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.DeleteLicenceUsageForUserName", "Committing to GartetixX.");
                    // On commit failure the status is set first and a rollback is attempted before
                    // returning false.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.DeleteLicenceUsageForUserName", "Committed to GartetixX");
                }
                catch (Exception ex)
                {
                    aStatus = Status_LicenceUsage.Error_CommittingTransaction;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.DeleteLicenceUsageForUserName", "Error while commit User Transaction to GartetixX.", ex);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            if (aStatus == Status_LicenceUsage.NoErrors)
                aStatus = Status_LicenceUsage.Successfull;

            return true;
        }

        /// <summary>
        /// Adds or removes one watch item on a user. A missing item with aDeleteWatchItem false is
        /// created, and an existing item with aDeleteWatchItem true is deleted; the other two cases
        /// change nothing and skip the save and commit. Any exception rolls back and returns false,
        /// keeping the status from the phase that failed. On success the status stays NoErrors and
        /// is not changed to Successfull.
        /// </summary>
        public static bool SaveUserTaskWatchItem(CurrentUserEnvironment aEnvironment, int aUserId, int aEntityId, TaskWatchType aType, bool aEntityIsUser, bool aDeleteWatchItem, Entities aContext, bool aUseMessageProgress, out Status_UserSaving aStatus)
        {
            aStatus = Status_UserSaving.NoErrors;

            // Becomes false only in the outer catch, so any exception in the method leads to a
            // false return.
            bool lSuccess = true;
            // Set only when an item is created or deleted; it decides whether the work log, save
            // and commit run at all.
            bool lSaveChanges = false;

            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    User lUser = null;
                    TaskWatchItem lTaskWatchItem = null;

                    #region Refresh user
                    try
                    {
                        Status_UserRefresh lStatus;
                        // The status returned by the refresh is not checked here; only an
                        // exception counts as a failure. If lUser comes back null, the lookup
                        // below throws and is reported as Error_ApplyingTaskWatchItemValues.
                        XControllerRefreshEntity.RefreshUserFromContext(aEnvironment, aUserId, aContext, out lUser, out lStatus);
                        if (aUseMessageProgress)
                            Message.MessageProgress.Step();
                    }
                    catch (System.Exception ex)
                    {
                        aStatus = Status_UserSaving.Error_RefreshingUser;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserTaskWatchItem", "Error during refreshing User for UserID: " + aUserId);
                        throw;
                    } 
                    #endregion

                    #region Apply TaskWatchItem
                    try
                    {
                        // Each type matches on its own id column together with EntityIsUser, so
                        // one entity id can have separate user and non-user watch items. An
                        // unhandled type leaves the item null, and when not deleting, a new item
                        // is then created with only EntityIsUser set.
                        switch (aType)
                        {
                            case TaskWatchType.Attribute:
                                lTaskWatchItem = lUser.TaskWatchItems.FirstOrDefault(s => s.AttributeID == aEntityId && s.EntityIsUser == aEntityIsUser);
                                break;
                            case TaskWatchType.AttributeOption:
                                lTaskWatchItem = lUser.TaskWatchItems.FirstOrDefault(s => s.AttributeOptionID == aEntityId && s.EntityIsUser == aEntityIsUser);
                                break;
                            case TaskWatchType.Employee:
                                lTaskWatchItem = lUser.TaskWatchItems.FirstOrDefault(s => s.EmployeeID == aEntityId && s.EntityIsUser == aEntityIsUser);
                                break;
                            case TaskWatchType.EmployeeProjectData:
                                lTaskWatchItem = lUser.TaskWatchItems.FirstOrDefault(s => s.EmployeeProjectDataID == aEntityId && s.EntityIsUser == aEntityIsUser);
                                break;
                            case TaskWatchType.Company:
                                lTaskWatchItem = lUser.TaskWatchItems.FirstOrDefault(s => s.CompanyID == aEntityId && s.EntityIsUser == aEntityIsUser);
                                break;
                            case TaskWatchType.CompanyProjectData:
                                lTaskWatchItem = lUser.TaskWatchItems.FirstOrDefault(s => s.CompanyProjectDataID == aEntityId && s.EntityIsUser == aEntityIsUser);
                                break;
                            case TaskWatchType.Project:
                                lTaskWatchItem = lUser.TaskWatchItems.FirstOrDefault(s => s.ProjectID == aEntityId && s.EntityIsUser == aEntityIsUser);
                                break;
                            default:
                                break;
                        }

                        if (aUseMessageProgress)
                            Message.MessageProgress.Step();

                        // Creation is skipped when a delete is requested for a watch item that
                        // does not exist.
                        if (lTaskWatchItem == null)
                        {
                            if (!aDeleteWatchItem)
                            {
                                lSaveChanges = true;
                                lTaskWatchItem = new TaskWatchItem();
                                lTaskWatchItem.EntityIsUser = aEntityIsUser;

                                switch (aType)
                                {
                                    case TaskWatchType.Attribute:
                                        lTaskWatchItem.AttributeID = aEntityId;
                                        break;
                                    case TaskWatchType.AttributeOption:
                                        // An option watch also stores the option's parent
                                        // AttributeID. If no option has this id, the next line
                                        // throws, which leads to this catch and then the outer
                                        // rollback.
                                        AttributeOption lAttributeOption = aContext.AttributeOptions.FirstOrDefault(s => s.AttributeOptionID == aEntityId);
                                        lTaskWatchItem.AttributeID = lAttributeOption.AttributeID;
                                        lTaskWatchItem.AttributeOptionID = aEntityId;
                                        break;
                                    case TaskWatchType.Employee:
                                        lTaskWatchItem.EmployeeID = aEntityId;
                                        break;
                                    case TaskWatchType.EmployeeProjectData:
                                        lTaskWatchItem.EmployeeProjectDataID = aEntityId;
                                        break;
                                    case TaskWatchType.Company:
                                        lTaskWatchItem.CompanyID = aEntityId;
                                        break;
                                    case TaskWatchType.CompanyProjectData:
                                        lTaskWatchItem.CompanyProjectDataID = aEntityId;
                                        break;
                                    case TaskWatchType.Project:
                                        lTaskWatchItem.ProjectID = aEntityId;
                                        break;
                                    default:
                                        break;
                                }

                                lTaskWatchItem.CreationDate = DateTime.Now;
                                lTaskWatchItem.CreatedByID = aEnvironment.CurrentUserId;

                                // Adding the item to the user's collection is what makes the save
                                // below insert it for this user.
                                lUser.TaskWatchItems.Add(lTaskWatchItem);

                                if (aUseMessageProgress)
                                    Message.MessageProgress.Step();
                            }
                        }
                        else
                        {
                            // An existing item is left unchanged when it is not being deleted.
                            if (aDeleteWatchItem)
                            {
                                lSaveChanges = true;
                                // The deletion date and author are set, but the entry is also
                                // marked Deleted, so the save removes the row.
                                lTaskWatchItem.DeletionDate = DateTime.Now;
                                lTaskWatchItem.DeletedByID = aEnvironment.CurrentUserId;
                                aContext.Entry(lTaskWatchItem).State = EntityState.Deleted;

                                if (aUseMessageProgress)
                                    Message.MessageProgress.Step();
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        aStatus = Status_UserSaving.Error_ApplyingTaskWatchItemValues;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserTaskWatchItem", "Error during setting TaskWatchItemValues for UserID: " + aUserId);
                        throw;
                    } 
                    #endregion

                    if (lSaveChanges)
                    {
                        try
                        {
                            // The work log is appended and committed before SaveChanges. For a
                            // removal, the text includes the id of the existing item.
                            if (!aDeleteWatchItem)
                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Edit, "Saving new TaskWatchItem: Type: " + aType.ToString() + " EnityID " + aEntityId + " EntityIsUser " + aEntityIsUser, aUserId);
                            else
                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Edit, "Removing TaskWatchItemID " + lTaskWatchItem.TaskWatchItemID + " Type " + aType.ToString() + " EntityID " + aEntityId + " EntityIsUser " + aEntityIsUser, aUserId);

                            WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);

                            if (aUseMessageProgress)
                                Message.MessageProgress.Step();
                        }
                        catch (System.Exception ex)
                        {
                            // A work-log failure does not throw, so the save and commit still run.
                            // If they succeed, the method returns true with Error_SavingWorkLog.
                            aStatus = Status_UserSaving.Error_SavingWorkLog;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserTaskWatchItem for: " + aUserId.ToString(), "Error while committing User/TaskWatchItem-WorkLog.");
                        }

                        try
                        {
                            // The modified stamp is set on both new and deleted items right before
                            // the save.
                            lTaskWatchItem.LastModifiedDate = DateTime.Now;
                            lTaskWatchItem.LastModifiedByID = aEnvironment.CurrentUserId;
                            aContext.SaveChanges();

                            if (aUseMessageProgress)
                                Message.MessageProgress.Step();
                        }
                        catch (System.Exception ex)
                        {
                            // Rethrown so that the outer catch rolls back and returns false with
                            // this status.
                            aStatus = Status_UserSaving.Error_SaveChanges;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserTaskWatchItem for: " + aUserId.ToString(), "Error during SaveChanges.");
                            throw;
                        }

                        try
                        {
                            aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveUserTaskWatchItem for: " + aUserId.ToString(), "Committing to GartetixX.");
                            aContext.CommitAndDispose(lTransaction);
                            aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveUserTaskWatchItem for: " + aUserId.ToString(), "Committed to GartetixX");

                            if (aUseMessageProgress)
                                Message.MessageProgress.Step();
                        }
                        catch (System.Exception ex)
                        {
                            aStatus = Status_UserSaving.Error_CommittingTransaction;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserTaskWatchItem for: " + aUserId.ToString(), "Error while commit TaskItem Transaction.");
                            // Rethrown so that the outer catch attempts a rollback and returns
                            // false with Error_CommittingTransaction.
                            throw;
                        }
                    }
                    else if (aUseMessageProgress)
                    {
                        // These three steps stand in for the work-log, save and commit steps of
                        // the branch above when nothing changed.
                        Message.MessageProgress.Step();
                        Message.MessageProgress.Step();
                        Message.MessageProgress.Step();
                    }

                    #region Refrash Taks
                    // Reloads the item by id whenever the call was not a delete, both after a
                    // creation and when an existing item was left unchanged. This runs after the
                    // commit, so an exception here returns false even though the change was
                    // already committed.
                    if (!aDeleteWatchItem)
                    {
                        try
                        {
                            Status_UserRefresh lStatus;
                            XControllerRefreshEntity.RefreshTaskWatchItemFromContext(aEnvironment, lTaskWatchItem.TaskWatchItemID, aContext, out lTaskWatchItem, out lStatus);
                            if (aUseMessageProgress)
                                Message.MessageProgress.Step();
                        }
                        catch (System.Exception ex)
                        {
                            aStatus = Status_UserSaving.Error_RefreshingWatchItem;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserTaskWatchItem", "Error during refreshing TaskWatchItem for UserID: " + lTaskWatchItem.TaskWatchItemID);
                            throw;
                        }
                    } 
                    #endregion
                }
                catch (System.Exception ex)
                {
                    // Keeps the status set by the inner phase that failed and falls back to
                    // Error_Unspecified only when no phase set one.
                    RollbackTransactions(lTransaction);
                    if (aStatus == Status_UserSaving.NoErrors)
                        aStatus = Status_UserSaving.Error_Unspecified;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserTaskWatchItem", "Error during handling TaskWatchItem for UserID: " + aUserId);
                    lSuccess = false;
                }
            }

            return lSuccess;
        }

        /// <summary>
        /// Wraps one report id into an add list or a remove list, leaving the other list empty, and
        /// hands both to the list-based overload. aStatus is the status returned by that call.
        /// </summary>
        public static void SaveUserReadReportItems(CurrentUserEnvironment aEnvironment, Entities aContext, int aItemId, bool aAddItemToList, int aUserId, out Status_UserSaving aStatus)
        {
            aStatus = Status_UserSaving.NoErrors;

            List<int> lReportAddIDList = new List<int>();
            List<int> lReportRemoveIDList = new List<int>();

            if (aAddItemToList)
                lReportAddIDList.Add(aItemId);
            else
                lReportRemoveIDList.Add(aItemId);

            SaveUserReadReportItems(aEnvironment, aContext, lReportAddIDList, lReportRemoveIDList, aUserId, out aStatus);
        }
    }
}
