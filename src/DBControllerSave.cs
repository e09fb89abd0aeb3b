/*
 * Saves a user or group entity from a change-tracking object, applying only the fields whose
 * ChangeTo flags are set. SaveUser runs inside one database transaction: it loads or creates the
 * entity, applies field, membership, deletion, activity and rights changes, then calls SaveChanges
 * and commits. Any failure before or during the commit rolls back, sets a specific status and
 * returns false. Work-log entries are appended along the way and handed to LogBulkCommit only
 * after a successful commit. The list overload of SaveUserRightsSet forwards each item to the
 * single-item overload and collects only the failures.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;

using Gartetix.GartetixX.Crypto;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Saves the User. Can be either used to create a new User or save User CoreData.
        /// Only fields flagged as changed in UnsavedChanges are applied to the User-DBEntity.
        /// Returns true on proper save.
        /// </summary>
        /// <returns>On success return true.</returns>
        /// <param name="aUserId">Chosen UserID to indentify User to be saved to DB.</param>
        /// <param name="aUnsavedChanges">UnsavedChanges-Object indicating state of things to be saved.</param>
        public static bool SaveUser(CurrentUserEnvironment aEnvironment, int aUserId,
                                    UnsavedChanges.UnsavedChanges_User aUnsavedChanges, 
                                    Entities aContext, out Status_UserSaving aStatus)
        {
            aStatus = Status_UserSaving.NoErrors;

            // Holds the core-data change descriptions. They are joined into one work-log line
            // after the commit, and only for existing users.
            List<string> vLogEntryCollection = new List<string>();
            // Assigned either from RefreshUserFromContext or as a freshly added entity. Every
            // later step reads and writes this one instance.
            User lUser = null;


            // One transaction spans every step up to CommitAndDispose. Each failure path calls
            // RollbackTransactions on it before returning false.
            using (var lTransaction = aContext.Database.BeginTransaction())
            {

                // GET OBJEKT //
                try
                {
                    // For existing users the helper loads the entity and sets aStatus itself. A
                    // false result returns at once, passing that status back to the caller
                    // unchanged.
                    if (!aUnsavedChanges.NewUser)
                    {
                        if (!RefreshUserFromContext(aEnvironment, aUserId, aContext, out lUser, out aStatus))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Create new User //
                        lUser = new User();
                        // Adding the new entity to the Users set here means SaveChanges inserts
                        // it. It also lets the group-membership steps below attach it before it
                        // has been saved.
                        aContext.Users.Add(lUser);
                    }
                    
                    // Set USERNAME //
                    if (aUnsavedChanges.ChangeTo_UserName)
                    {
                        lUser.UserName = aUnsavedChanges.UserName;
                        // Logs the value as now stored on the entity. The same pattern applies to
                        // the other core-data fields.
                        vLogEntryCollection.Add($"UserName: {lUser.UserName}");
                    }

                    // Set FULLNAME //
                    if (aUnsavedChanges.ChangeTo_FullName)
                    {
                        lUser.FullName = aUnsavedChanges.FullName;
                        vLogEntryCollection.Add($"FullName: {lUser.FullName}");
                    }

                    // Set WINDOWSSID //
                    if (aUnsavedChanges.ChangeTo_WindowsUserSID)
                    {
                        lUser.WindowsUserSID = aUnsavedChanges.WindowsUserSID;
                        vLogEntryCollection.Add($"WindowsSID: {lUser.WindowsUserSID}");
                    }

                    // Set DOMAINNAME //
                    if (aUnsavedChanges.ChangeTo_DomainName)
                    {
                        lUser.DomainName = aUnsavedChanges.DomainName;
                        vLogEntryCollection.Add($"DomainName: {lUser.DomainName}");
                    }

                    // Set OFFLINEMODEAVAILABLE //
                    if (aUnsavedChanges.ChangeTo_OfflineModeAvailable)
                    {
                        lUser.OfflineModeAvailable = aUnsavedChanges.OfflineModeAvailable;
                        // A null value is recorded as "Default" in the change log, and any other
                        // value as its ToString text.
                        vLogEntryCollection.Add($"OfflineModeAvailable: {(lUser.OfflineModeAvailable == null ? "Default" : aUnsavedChanges.OfflineModeAvailable.Value.ToString())}");
                    }

                    // Set PASSWORD //
                    if (aUnsavedChanges.ChangeTo_Password)
                    {
                        // Only the result of PasswordHash.CreateHash is stored. Neither log
                        // message below includes the password, only the user's name and ID.
                        lUser.Password = PasswordHash.CreateHash(aUnsavedChanges.Password);
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Flow, $"Setting new Password for User {lUser.UserName} ID {lUser.ID}", aEnvironment.CurrentUserId);
                        aEnvironment.Log(ErrorLogLevel.INFO, $"XControllerSave.SaveUser", $"Setting new Password for User {lUser.UserName} ID {lUser.ID}");
                    }

                    // Set ISGROUP //
                    if (aUnsavedChanges.ChangeTo_IsGroup)
                    {
                        // This runs before the deletion, activity and collab-rights steps because
                        // each of them branches on lUser.IsGroup. A change to IsGroup in the same
                        // save therefore affects how those steps behave.
                        lUser.IsGroup = aUnsavedChanges.IsGroup;
                    }

                    // Set REMOVEDFROMGROUPIDS //
                    try
                    {
                        if (aUnsavedChanges.ChangeTo_RemovedFromGroups)
                        {
                            foreach (var lParentGroupId in aUnsavedChanges.RemovedFromGroupIds)
                            {
                                // The Include loads the group's member collection, so the
                                // membership check below tests the stored members. A group ID with
                                // no match, or one pointing to a non-group, is skipped without
                                // error.
                                User lParentGroup = aContext.Users.Include(s => s.UsersInThisGroup)
                                                                    .FirstOrDefault(s => s.UserID == lParentGroupId && s.IsGroup == true);

                                if (lParentGroup != null)
                                {
                                    // The entity is removed only when it is a current member. Only
                                    // then are the work-log and info entries written, so IDs of
                                    // groups it never belonged to leave no trace.
                                    if (lParentGroup.UsersInThisGroup.Any(s => s.UserID == lUser.UserID) == true)
                                    {
                                        lParentGroup.UsersInThisGroup.Remove(lUser);
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Flow, $"User {lUser.UserName} ID {lUser.ID} removed from Group {lParentGroup.UserName} ID {lParentGroup.UserID}", aEnvironment.CurrentUserId);
                                        aEnvironment.Log(ErrorLogLevel.INFO, $"XControllerSave.SaveUser", $"User {lUser.UserName} ID {lUser.ID} removed from Group {lParentGroup.UserName} ID {lParentGroup.UserID}");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Logs the error and rethrows, so the outer catch rolls back the
                        // transaction and reports Error_PreparingNewUser.
                        aEnvironment.Log(ErrorLogLevel.ERROR, $"XControllerSave.SaveUser", $"Error adding new User to Group.");
                        throw;
                    }


                    // Set ADDEDTO GROUPIDS //
                    try
                    {
                        if (aUnsavedChanges.ChangeTo_AddedToGroups)
                        {
                            foreach (var lParentGroupId in aUnsavedChanges.AddedToGroupIds)
                            {
                                // Unlike the removal step, this query has no Include for
                                // UsersInThisGroup. Only rows flagged IsGroup can be chosen as the
                                // parent.
                                User vParentGroup = aContext.Users.FirstOrDefault(s => s.UserID == lParentGroupId && s.IsGroup == true);

                                if (vParentGroup != null)
                                {
                                    // The duplicate check keeps the user from being added twice to
                                    // the same group. The log lines that follow are written for
                                    // every existing group, even if the user was already a member.
                                    if (vParentGroup.UsersInThisGroup.Any(s => s.UserID == lUser.UserID) == false)
                                    {
                                        vParentGroup.UsersInThisGroup.Add(lUser);
                                    }
                                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Flow, $"User {lUser.UserName} ID {lUser.ID} added to Group {vParentGroup.UserName} ID {vParentGroup.UserID}", aEnvironment.CurrentUserId);
                                    aEnvironment.Log(ErrorLogLevel.INFO, $"XControllerSave.SaveUser", $"User {lUser.UserName} ID {lUser.ID} added to Group {vParentGroup.UserName} ID {vParentGroup.UserID}");
                                }

                            }
                        }
                    }
                    catch (Exception)
                    {
                        aEnvironment.Log(ErrorLogLevel.ERROR, $"XControllerSave.SaveUser", $"Error adding new User to Group.");
                        // Rethrows to the outer catch, which rolls back everything applied so far
                        // in this save.
                        throw;
                    }

                    // Set ISDELETED //
                    if (aUnsavedChanges.ChangeTo_IsDeleted)
                    {
                        // Override IsActive-State //
                        if (lUser.IsGroup)
                        {
                            // Only the group branch copies IsDeleted from the changes. The later
                            // rights-set step checks lUser.IsDeleted, which for a non-group is
                            // whatever value the entity already holds.
                            lUser.IsDeleted = aUnsavedChanges.IsDeleted;

                            if (lUser.IsDeleted == true)
                            {
                                // When a group is deleted, all of its member links are dropped.
                                // The member user rows themselves stay in place.
                                lUser.UsersInThisGroup.Clear();
                            }

                            // This entry is written whenever ChangeTo_IsDeleted is set on a group,
                            // including when IsDeleted is false.
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Flow, $"Group {lUser.UserName} ID {lUser.UserID} was deleted", aEnvironment.CurrentUserId);
                        }
                        else if (lUser.IsGroup == false)
                        {
                            // Mask Textual UserInformation //
                            string vDeleteString = string.Empty;

                            // The mask has one asterisk per character of the name, or three
                            // asterisks for a null or empty name. For example, "anna" becomes
                            // "****".
                            if (lUser.UserName != null && lUser.UserName.Length > 0)
                                vDeleteString = vDeleteString.PadLeft(lUser.UserName.Length, '*');
                            else
                                vDeleteString = vDeleteString.PadLeft(3, '*');
                            lUser.UserName = vDeleteString;

                            // vDeleteString is reused, and PadLeft never shortens a string, so the
                            // FullName mask is at least as long as the UserName mask. For example,
                            // with UserName "anna" and FullName "Al", FullName becomes "****".
                            // With a null FullName it also stays "****".
                            if (lUser.FullName != null && lUser.FullName.Length > 0)
                                vDeleteString = vDeleteString.PadLeft(lUser.FullName.Length, '*');
                            else
                                vDeleteString = vDeleteString.PadLeft(3, '*');
                            lUser.FullName = vDeleteString;

                            lUser.DomainName = string.Empty;
                            lUser.WindowsUserSID = string.Empty;

                            // Clear Settings //
                            lUser.Settings = string.Empty;

                            // The log entry is written after masking, so it shows the asterisk
                            // string rather than the old name.
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Flow, $"User {lUser.UserName} ID {lUser.UserID} was masked(deleted)", aEnvironment.CurrentUserId);
                        }

                        // This info entry is written for both groups and plain users, after their
                        // branch has run.
                        aEnvironment.Log(ErrorLogLevel.INFO, $"XControllerSave.SaveUser", $"User {lUser.UserName} ID {lUser.ID} deleted");

                        // Delete corresponding Rightssets //
                        if (lUser.IsDeleted == true)
                        {
                            // The rights sets are loaded explicitly so the loop flags every stored
                            // set for this user. Each set is marked with IsDeleted, not removed
                            // from the database.
                            aContext.Entry(lUser)
                                    .Collection(p => p.UserRightsSets)
                                    .Load();

                            foreach (var lRightsSet in lUser.UserRightsSets)
                                lRightsSet.IsDeleted = true;
                        }

                        // Also Set inactive //
                        aUnsavedChanges.ChangeTo_IsActive = true;
                        // This changes the caller's object, not just a local copy, so the IsActive
                        // step below always deactivates a deleted entity. That step must therefore
                        // run after this block.
                        aUnsavedChanges.IsActive = false;
                        lUser.IsActive = false;
                    }

                    // Set IsActive //
                    try
                    {
                        // This runs either because the caller flagged an activity change or
                        // because the deletion step above forced one.
                        if (aUnsavedChanges.ChangeTo_IsActive)
                        {
                            lUser.IsActive = aUnsavedChanges.IsActive;

                            // Deactivating a plain user removes it from all its groups.
                            // Deactivating a group keeps its members.
                            if (lUser.IsActive == false && lUser.IsGroup == false)
                            {
                                // Remove user from Groups on inactive state
                                aContext.Entry(lUser)
                                        .Collection(p => p.GroupsForThisUser)
                                        .Load();
                                // GroupsForThisUser is loaded first so that Clear removes every
                                // stored membership, not just those already in memory.
                                lUser.GroupsForThisUser.Clear();
                            }

                            var vInactvie = lUser.IsActive == true ? "Active" : "Inactive";

                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Flow, $"User {lUser.UserName} ID {lUser.UserID} set to {vInactvie}", aEnvironment.CurrentUserId);
                        }
                    }
                    catch (Exception)
                    {
                        aEnvironment.Log(ErrorLogLevel.ERROR, $"XControllerSave.SaveUser", $"Error while handling IsActive-State.");
                        throw;
                    }

                    // Set NotificattionSystemSetting //
                    try
                    {
                        if (aUnsavedChanges.ChangeTo_NotificationSystemSetting)
                        {
                            // This is logged before the assignment so the entry can show both the
                            // old and the new setting.
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Flow, $"User {lUser.UserName} ID {lUser.UserID} NotificationSystemSetting set from {lUser.NotificationSystemSetting} to {aUnsavedChanges.NotificationSystemSetting}", aEnvironment.CurrentUserId);

                            lUser.NotificationSystemSetting = aUnsavedChanges.NotificationSystemSetting;
                        }
                    }
                    catch (Exception)
                    {
                        aEnvironment.Log(ErrorLogLevel.ERROR, $"XControllerSave.SaveUser", $"Error while handling NotificationSystemSetting.");
                        throw;
                    }

                    // Set GlobalRights //
                    try
                    {
                        // A new entity starts with all seven rights set to null before the flagged
                        // values are applied. Any right left unflagged therefore stays null, which
                        // the summary shows as "Default".
                        if (aUnsavedChanges.NewUser == true)
                        {
                            lUser.RightsIsCentralRightsAdmin = null;
                            lUser.RightsCreateProjects = null;
                            lUser.RightsDeleteProjects = null;
                            lUser.RightsModifyLayout = null;
                            lUser.RightsAssignLayout = null;
                            lUser.RightsCentralAddressBook = null;
                            lUser.RightsIsCollab = null;
                        }

                        // Collects one text fragment per applied right. The fragments are joined
                        // with spaces into a single log line.
                        List<string> vRightsSummery = new List<string>();

                        if (aUnsavedChanges.ChangeTo_RightsIsCentralRightsAdmin == true)
                        {
                            lUser.RightsIsCentralRightsAdmin = aUnsavedChanges.RightsIsCentralRightsAdmin;
                            vRightsSummery.Add($"Central RightsAdmin: {(lUser.RightsIsCentralRightsAdmin == null ? "Default" : lUser.RightsIsCentralRightsAdmin.Value.ToString())}");
                        }

                        if (aUnsavedChanges.ChangeTo_RightsCreateProjects == true)
                        {
                            lUser.RightsCreateProjects = aUnsavedChanges.RightsCreateProjects;
                            vRightsSummery.Add($"Create Projects: {(lUser.RightsCreateProjects == null ? "Default" : lUser.RightsCreateProjects.Value.ToString())}");
                        }

                        if (aUnsavedChanges.ChangeTo_RightsDeleteProjects == true)
                        {
                            lUser.RightsDeleteProjects = aUnsavedChanges.RightsDeleteProjects;
                            vRightsSummery.Add($"Delete Projects: {(lUser.RightsDeleteProjects == null ? "Default" : lUser.RightsDeleteProjects.Value.ToString())}");
                        }

                        if (aUnsavedChanges.ChangeTo_RightsModifyLayout == true)
                        {
                            lUser.RightsModifyLayout = aUnsavedChanges.RightsModifyLayout;
                            vRightsSummery.Add($"Modify Layout: {(lUser.RightsModifyLayout == null ? "Default" : lUser.RightsModifyLayout.Value.ToString())}");
                        }

                        if (aUnsavedChanges.ChangeTo_RightsAssignLayout == true)
                        {
                            lUser.RightsAssignLayout = aUnsavedChanges.RightsAssignLayout;
                            vRightsSummery.Add($"Assign Layout: {(lUser.RightsAssignLayout == null ? "Default" : lUser.RightsAssignLayout.Value.ToString())}");
                        }

                        if (aUnsavedChanges.ChangeTo_RightsCentralAddressBook == true)
                        {
                            lUser.RightsCentralAddressBook = aUnsavedChanges.RightsCentralAddressBook;
                            vRightsSummery.Add($"Central Addressbook: {(lUser.RightsCentralAddressBook == null ? "Default" : lUser.RightsCentralAddressBook.Value.ToString())}");
                        }

                        // The collab right is applied only to groups. For a plain user, a flagged
                        // change is ignored and left out of the summary.
                        if (aUnsavedChanges.ChangeTo_RightsIsCollab == true && lUser.IsGroup == true)
                        {
                            lUser.RightsIsCollab = aUnsavedChanges.RightsIsCollab;
                            vRightsSummery.Add($"Is Collab: {(lUser.RightsIsCollab == null ? "Default" : lUser.RightsIsCollab.Value.ToString())}");
                        }

                        // No log entry is written when no rights flag was set.
                        if (vRightsSummery.Any() == true)
                        {
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Flow, $"Changes to Right for {(lUser.IsGroup == true ? "Group" : "User")} {lUser.UserName} ID {lUser.UserID} set to {string.Join(" ", vRightsSummery)}", aEnvironment.CurrentUserId);
                            aEnvironment.Log(ErrorLogLevel.INFO, $"XControllerSave.SaveUser", $"Changes to Right for {(lUser.IsGroup == true ? "Group" : "User")} {lUser.UserName} ID {lUser.UserID} set to {string.Join(" ", vRightsSummery)}");
                        }
                    }
                    catch (Exception)
                    {
                        aEnvironment.Log(ErrorLogLevel.ERROR, $"XControllerSave.SaveUser", $"Error getting and applying DefaultRights.");
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    // Any exception while preparing the entity reports Error_PreparingNewUser,
                    // including exceptions raised while editing an existing user.
                    aStatus = Status_UserSaving.Error_PreparingNewUser;
                    aEnvironment.Log(ErrorLogLevel.ERROR, $"XControllerSave.SaveUser", $"Error preparing User.", ex);
                    return false;
                }

                // COMMIT //
                try
                {
                    // Inserts the new entity, or applies the tracked changes, within the open
                    // transaction. Nothing is final until CommitAndDispose succeeds.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_UserSaving.Error_SaveChanges;
                    aEnvironment.Log(ErrorLogLevel.ERROR, $"XControllerSave.SaveUser", $"Could not save User.", ex);
                    return false;
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.DEBUG, $"XControllerSave.SaveUser", "Committing to GartetixX.");
                    // Commits the transaction through the context. If this throws, the status
                    // becomes Error_CommittingTransaction and the rollback is attempted.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.DEBUG, $"XControllerSave.SaveUser", "Committed to GartetixX");
                }
                catch (Exception ex)
                {
                    aStatus = Status_UserSaving.Error_CommittingTransaction;
                    aEnvironment.Log(ErrorLogLevel.ERROR, $"XControllerSave.SaveUser", "Error while commit User Transaction to GartetixX.", ex);
                    RollbackTransactions(lTransaction);
                    return false;
                }

                // WorkLogging //
                try
                {
                    // By this point the data is committed. Errors from here on only change the
                    // status and never make the method return false.
                    var vLogEntryTypeString = lUser.IsGroup == true ? "UserGroup" : "User";
                    // The SID text appears only in the creation entry for new users, and only when
                    // the SID was flagged as changed.
                    var vWindowsSIDString = aUnsavedChanges.ChangeTo_WindowsUserSID == true ? $"from WindowsSID {aUnsavedChanges.WindowsUserSID}" : string.Empty;

                    // New entities get a single creation entry. The per-field list in
                    // vLogEntryCollection is used only for edits to existing users.
                    if (aUnsavedChanges.NewUser == true)
                    {
                        // New User was created //
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.New, $"Creating New {vLogEntryTypeString} {lUser.UserName} {vWindowsSIDString}", aEnvironment.CurrentUserId);
                        aEnvironment.Log(ErrorLogLevel.INFO, $"XControllerSave.SaveUser", $"Creating New {vLogEntryTypeString} {lUser.UserName} {vWindowsSIDString}");
                    }
                    else
                    {
                        // An existing user with no core-data field changes gets no core-data
                        // entry. Rights, membership and activity entries were already appended
                        // earlier.
                        if (vLogEntryCollection.Any() == true)
                        {
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.User, WorkLogMethod.Flow, $"Changes to UserCoreData {string.Join(" ", vLogEntryCollection)} for User {lUser.UserName} ID {lUser.UserID}", aEnvironment.CurrentUserId);
                            aEnvironment.Log(ErrorLogLevel.INFO, $"XControllerSave.SaveUser", $"User CoreData edited {lUser.UserName} {lUser.UserID}");
                        }
                    }

                    // Commit Work //
                    WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                }
                catch (Exception ex)
                {
                    // A work-log failure is only recorded in aStatus. The method still returns
                    // true, so callers have to check for Error_SavingWorkLog themselves.
                    aStatus = Status_UserSaving.Error_SavingWorkLog;
                    aEnvironment.Log(ErrorLogLevel.ERROR, $"XControllerSave.SaveUser", "Error while commit User-WorkLog.", ex);
                }
            }

            // SaveOperation was SUCCESSFUL //
            if (aStatus == Status_UserSaving.NoErrors)
                aStatus = Status_UserSaving.Successfull;

            // True is returned whenever the commit succeeded. aStatus is then either Successfull
            // or Error_SavingWorkLog.
            return true;
        }

        /// <summary>
        /// Saves a list with Unsaved-Versions of DatabaseObjects to DB. Faild cases will be returned in aStatusFailedList
        /// </summary>
        public static void SaveUserRightsSet(CurrentUserEnvironment aEnvironment, List<UnsavedChanges_UserRightsSet> aUnsavedRightsSets,
                                             Entities aContext, out List<Tuple<int?, int, Status_UserRightsSetSaving>> aStatusFailedList)
        {
            // Starts empty, so an empty input list leaves it empty. Successful items are never
            // added.
            aStatusFailedList = new List<Tuple<int?, int, Status_UserRightsSetSaving>>();

            // Each item is saved in turn through the single-item overload using the shared
            // context. A failure does not stop the remaining items.
            foreach (var lUnsavedChange in aUnsavedRightsSets)
            {
                // Each failure is recorded as a tuple of the item's ProjectID (which may be null),
                // its UserID and the status returned by that overload.
                if (SaveUserRightsSet(aEnvironment, lUnsavedChange, aContext, out Status_UserRightsSetSaving lStatus) == false)
                    aStatusFailedList.Add(new Tuple<int?, int, Status_UserRightsSetSaving>(lUnsavedChange.ProjectID, lUnsavedChange.UserID, lStatus));
            }
        }
    }
}
