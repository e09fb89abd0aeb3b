/*
 * Persists two kinds of data through one Entities context: per-user "read" markers for report
 * items, stored as rows of the ReportItemUsers table and written with raw SQL, and application
 * settings and reporting settings, stored as entities. The read-marker and reporting-setting
 * methods open a database transaction. They run their changes, append work-log entries, call
 * SaveChanges and then commit. Each step has its own try/catch that records the outcome in an out
 * status value. The single-setting savers share one find-or-create pattern: look up a Setting row,
 * create it if it is missing, write the value as a string, log the edit and save. Failures are
 * logged through CurrentUserEnvironment and reported by the status value or a false return, not
 * rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// Saves the read state of ReportItems for a user.
        /// </summary>
        public static void SaveUserReadReportItems(CurrentUserEnvironment aEnvironment, Entities aContext, System.Collections.Generic.List<int> aItemIdsToAdd, System.Collections.Generic.List<int> aItemIdsToRemove, int aUserId, out Status_UserSaving aStatus)
        {
            // The status starts as success and is overwritten by each catch block below, so the
            // caller sees the value set by the last step that failed.
            aStatus = Status_UserSaving.NoErrors;

            // The raw SQL commands and the later SaveChanges run inside this transaction, so they
            // become durable together only through the commit further down; leaving the using
            // block without that commit disposes the uncommitted transaction.
            using (var saveTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    string lCommandString = string.Empty;
                    // A null or empty add list skips the inserts entirely; the remove step and the
                    // work-log, save and commit steps still run.
                    if (aItemIdsToAdd != null && aItemIdsToAdd.Any())
                    {
                        foreach (int lItemIdsToAdd in aItemIdsToAdd)
                        {
                            // Each id is checked before inserting so that a (report item, user)
                            // pair gets at most one row; with aItemIdsToAdd = [5, 5] the first
                            // pass inserts the row and the second sees COUNT = 1 inside the same
                            // transaction and skips it.
                            lCommandString = string.Format(@"SELECT COUNT(*) FROM ReportItemUsers WHERE ReportItem_ReportItemID = {0} AND User_UserID = {1}", lItemIdsToAdd, aUserId);
                            if (aContext.Database.SqlQuery<int>(lCommandString).Single() == 0)
                            {
                                lCommandString = string.Format(@"INSERT INTO ReportItemUsers (ReportItem_ReportItemID, User_UserID) VALUES ({0}, {1})", lItemIdsToAdd, aUserId);
                                aContext.Database.ExecuteSqlCommand(lCommandString);
                            }
                        }
                    }

                    // Removal runs after the inserts, so an id present in both lists ends up
                    // without a row. For example, removing [3, 7] for user 12 yields "... in (3,7)
                    // AND User_UserID = 12".
                    if (aItemIdsToRemove != null && aItemIdsToRemove.Any())
                    {
                        lCommandString = string.Format(@"DELETE FROM ReportItemUsers WHERE ReportItem_ReportItemID in ({0}) AND User_UserID = {1}", string.Join(",", aItemIdsToRemove), aUserId);
                        aContext.Database.ExecuteSqlCommand(lCommandString);
                    }

                    // A work-log failure only sets Error_SavingWorkLog and execution continues, so
                    // the read markers are still saved and committed.
                    try
                    {
                        if (aItemIdsToAdd != null && aItemIdsToAdd.Any())
                        {
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.TaskItem, WorkLogMethod.Edit, string.Format(@"Add Read ReportItemStates for {0} for UserID {1}.", string.Join(",", aItemIdsToAdd), aUserId), aEnvironment.CurrentUserId);
                        }
                        if (aItemIdsToRemove != null && aItemIdsToRemove.Any())
                        {
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.TaskItem, WorkLogMethod.Edit, string.Format(@"Remove Read ReportItemStates for {0} for UserID {1}.", string.Join(",", aItemIdsToRemove), aUserId), aEnvironment.CurrentUserId);
                        }
                        // The entries buffered by LogBulkAppend above are written by this commit
                        // using the same context, so it must come after all appends.
                        WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                    }
                    catch (Exception aException)
                    {
                        aStatus = Status_UserSaving.Error_SavingWorkLog;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserReadReportItems", "Error while comitting TaskItem-WorkLog.", aException);
                    }

                    try
                    {
                        // Flushes whatever the context is tracking before the transaction is
                        // committed; the raw SQL has already executed and does not depend on this
                        // call.
                        aContext.SaveChanges();
                    }
                    catch (Exception)
                    {
                        aStatus = Status_UserSaving.Error_SaveChanges;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserReadReportItems", "Error during SaveChanges.");
                        // The rethrow reaches the outer catch, which replaces this status with
                        // Error_SavingMarkedAsReadReportItemState, so callers never actually
                        // receive Error_SaveChanges from this method.
                        throw;
                    }

                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Message, "XControllerSave.SaveUserReadReportItems", "Committing to GartetixX.");
                        // Commits the transaction opened above; only after this point are the
                        // inserts and deletes durable.
                        aContext.CommitAndDispose(saveTransaction);
                        aEnvironment.Log(ErrorLogLevel.Message, "XControllerSave.SaveUserReadReportItems", "Committed to GartetixX");
                    }
                    catch (Exception)
                    {
                        aStatus = Status_UserSaving.Error_CommittingTransaction;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserReadReportItems", "Error while commit User Transaction.");
                        // As with the SaveChanges failure, the rethrown exception lands in the
                        // outer catch, whose status overwrites Error_CommittingTransaction.
                        throw;
                    }
                }
                catch (Exception aException)
                {
                    // Catches SQL failures from the insert/delete loop as well as the rethrown
                    // save and commit failures; nothing propagates to the caller, who must inspect
                    // aStatus.
                    aStatus = Status_UserSaving.Error_SavingMarkedAsReadReportItemState;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUserReadReportItems", string.Format(@"Error during saving is read state for UserID: {0}.", aUserId), aException);
                }
            }
        }

        public static void RemoveAllUserReadForItems(CurrentUserEnvironment aEnvironment, Entities aContext, int aReportItemId, out Status_UserSaving aStatus)
        {
            aStatus = Status_UserSaving.NoErrors;
            List<int> lListReportItemIds = new List<int>() { aReportItemId };
            // Wraps the single id in a one-element list; the status assigned above is replaced by
            // whatever the list overload writes to the same out parameter.
            RemoveAllUserReadForItems(aEnvironment, aContext, lListReportItemIds, out aStatus);
        }

        /// <summary>
        /// Unlike SaveUserReadReportItems, this deletes the read markers of every user for the
        /// given report items, following the same transaction, work-log, save and commit sequence.
        /// </summary>
        public static void RemoveAllUserReadForItems(CurrentUserEnvironment aEnvironment, Entities aContext, System.Collections.Generic.List<int> aItemIdsToRemove, out Status_UserSaving aStatus)
        {
            aStatus = Status_UserSaving.NoErrors;

            using (var saveTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    string lCommandString = string.Empty;
                    if (aItemIdsToRemove != null && aItemIdsToRemove.Any())
                    {
                        // There is no user filter here: for [8] the command is "DELETE FROM
                        // ReportItemUsers WHERE ReportItem_ReportItemID in (8)", clearing item 8
                        // for all users.
                        lCommandString = string.Format(@"DELETE FROM ReportItemUsers WHERE ReportItem_ReportItemID in ({0})", string.Join(",", aItemIdsToRemove));
                        aContext.Database.ExecuteSqlCommand(lCommandString);
                    }
                    
                    // A work-log failure is recorded in the status but does not stop the save and
                    // commit that follow.
                    try
                    {
                        if (aItemIdsToRemove != null && aItemIdsToRemove.Any())
                        {
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.TaskItem, WorkLogMethod.Edit, string.Format(@"Remove Read ReportItemStates for {0} for all Users.", string.Join(",", aItemIdsToRemove)), aEnvironment.CurrentUserId);
                        }
                        
                        WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                    }
                    catch (Exception aException)
                    {
                        aStatus = Status_UserSaving.Error_SavingWorkLog;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RemoveAllUserReadForItems", "Error while comitting TaskItem-WorkLog.", aException);
                    }

                    try
                    {
                        aContext.SaveChanges();
                    }
                    catch (Exception)
                    {
                        aStatus = Status_UserSaving.Error_SaveChanges;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RemoveAllUserReadForItems", "Error during SaveChanges.");
                        // Rethrown to the outer catch, which overwrites the status with
                        // Error_SavingRemovingAllReadStatesForItem.
                        throw;
                    }

                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Message, "XControllerSave.RemoveAllUserReadForItems", "Committing to GartetixX.");
                        aContext.CommitAndDispose(saveTransaction);
                        aEnvironment.Log(ErrorLogLevel.Message, "XControllerSave.RemoveAllUserReadForItems", "Committed to GartetixX");
                    }
                    catch (Exception)
                    {
                        aStatus = Status_UserSaving.Error_CommittingTransaction;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RemoveAllUserReadForItems", "Error while commit User Transaction.");
                        // Also rethrown into the outer catch, so Error_CommittingTransaction is
                        // likewise replaced there.
                        throw;
                    }
                }
                catch (Exception aException)
                {
                    // Final handler for any failure in this method; the exception is logged and
                    // swallowed, leaving the status as the only signal.
                    aStatus = Status_UserSaving.Error_SavingRemovingAllReadStatesForItem;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RemoveAllUserReadForItems", string.Format(@"Error during removing of read states."), aException);
                }
            }
        }

        
        
        /// <summary>
        /// Save the Id-Lists as Default ProjectId-List and Default ReportCollectionId-List
        /// </summary>
        public static bool SaveDefaultProjectAndCollectionIdList(CurrentUserEnvironment aEnvironment, Entities aContext, List<int> aProjectIdList, List<int> aCollectionIdList)
        {
            // Projects are saved first and the collections only if that succeeded; each call saves
            // on its own without a shared transaction, so a saved project list stays saved when
            // the collection list then fails.
            bool lResult = true;
            // Projekte speichern
            lResult = SaveDefaultEntityIdList(aEnvironment, aContext, aProjectIdList, true);
            // ReportCollections speichern
            if (lResult)
            {
                lResult = SaveDefaultEntityIdList(aEnvironment, aContext, aCollectionIdList, false);
            }
            return lResult;
        }

        /// <summary>
        /// Save
        /// </summary>
        private static bool SaveDefaultEntityIdList(CurrentUserEnvironment aEnvironment, Entities aContext, List<int> aEntityIdList, bool aValuesForProject)
        {
            bool lResult = true;
            try
            {
                // The flag selects which of the two Setting rows in Application/General receives
                // the list.
                string lSettingName = aValuesForProject ? "SettingDefaultIds_Projects" : "SettingDefaultIds_ReportCollections";
                var lSetting = aContext.Settings.Where(s => s.SettingCategory == "Application" && s.SettingGroup == "General" && s.SettingName == lSettingName).FirstOrDefault();

                // On first use the row is created hidden and as a label-type setting, stamped with
                // the current user as creator.
                if (lSetting == null)
                {
                    lSetting = new Setting();
                    lSetting.SettingCategory = "Application";
                    lSetting.SettingGroup = "General";
                    lSetting.SettingName = lSettingName;
                    lSetting.isVisible = false;
                    lSetting.SettingType = SettingType.Label;
                    lSetting.CreationDate = DateTime.Now;
                    lSetting.CreatedByID = aEnvironment.CurrentUserId;
                    aContext.Settings.Add(lSetting);
                }
                
                lSetting.LastModifiedDate = DateTime.Now;
                lSetting.LastModifiedByID = aEnvironment.CurrentUserId;

                // Null or empty input stores an empty string; a list [4, 9] is stored as "4,9".
                string lInitialIDs = string.Empty;
                if (aEntityIdList != null && aEntityIdList.Any())
                {
                    lInitialIDs = string.Join(",", aEntityIdList);
                }

                lSetting.Value = lInitialIDs;
                // Saves immediately through the shared context, outside any transaction opened in
                // this method.
                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                // Any failure, including the lookup, is logged with the entity kind and turned
                // into a false result.
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveDefaultEntityIdList", string.Format(@"Error while saving DefaultIds for {0}.", aValuesForProject ? "Projects" : "ReportCollections"), e);
                lResult = false;
            }
            return lResult;
        }

        /// <summary>
        /// Saves ReportingSettings 
        /// via Phenix
        /// </summary>
        public static ReportingSetting SaveReportingSetting(CurrentUserEnvironment aEnvironment, Entities aContext, ReportingSetting aReportingSetting, out Status_ReportingSettingSaving aStatus)
        {
            aStatus = Status_ReportingSettingSaving.NoErrors;
            ReportingSetting lReportingSetting = null;
            // Records whether the entity was added in this call; it selects the "New" work-log
            // branch below.
            bool lIsNewReportingSetting = false;

            using (var saveTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // Check if ReportingSetting is new or updating existing
                    if (aReportingSetting.ReportingSettingID > 0)
                    {
                        // A positive ID means an update of an existing row; a zero or negative ID
                        // means the incoming object is treated as new.
                        lReportingSetting = aContext.ReportingSettings.Where(s => s.ReportingSettingID == aReportingSetting.ReportingSettingID).FirstOrDefault();
                        if (lReportingSetting == null)
                        {
                            aStatus = Status_ReportingSettingSaving.Error_ReportingSettingNotFound;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportingSetting()",string.Format(@"No ReportingSetting with ReportingSettingID {0} found.", aReportingSetting.ReportingSettingID));
                            // Jumps to the outer catch, which keeps Error_ReportingSettingNotFound
                            // because it only replaces a NoErrors status.
                            throw new Exception();
                        }

                        // Only Settings and IsDeleted are copied from the incoming object; any
                        // other values it carries are ignored on update.
                        lReportingSetting.Settings = aReportingSetting.Settings;
                        lReportingSetting.IsDeleted = aReportingSetting.IsDeleted;
                    }
                    else
                    {
                        // For a new setting the caller's own object is stamped and added to the
                        // context, and that same instance is returned.
                        lReportingSetting = aReportingSetting;
                        lReportingSetting.CreationDate = DateTime.Now;
                        lReportingSetting.CreatedByID = aEnvironment.CurrentUserId;
                        aContext.ReportingSettings.Add(lReportingSetting);
                        lIsNewReportingSetting = true;
                    }

                    // update worklog
                    try
                    {
                        // Exactly one branch runs: new, deleted (IsDeleted set on an existing row,
                        // which stays in the table with deletion stamps) or modified. A missing
                        // ProjectID produces the "Central" wording in each message.
                        if (lIsNewReportingSetting)
                        {
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportingSetting, WorkLogMethod.New, lReportingSetting.ProjectID.HasValue ? string.Format(@"New ReportingSetting for ProjectID: {0} created", lReportingSetting.ProjectID.Value) : @"New Central ReportingSetting created.", aEnvironment.CurrentUserId, true);
                        }
                        else if (lReportingSetting.IsDeleted)
                        {
                            lReportingSetting.DeletionDate = DateTime.Now;
                            lReportingSetting.DeletedByID = aEnvironment.CurrentUserId;
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportingSetting, WorkLogMethod.Delete, lReportingSetting.ProjectID.HasValue ? string.Format(@"ReportingSetting with ID: {0} for ProjectID: {1} deleted", lReportingSetting.ReportingSettingID, lReportingSetting.ProjectID.Value) : string.Format(@"New Central ReportingSetting with ID: {0} deleted.", lReportingSetting.ReportingSettingID), aEnvironment.CurrentUserId, true);
                        }
                        else
                        {
                            lReportingSetting.LastModifiedDate = DateTime.Now;
                            lReportingSetting.LastModifiedByID = aEnvironment.CurrentUserId;
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportingSetting, WorkLogMethod.Edit, lReportingSetting.ProjectID.HasValue ? string.Format(@"ReportingSetting with ID: {0} for ProjectID: {1} modified", lReportingSetting.ReportingSettingID, lReportingSetting.ProjectID.Value) : string.Format(@"New Central ReportingSetting with ID: {0} modified.", lReportingSetting.ReportingSettingID), aEnvironment.CurrentUserId, true);
                        }
                    }
                    catch (Exception aEx)
                    {
                        // After a work-log failure the helper is called and the status set, but
                        // execution still continues to SaveChanges and the commit below.
                        RollbackTransactions(saveTransaction);
                        aStatus = Status_ReportingSettingSaving.Error_SavingWorkLog;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportingSetting()", string.Format(@"Error while saving Worklogs."), aEx);
                    }

                    // Save ReportingSetting
                    try
                    {
                        // Writes the added or modified ReportingSetting together with the stamps
                        // set in the work-log branches.
                        aContext.SaveChanges();
                    }
                    catch (Exception aEx)
                    {
                        RollbackTransactions(saveTransaction);
                        // Each later failure overwrites the status; a work-log error followed by a
                        // save error leaves only the save error.
                        aStatus = Status_ReportingSettingSaving.Error_Saving_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportingSetting()", string.Format(@"Error while saving ReportingSetting."), aEx);
                    }

                    try
                    {
                        // Commits the transaction opened at the start of the method.
                        aContext.CommitAndDispose(saveTransaction);

                    }
                    catch (Exception aException)
                    {
                        RollbackTransactions(saveTransaction);
                        aStatus = Status_ReportingSettingSaving.Error_CommittingTransaction;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportingSetting()", "Error while commit ReportingSetting Transaction.", aException);
                    }
                }
                catch (Exception aEx)
                {
                    RollbackTransactions(saveTransaction);
                    // Keeps a status already set by a specific step, such as the not-found case,
                    // and only falls back to Error_Unspecified otherwise.
                    if (aStatus == Status_ReportingSettingSaving.NoErrors)
                        aStatus = Status_ReportingSettingSaving.Error_Unspecified;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportingSetting()", string.Format(@"Unspecified Error while saving ReportingSetting."), aEx);
                }
            }

            // Returned whatever the status: null when the ID was not found, otherwise the tracked
            // entity, so callers must check aStatus before using it.
            return lReportingSetting;
        }

        public static bool SaveSetting_LoginType(CurrentUserEnvironment aEnvironment, LoginType aLoginType,  Entities aContext)
        {
            try
            {
                // The login type lives in a single Security/General row; the lookup matches all
                // three keys.
                var lSetting = aContext.Settings.Where(s => s.SettingCategory == "Security" && s.SettingGroup == "General" && s.SettingName == "SettingAdminLoginType").FirstOrDefault();
                if (lSetting == null)
                {
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_LoginType()", "Create Initial Login Setting not found or corrupted, creating default Setting(Username/Password Authentication)"); 
                    // When the row is missing, the requested type is replaced by
                    // GartetixUserWithAuth and "0" is stored. As a result, the Windows branch
                    // below cannot run on this call, and the work-log entry carries a null user.
                    aLoginType = LoginType.GartetixUserWithAuth;
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Security";
                    lSetting.SettingGroup = "General";
                    lSetting.SettingName = "SettingAdminLoginType";
                    lSetting.Value = "0";
                    aContext.Settings.Add(lSetting);
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.New, "Initial Login-Setting created (User/Password-Authentication)", null, true);
                }
                else
                {
                    // Stores the enum's integer value as text, so reading code must parse it back
                    // as an int.
                    lSetting.Value = ((int)aLoginType).ToString();
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_LoginType()", string.Format("Setting AdministrationSetting LoginType to {0}", aLoginType)); 
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.Edit, string.Format("Login-Setting set to {0}", aLoginType),  aEnvironment.CurrentUserId, true);
                }

                // switching to windows => update existing users
                if (aLoginType == LoginType.WindowsSingleSignOn)
                {
                    // Switching to Windows sign-on reconciles every existing account against the
                    // list returned by WindowsUserTools.
                    List<WindowsUser> lWindowsUsers = WindowsUserTools.GetAllWindowsUsers();
                    // Only active, non-group users are processed; ToList materialises them before
                    // their properties are changed.
                    foreach (User lUser in aContext.Users.Where(s => s.IsActive && !s.IsGroup).ToList())
                    {
                        // The name comparison is case-insensitive, so any spelling of
                        // "administrator" keeps its password login and is left untouched.
                        if (lUser.UserName.ToLower() != "administrator") // administrator should be able to log in with password
                        {
                            // Matching tries the stored Windows SID first and falls back to a
                            // case-insensitive comparison of the account name with the user name.
                            WindowsUser lIdentifiedUser = (lWindowsUsers.FirstOrDefault(s => s.WindowsSID == lUser.WindowsUserSID)); 
                            if (lIdentifiedUser == null)
                            {
                                lIdentifiedUser = (lWindowsUsers.FirstOrDefault(s => s.AccountName.ToLower() == lUser.UserName.ToLower()));
                            }
                            if (lIdentifiedUser != null)
                            {
                                // A matched user takes over the Windows account name, display
                                // name, SID and domain, which can change the stored user name's
                                // casing or value.
                                lUser.UserName = lIdentifiedUser.AccountName;
                                lUser.FullName = lIdentifiedUser.DisplayName;
                                lUser.WindowsUserSID = lIdentifiedUser.WindowsSID;
                                lUser.DomainName = lIdentifiedUser.DomainName;
                            }
                            else
                            {
                                // Users with no matching Windows account are deactivated instead
                                // of being left with an unusable login.
                                lUser.IsActive = false;
                            }
                        }
                    }
                }
                // A single SaveChanges persists the setting, the work-log entry and all user
                // changes; any exception before or during it returns false.
                aContext.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_LoginType()", string.Format("Could not set LoginType to {0}", aLoginType), e);
                return false;
            }
        }

        public static bool SaveSetting_AutoCreateWindowsUsers(CurrentUserEnvironment aEnvironment, bool aValue, Entities aContext)
        {
            try
            {
                // This lookup matches on setting name only, not on category or group as the
                // login-type lookup does.
                var lSetting = aContext.Settings.Where(s => s.SettingName == "SettingAdminAutoCreateWindowsUsers").FirstOrDefault();
                if (lSetting == null)
                {
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_AutoCreateWindowsUsers()", "Create WindowsUsers automatically Setting not found or corrupted, creating default Setting"); 
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Security";
                    lSetting.SettingGroup = "General";
                    lSetting.SettingName = "SettingAdminAutoCreateWindowsUsers";
                    // bool.ToString stores "True" or "False". A newly created row gets no work-log
                    // entry, only the warning above.
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_AutoCreateWindowsUsers()", string.Format("Setting AdministrationSetting Autocreate Windows Users to {0}", aValue)); 
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.Edit, string.Format("AutoCreate Windows Users-Setting set to {0}", aValue), aEnvironment.CurrentUserId, true);

                }
                aContext.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_AutoCreateWindowsUsers()", string.Format("Could not set AutoCreateWindowsUsers-Setting to {0}", aValue), e);
                return false;
            }
        }


        public static bool SaveSetting_StoreAllAttachmentsAutomatically(CurrentUserEnvironment aEnvironment, bool aValue, Entities aContext)
        {
            try
            {
                var lSetting = aContext.Settings.Where(s => s.SettingName == "SaveAttachmentInDB").FirstOrDefault();
                if (lSetting == null)
                {
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_StoreAllDocumentsAutomatically()", "Create Store All Documents Automatically Setting not found or corrupted, creating default Setting");
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Database";
                    lSetting.SettingGroup = "Storing";
                    lSetting.SettingName = "SaveAttachmentInDB";
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_StoreAllDocumentsAutomatically()", string.Format("Setting AdministrationSetting Store All Documents Automatically to {0}", aValue));
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, string.Format("Store All Documents Automatically-Setting set to {0}", aValue), aEnvironment.CurrentUserId, true);
                }
                aContext.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_StoreAllDocumentsAutomatically()", string.Format("Could not set Store All Documents Automatically-Setting to {0}", aValue), e);
                return false;
            }
        }

        public static bool SaveSetting_RemoteCompatibilityMode(CurrentUserEnvironment aEnvironment, bool? aValue, Entities aContext)
        {
            try
            {
                // A missing value defaults to whether the current environment is a hosting user.
                if (!aValue.HasValue)
                {
                    aValue = aEnvironment.IsHostingUser;
                }

                var lSetting = aContext.Settings.Where(s => s.SettingName == "RemoteCompatibilityMode").FirstOrDefault();
                if (lSetting == null)
                {
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_RemoteCompatibilityMode()", "Create Remote CompatibilityMode Setting not found or corrupted, creating default Setting");
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Application";
                    lSetting.SettingGroup = "General";
                    lSetting.SettingName = "RemoteCompatibilityMode";
                    // By this point aValue always has a value, so the stored text is "True" or
                    // "False" and never empty.
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_RemoteCompatibilityMode()", string.Format("Setting AdministrationSetting Remote CompatibilityMode to {0}", aValue));
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, string.Format("Remote CompatibilityMode-Setting set to {0}", aValue), aEnvironment.CurrentUserId, true);

                }
                aContext.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_RemoteCompatibilityMode()", string.Format("Could not set Remote CompatibilityMode-Setting to {0}", aValue), e);
                return false;
            }
        }

        public static bool SaveSetting_MandatoryChapterLong(CurrentUserEnvironment aEnvironment, bool? aValue, Entities aContext)
        {
            try
            {
                // A missing value defaults to false before it is stored.
                if (!aValue.HasValue)
                {
                    aValue = false;
                }

                var lSetting = aContext.Settings.Where(s => s.SettingName == "MandatoryChapterLong").FirstOrDefault();
                if (lSetting == null)
                {
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_MandatoryChapterLong()", "Create Mandatory ChapterLong Setting not found or corrupted, creating default Setting");
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Protocolling";
                    lSetting.SettingGroup = "Report";
                    lSetting.SettingName = "MandatoryChapterLong";
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_MandatoryChapterLong()", string.Format("Setting AdministrationSetting Mandatory ChapterLong to {0}", aValue));
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, string.Format("Mandatory ChapterLong-Setting set to {0}", aValue), aEnvironment.CurrentUserId, true);

                }
                aContext.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_MandatoryChapterLong()", string.Format("Could not set Mandatory ChapterLong-Setting to {0}", aValue), e);
                return false;
            }
        }

        /// <summary>
        /// Save use of directx drawing 
        /// hard set to false if this is a HostingUser-Environment
        /// </summary>
        public static bool SaveSetting_UseDirectXDrawing(CurrentUserEnvironment aEnvironment, bool aValue, Entities aContext)
        {
            try
            {
                // Hosting environments always store false, whatever was requested; because this
                // runs before the lookup, it applies to both a newly created and an existing row.
                if (aEnvironment.IsHostingUser)
                {
                    aValue = false;
                }

                var lSetting = aContext.Settings.Where(s => s.SettingName == "UseDirectXDrawing").FirstOrDefault();
                if (lSetting == null)
                {
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_UseDirectXDrawing()", "Create Use DirectX Drawing Setting not found or corrupted, creating default Setting");
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Application";
                    lSetting.SettingGroup = "General";
                    lSetting.SettingName = "UseDirectXDrawing";
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    // Updating an existing row logs a warning and a work-log edit, while creating
                    // a new row logs only the warning.
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveSetting_UseDirectXDrawing()", string.Format("Setting AdministrationSetting Use DirectX Drawing to {0}", aValue));
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, string.Format("Use DirectX Drawing-Setting set to {0}", aValue), aEnvironment.CurrentUserId, true);

                }
                aContext.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_UseDirectXDrawing()", string.Format("Could not set Use DirectX Drawing-Setting to {0}", aValue), e);
                return false;
            }
        }




    }
}
