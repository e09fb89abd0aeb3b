/*
 * Applies pending project edits to the database, refreshes user and rights-set entities from an
 * Entity Framework context, and saves batches of user edits. StoreProjectInfo reloads the project
 * through RefreshProjectFromContext and copies each flagged, differing field onto it, queuing a
 * work-log entry per change. It then calls SaveChanges, commits the transaction and commits the
 * queued work logs, rolling back when a step fails. The two Refresh methods share one pattern:
 * reuse an entity already tracked by the context and reload it, or else query it, and report
 * failure through a status out parameter rather than an exception. SaveUsers runs SaveUser for
 * every dictionary entry and gathers only the failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Infrastructure;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        
        
        /// <summary>
        /// Returns true only when ProjectChanged is set and the save, the commit and the work-log
        /// commit all succeed. Every exception is caught and logged inside, so callers only see
        /// false. When ProjectChanged is false, nothing is read or written and the result is false
        /// with status NoErrors.
        /// </summary>
        public static bool StoreProjectInfo(CurrentUserEnvironment aEnvironment, UnsavedChanges_Project aUnsavedChanges,  Entities aContext, out Status_ProjectSaving aStatus)
        {
            // Stays NoErrors not only when nothing changed but also when a validation throw ends
            // the method, for example an invalid ClientId. A false result with NoErrors is
            // therefore possible, so callers must test the return value.
            aStatus = Status_ProjectSaving.NoErrors;
            bool isSuccess = false;

            try
            {
                // Per-field ChangeTo_ flags are ignored unless this aggregate flag is set.
                if (aUnsavedChanges.ProjectChanged)
                {
                    // Lookups of CompanyProjectData and the DeleteEntity call run through this
                    // separate context, not aContext. Changes made through it are not part of
                    // aContext.SaveChanges below.
                    using (Entities tempContext = CurrentState.GetDefaultEntities(false))
                    {
                        // Covers the SaveChanges, the commit and the work-log commit on aContext.
                        // Each failure path below passes it to RollbackTransactions.
                        using (var gartetixContextTransaction = aContext.Database.BeginTransaction())
                        {
                            try
                            {
                                // ProjectId should never change

                                Project project;
                                // RefreshProjectFromContext fills aStatus. On failure the else
                                // branch throws, the inner catch rolls back, and the outer catch
                                // logs that status.
                                if (RefreshProjectFromContext(aEnvironment, aUnsavedChanges.ProjectID, aContext, out project, out aStatus))
                                {

                                    // Every field follows the same rule: it is touched only when
                                    // its ChangeTo_ flag is set and the new value differs. The
                                    // work-log entry is appended before the assignment, so it
                                    // still reads the old value. For example, a change from "A" to
                                    // "B" logs "changed from A to B".
                                    if (aUnsavedChanges.ChangeTo_ProjectShort && aUnsavedChanges.ProjectShort != project.ProjectShort)
                                    {
                                        // A null or whitespace short name is rejected and only
                                        // logged. The save goes on, and the other fields are still
                                        // stored.
                                        if (!string.IsNullOrWhiteSpace(aUnsavedChanges.ProjectShort))
                                        {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"ProjectShort changed from {project.ProjectShort} to {aUnsavedChanges.ProjectShort}", project.ProjectID);
                                        project.ProjectShort = aUnsavedChanges.ProjectShort;
                                        }
                                        else
                                        {
                                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.StoreProjectInfo()", "New ProjectShort was submitted null or empty. Change is Ignored for ProjectID: " + project.ProjectID);
                                        }
                                    }

                                    // Same rule as ProjectShort: null or whitespace is logged and
                                    // skipped without failing the save.
                                    if (aUnsavedChanges.ChangeTo_ProjectLong && aUnsavedChanges.ProjectLong != project.ProjectLong)
                                    {
                                        if (!string.IsNullOrWhiteSpace(aUnsavedChanges.ProjectLong))
                                        {
                                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"ProjectLong changed from {project.ProjectLong} to {aUnsavedChanges.ProjectLong}", project.ProjectID);
                                            project.ProjectLong = aUnsavedChanges.ProjectLong;
                                        }
                                        else
                                        {
                                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.StoreProjectInfo()", "New ProjectLong was submitted null or empty. Change is Ignored for ProjectID: " + project.ProjectID);
                                        }
                                    }

                                    // Unlike the names, the number, the descriptions and the
                                    // client code are stored without any emptiness check.
                                    if (aUnsavedChanges.ChangeTo_ProjectNumber && aUnsavedChanges.ProjectNumber != project.ProjectNumber)
                                    {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"ProjectNumber changed from {project.ProjectNumber} to {aUnsavedChanges.ProjectNumber}", project.ProjectID);
                                        project.ProjectNumber = aUnsavedChanges.ProjectNumber;
                                    }

                                    if (aUnsavedChanges.ChangeTo_Description && aUnsavedChanges.ProjectDescription != project.ProjectDescription)
                                    {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"ProjectDescription changed from {project.ProjectDescription} to {aUnsavedChanges.ProjectDescription}", project.ProjectID);
                                        project.ProjectDescription = aUnsavedChanges.ProjectDescription;
                                    }

                                    if (aUnsavedChanges.ChangeTo_DescriptionBrief && aUnsavedChanges.ProjectDescriptionBrief!= project.ProjectDescriptionBrief)
                                    {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"ProjectDescriptionBrief changed from {project.ProjectDescriptionBrief} to {aUnsavedChanges.ProjectDescriptionBrief}", project.ProjectID);
                                        project.ProjectDescriptionBrief = aUnsavedChanges.ProjectDescriptionBrief;
                                    }

                                    if (aUnsavedChanges.ChangeTo_CodeOfClient && aUnsavedChanges.CodeOfClient != project.ProjectCodeOfClient)
                                    {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"Project CodeOfClient changed from {project.ProjectCodeOfClient} to {aUnsavedChanges.CodeOfClient}", project.ProjectID);
                                        project.ProjectCodeOfClient = aUnsavedChanges.CodeOfClient;
                                    }

                                    // A null ClientId clears the link with no lookup. A non-null
                                    // value must be a CompanyProjectDataID whose row belongs to
                                    // this project, or the whole save aborts.
                                    if (aUnsavedChanges.ChangeTo_ClientId && aUnsavedChanges.ClientId != project.ClientID) 
                                    {
                                        // check client is assigned in project company data and belongs to this project.
                                        if (aUnsavedChanges.ClientId.HasValue)
                                        {
                                            // Example: ClientId 42 resolves to a row with
                                            // ProjectID 7 while this project is 9. The mismatch is
                                            // logged and the throw rolls back every field applied
                                            // so far.
                                            CompanyProjectData ClientCompanyProjectData = tempContext.CompanyProjectData.FirstOrDefault(s => s.CompanyProjectDataID == aUnsavedChanges.ClientId.Value);

                                            if (ClientCompanyProjectData == null || ClientCompanyProjectData.ProjectID != project.ProjectID)
                                            {

                                                // The second placeholder shows whether the row was
                                                // missing (True) or belongs to another project
                                                // (False).
                                                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.StoreProjectInfo()", string.Format("New Project ClientID(CompanyProjectDataID) {0} is either null ({1}) or not part of project with ID {2}.", aUnsavedChanges.ClientId.Value, ClientCompanyProjectData == null, project.ProjectID));
                                                // Caught by the inner catch, which rolls back and
                                                // rethrows a generic exception, so aStatus keeps its
                                                // earlier value.
                                                throw new Exception("Provided ClientID not valid");
                                            }
                                            
                                        }
                                        // Nullable ids are written as "NULL" in the log text, so
                                        // clearing a link reads "from 5 to NULL".
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"Project ClientId changed from {(project.ClientID.HasValue ? project.ClientID.Value.ToString() : "NULL")} to {(aUnsavedChanges.ClientId.HasValue ? aUnsavedChanges.ClientId.Value.ToString() : "NULL")}", project.ProjectID);
                                        project.ClientID = aUnsavedChanges.ClientId; // saving it in any case. Will be null if it was not set.
                                    }

                                    // Same validation as ClientId: a non-null AuthorId must name
                                    // CompanyProjectData of this project.
                                    if (aUnsavedChanges.ChangeTo_AuthorId && aUnsavedChanges.AuthorId != project.ProjectAuthorID)
                                    {
                                        // check author is assigned in project company data and belongs to this project.
                                        if (aUnsavedChanges.AuthorId.HasValue)
                                        {
                                            // Queried on tempContext, outside the transaction on
                                            // aContext.
                                            CompanyProjectData AuthorCompanyProjectData = tempContext.CompanyProjectData.FirstOrDefault(s => s.CompanyProjectDataID == aUnsavedChanges.AuthorId.Value);

                                            if (AuthorCompanyProjectData == null || AuthorCompanyProjectData.ProjectID != project.ProjectID)
                                            {

                                                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.StoreProjectInfo()", string.Format("New AuthorID(CompanyProjectDataID) {0} is either null ({1}) or not part of project with ID {2}.", aUnsavedChanges.AuthorId.Value, AuthorCompanyProjectData == null, project.ProjectID));
                                                throw new Exception("Provided AuthorID not valid");
                                            }

                                        }
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"Project AuthorId changed from {(project.ProjectAuthorID.HasValue? project.ProjectAuthorID.Value.ToString():"NULL")} to {(aUnsavedChanges.AuthorId.HasValue ? aUnsavedChanges.AuthorId.Value.ToString() : "NULL")}", project.ProjectID);
                                        project.ProjectAuthorID = aUnsavedChanges.AuthorId; // saving it in any case. Will be null if it was not set.
                                    }

                                    // Same validation as ClientId and AuthorId, applied to the
                                    // address link.
                                    if (aUnsavedChanges.ChangeTo_AddressId && aUnsavedChanges.AddressId != project.ProjectAddressID)
                                    {
                                        // check Address is assigned in project company data and belongs to this project.
                                        if (aUnsavedChanges.AddressId.HasValue)
                                        {
                                            CompanyProjectData AddressCompanyProjectData = tempContext.CompanyProjectData.FirstOrDefault(s => s.CompanyProjectDataID == aUnsavedChanges.AddressId.Value);

                                            if (AddressCompanyProjectData == null || AddressCompanyProjectData.ProjectID != project.ProjectID)
                                            {

                                                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.StoreProjectInfo()", string.Format("New AddressID(CompanyProjectDataID) {0} is either null ({1}) or not part of project with ID {2}.", aUnsavedChanges.AddressId.Value, AddressCompanyProjectData == null, project.ProjectID));
                                                throw new Exception("Provided AddressID not valid");
                                            }

                                        }
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"Project AddressId changed from {(project.ProjectAddressID.HasValue ? project.ProjectAddressID.Value.ToString() : "NULL")} to {(aUnsavedChanges.AddressId.HasValue ? aUnsavedChanges.AddressId.Value.ToString() : "NULL")}", project.ProjectID);
                                        project.ProjectAddressID = aUnsavedChanges.AddressId; // saving it in any case. Will be null if it was not set.
                                    }

                                    // Only the new value is logged, not the previous one.
                                    if (aUnsavedChanges.ChangeTo_IsArchived && aUnsavedChanges.IsArchived != project.IsArchived)
                                    {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"IsArchived of Project changed to {aUnsavedChanges.IsArchived}", project.ProjectID);
                                        project.IsArchived = aUnsavedChanges.IsArchived;
                                    }

                                    // This branch runs whenever IsDeleted differs, in either
                                    // direction. The log entry uses WorkLogMethod.Delete and
                                    // DeleteEntity is called in both cases.
                                    if (aUnsavedChanges.ChangeTo_IsDeleted && aUnsavedChanges.IsDeleted != project.IsDeleted)
                                    {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Delete, $"Project was deleted", project.ProjectID);
                                        project.IsDeleted = aUnsavedChanges.IsDeleted;

                                        // Receives tempContext, so its effects are not saved or
                                        // rolled back by aContext's transaction.
                                        XControllerDelete.DeleteEntity(aEnvironment, project, tempContext, true, false, false);

                                    }

                                    // RTF and footer changes are logged without old or new values,
                                    // so the log records only that they changed.
                                    if (aUnsavedChanges.ChangeTo_HeaderRtf && aUnsavedChanges.HeaderRtf != project.HeaderRTF)
                                    {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"Project HeaderRtf changed", project.ProjectID);
                                        project.HeaderRTF = aUnsavedChanges.HeaderRtf;
                                    }

                                    if (aUnsavedChanges.ChangeTo_FooterText && aUnsavedChanges.FooterText != project.FooterText)
                                    {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"Project FooterText changed", project.ProjectID);
                                        project.FooterText = aUnsavedChanges.FooterText;
                                    }

                                    if (aUnsavedChanges.ChangeTo_FooterRtf && aUnsavedChanges.FooterRtf != project.FooterRTF)
                                    {
                                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.Edit, $"Project FooterRtf changed", project.ProjectID);
                                        project.FooterRTF = aUnsavedChanges.FooterRtf;
                                    }

                                    #region -- Save Project to GartetixX
                                    // A failure here rolls back, sets Error_SaveChanges and
                                    // returns directly. This skips the inner and outer catches, so
                                    // the specific status reaches the caller.
                                    try
                                    {
                                        aContext.SaveChanges();
                                    }
                                    catch (Exception e)
                                    {
                                        RollbackTransactions(gartetixContextTransaction);

                                        aStatus = Status_ProjectSaving.Error_SaveChanges;
                                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.StoreProjectInfo", $"Could not save Project.", e);

                                        return false;
                                    }
                                    #endregion

                                    #region -- Commit GartetixX Project Change
                                    // Commit happens before the work logs are written, so project
                                    // changes are already durable when LogBulkCommit runs.
                                    try
                                    {
                                        aEnvironment.Log(ErrorLogLevel.Info, "XControllerSave.StoreProjectInfo", "Committing to GartetixX.");
                                        // The Info logs around this call bracket the commit, so a
                                        // failure can be placed before or after it.
                                        aContext.CommitAndDispose(gartetixContextTransaction);
                                        aEnvironment.Log(ErrorLogLevel.Info, "XControllerSave.StoreProjectInfo", "Committed to GartetixX");
                                    }
                                    catch (Exception e)
                                    {
                                        // The status is set before the rollback, so the caller
                                        // learns that the commit step failed.
                                        aStatus = Status_ProjectSaving.Error_CommittingTransaction;
                                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.StoreProjectInfo", $"Error while commit Project Transaction to GartetixX.", e);
                                        RollbackTransactions(gartetixContextTransaction);

                                        return false;
                                    }
                                    #endregion

                                    #region -- Commit GartetixX Project Worklog
                                    // Writes the entries queued by the LogBulkAppend calls above
                                    // through aContext.
                                    try
                                    {
                                        WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                                    }
                                    catch (Exception e)
                                    {
                                        // When this status is reported, the project changes were
                                        // committed earlier and remain saved.
                                        aStatus = Status_ProjectSaving.Error_SavingWorkLogs;
                                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.StoreProjectInfo", $"Error while saving Project Worklogs.", e);
                                        RollbackTransactions(gartetixContextTransaction);
                                        return false;
                                    }
                                    #endregion

                                    // The only place success is set. Every other path leaves the
                                    // result false.
                                    isSuccess = true;

                                }
                                else
                                {
                                    // Includes the status from RefreshProjectFromContext, such as
                                    // a not-found status, in the message.
                                    throw new Exception("Error Refreshing Project with status: " + aStatus.ToString());
                                }
                            }
                            catch (Exception)
                            {

                                // Catches everything thrown in the try block, including validation
                                // throws. The original exception is not passed on, so the outer
                                // log holds only the generic message and aStatus.
                                RollbackTransactions(gartetixContextTransaction);

                                throw new Exception("Error saving Project Infos");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Final catch, so no exception escapes. Any status set earlier is included in the
                // log line.
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.StoreProjectInfo()", "Error saving ProjectInfo. Status: " + aStatus.ToString(), e);
                isSuccess = false;
            }
            
            return isSuccess;
        }

        /// <summary>
        /// Returns true with aUser freshly read from the database. A User already tracked by
        /// aContext is reused and reloaded, which discards unsaved in-memory edits to it. Otherwise
        /// the user is queried. For a group, each current member is reloaded and the member
        /// collection is loaded again, so members added in the database also appear.
        /// </summary>
        public static bool RefreshUserFromContext(CurrentUserEnvironment aEnvironment, int aUserId, Entities aContext, out User aUser, out Status_UserSaving aStatus)
        {
            aStatus = Status_UserSaving.NoErrors;
            aUser = null;
            try
            {
                // Any guarantees that the FirstOrDefault below finds an entry, so reading .Entity
                // cannot meet null.
                if (aContext.ChangeTracker.Entries<User>().Any(s => s.Entity.UserID == aUserId))
                {
                    aUser = aContext.ChangeTracker.Entries<User>().FirstOrDefault(s=>s.Entity.UserID == aUserId).Entity;
                }

                if (aUser == null)
                {
                    // Only reached for untracked users. A missing id leaves aUser null and yields
                    // Error_UserNotFound below.
                    aUser = aContext.Users.FirstOrDefault(s => s.UserID == aUserId);
                }
                else
                {
                    // Reload overwrites the tracked values with database values, replacing any
                    // pending edits made through aContext.
                    aContext.Entry(aUser).Reload();
                }

                if (aUser == null)
                {
                    aStatus = Status_UserSaving.Error_UserNotFound;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshUserFromContext", $"No User with UserID {aUserId} found. ");
                    return false;
                }
                // Plain users need no further loading. Groups also refresh their membership.
                if (aUser.IsGroup)
                {
                    // Reloads members already held in the navigation collection, before the
                    // collection itself is loaded.
                    foreach (User item in aUser.UsersInThisGroup)
                    {
                        aContext.Entry(item).Reload();
                    }

                    // Loads the collection after the members are reloaded, so members added in the
                    // database are included.
                    aContext.Entry(aUser).Collection(p=>p.UsersInThisGroup).Load();
                }
                
            }
            catch (Exception e)
            {
                // aUser may already be assigned when an exception occurs here, so callers must
                // rely on the return value, not on aUser being null.
                aStatus = Status_UserSaving.Error_RefreshingUser;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshUserFromContext", $"Error while fetching and refreshing UserID {aUserId}. ", e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same pattern as RefreshUserFromContext, without group handling. A tracked rights set is
        /// reloaded, an untracked one is queried, and a missing one yields Error_RightsSetNotFound.
        /// </summary>
        public static bool RefreshUserRightsSetFromContext(CurrentUserEnvironment aEnvironment, int aUserRightsSetId, Entities aContext, out UserRightsSet aUseRightsSet, out Status_UserRightsSetSaving aStatus)
        {
            aStatus = Status_UserRightsSetSaving.NoErrors;
            aUseRightsSet = null;
            try
            {
                if (aContext.ChangeTracker.Entries<UserRightsSet>().Any(s => s.Entity.UserRightsSetID == aUserRightsSetId))
                {
                    // Safe to read .Entity because the Any check above proves that an entry
                    // exists.
                    aUseRightsSet = aContext.ChangeTracker.Entries<UserRightsSet>().FirstOrDefault(s=>s.Entity.UserRightsSetID == aUserRightsSetId).Entity;
                }

                if (aUseRightsSet == null)
                {
                    aUseRightsSet = aContext.UserRightsSets.FirstOrDefault(s => s.UserRightsSetID == aUserRightsSetId);
                }
                else
                {
                    // Replaces pending in-memory changes to this rights set with the stored
                    // values.
                    aContext.Entry(aUseRightsSet).Reload();
                }

                if (aUseRightsSet == null)
                {
                    aStatus = Status_UserRightsSetSaving.Error_RightsSetNotFound;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshUserRightsSetFromContext", $"No UserRightsSet with UserRightsSetID {aUserRightsSetId} found.");
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception during lookup or reload maps to Error_RefreshingRightsSet, and the
                // method returns false.
                aStatus = Status_UserRightsSetSaving.Error_RefreshingRightsSet;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshUserRightsSetFromContext", $"Error while fetching and refreshing UserRightsSetID {aUserRightsSetId}. ", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every entry is saved through the same aContext, and a failure does not stop the loop.
        /// Only failures are recorded, keyed by the dictionary key, so an empty result means every
        /// user saved. An empty input gives an empty list. Keys come from a dictionary, so Add
        /// cannot meet a duplicate.
        /// </summary>
        public static void SaveUsers(CurrentUserEnvironment aEnvironment, Dictionary<int, UnsavedChanges_User> aUsers, Entities aContext, out Dictionary<int, Status_UserSaving> aStatusFailedList) 
        {
            aStatusFailedList = new Dictionary<int, Status_UserSaving>();
            foreach (var user in aUsers)
            {
                Status_UserSaving aStatus;
                // The dictionary key and its change set are handed to SaveUser, and the status it
                // returns is kept only on failure.
                if (!SaveUser(aEnvironment, user.Key, user.Value, aContext, out aStatus))
                {
                    aStatusFailedList.Add(user.Key, aStatus);
                }
            }
        }
    }
}
