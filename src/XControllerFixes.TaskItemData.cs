/*
 * Runs one-time data fixes against the passed Entities context and logs each step through
 * ErrorLogger. UpdateApplyNewStyleToCompleted, ResetLanguageByUserId and PrepareTaskItemData each
 * look up a named key in TableUpgrade to see whether they already ran, do their work, and then
 * record the key so later calls skip it. UpdateApplyNewStyleToCompleted sets a report setting on
 * older databases, ResetLanguageByUserId clears the current user's language once per user, and
 * PrepareTaskItemData seeds default task types, statuses and priorities inside a transaction.
 * FixCentralAdressbookUsingProjectFunctions uses no key: it repoints company and employee function
 * links from project-scoped functions to central ones.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraRichEdit.Internal;
using DevExpress.Utils;

using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace Gartetix.GartetixX.Data
{
    public partial class XControllerFixes
    {
        #region Update

        /// <summary>
        /// Returns true when the key already exists or the fix completes, and false only when the
        /// SQL update throws. The key is stored with id 0, so it applies to the whole database
        /// rather than to one user. There is no CheckFixedFlag here, so the key is always checked
        /// first.
        /// </summary>
        public static bool UpdateApplyNewStyleToCompleted(Entities aContext, bool SetFixedFlag = true)
        {
            if (TableUpgrade.KeyExists("UpdateSetNewStyleForCompleted", 0, aContext))
            {
                return true;
            }

            // For example, a database whose startup major version is 2 gets the update, while one
            // at version 3 skips straight to recording the key.
            if (RightsManager.VersionAtStartup_Major < 3)
            {
                try
                {
                    // The statement has no WHERE clause, so it sets ApplyNewStyleToCompleted on
                    // every ReportCollectionSettings row.
                    aContext.Database.ExecuteSqlCommand("UPDATE ReportCollectionSettings SET ApplyNewStyleToCompleted = 1");

                }
                catch (Exception ex)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "UpdateApplyNewStyleToCompleted", "Error while checking StartupVersion and applying NewStyleToCompleted.", ex);
                    // Returning before the key is written leaves the fix pending, so the next call
                    // tries the update again.
                    return false;
                }
            }

            if (SetFixedFlag)
            {
                TableUpgrade.AddKey("UpdateSetNewStyleForCompleted", 0, true, aContext);
            }
            return true;

        }


        #endregion

        #region Language

        /// <summary>
        /// The key is stored per user, using the current UserID as its id. Any exception is logged
        /// and swallowed, so the caller gets no failure signal. Because the key is only written
        /// after both reset steps succeed, a failed reset is attempted again on the next call.
        /// </summary>
        public static void ResetLanguageByUserId(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            try
            {
                if (CheckFixedFlag && TableUpgrade.KeyExists("ResetLanguageByUserId", RightsManager.UserEnvironment.CurrentUser.UserID, aContext))
                {
                    return;
                }

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "ResetLanguageByUserId", "Resetting Language for UserID: " + RightsManager.UserEnvironment.CurrentUser.UserID.ToString(), null);

                // Local language settings are removed first. Then the user's JSON settings, with
                // their language set to null, are passed to LoginManager.SaveUserSettings so the
                // stored preference matches.
                SettingsManager.DeleteLanguageSettings();

                LoginManager.SaveUserSettings(SettingsManager.UpdateJSonSettingLanguage(null, RightsManager.CurrentUserSettings), null);


                // The key is checked again because CheckFixedFlag may have been false; the check
                // avoids adding a second key for a user who already has one.
                if (SetFixedFlag && !TableUpgrade.KeyExists("ResetLanguageByUserId", RightsManager.UserEnvironment.CurrentUser.UserID, aContext))
                {
                    TableUpgrade.AddKey("ResetLanguageByUserId", RightsManager.UserEnvironment.CurrentUser.UserID, true, aContext);
                }

            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "ResetLanguageByUserId", "Exception resetting Language for UserID: " + RightsManager.UserEnvironment.CurrentUser.UserID.ToString(), ex);
            }
        }

        #endregion

        #region TaskItem

        /// <summary>
        /// Returns true when the seeding is skipped or committed, and false when any exception is
        /// caught. The key uses a null id, so it applies to the whole database. With CheckFixedFlag
        /// false, the seeding runs whether or not the key already exists.
        /// </summary>
        public static bool PrepareTaskItemData(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            var lSuccessful = true;

            try
            {
                if (!CheckFixedFlag || !TableUpgrade.KeyExists("SetInitialTaskItemDefaults", null, aContext))
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.PrepareTaskItemData", "Preparing initial TaskItemData and Defaults.", null);

                    // The inserts and the key write go through the same context inside this
                    // transaction, so a failure rolls back all of them together.
                    using (var dbContextTransaction = aContext.Database.BeginTransaction())
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.PrepareTaskItemData", "Starting Transaction.", null);

                        try
                        {
                            #region Dictionaries
                            // Five task types, all marked IsDefault, are ordered by SortingNumber
                            // 1 to 5 and stamped with the current user and the current time.
                            var lTypes = new List<TaskItemType>()
							{
								new TaskItemType() {
									Name = "Task",
									IsDefault = true,
									SortingNumber = 1,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},

								new TaskItemType() {
									Name = "Reminder",
									IsDefault = true,
									SortingNumber = 2,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},

								new TaskItemType() {
									Name = "Meeting",
									IsDefault = true,
									SortingNumber = 3,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},

								new TaskItemType() {
									Name = "FromInvolvedDue",
									IsDefault = true,
									SortingNumber = 4,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},

								new TaskItemType() {
									Name = "FromAttributeTask",
									IsDefault = true,
									SortingNumber = 5,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								}
							};

                            // Five statuses, each with a display color. The last two reuse the
                            // names of the last two types, FromInvolvedDue and FromAttributeTask.
                            var lStatus = new List<TaskItemStatus>()
							{
								new TaskItemStatus() {
									Name = "StatusOpen",
									StatusColor = Color.Cyan,
									IsDefault = true,
									SortingNumber = 1,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},
								new TaskItemStatus() {
									Name = "StatusInProgress",
									StatusColor = Color.Gold,
									IsDefault = true,
									SortingNumber = 2,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},

								new TaskItemStatus() {
									Name = "StatusCompleted",
									StatusColor = Color.LimeGreen,
									IsDefault = true,
									SortingNumber = 3,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},

								new TaskItemStatus() {
									Name = "FromInvolvedDue",
									StatusColor = Color.Blue,
									IsDefault = true,
									SortingNumber = 4,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},
								new TaskItemStatus() {
									Name = "FromAttributeTask",
									StatusColor = Color.Lavender,
									IsDefault = true,
									SortingNumber = 5,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								}
							};

                            // Four priorities, ordered by SortingNumber from PriorityLow (1) to
                            // PriorityImmediate (4), each with its own color.
                            var lPriorities = new List<TaskItemPriority>()
							{
								new TaskItemPriority() {
									Name = "PriorityLow",
									PriorityColor = Color.DarkTurquoise,
									IsDefault = true,
									SortingNumber = 1,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},

								new TaskItemPriority() {
									Name = "PriorityNormal",
									PriorityColor = Color.LightGreen,
									IsDefault = true,
									SortingNumber = 2,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},

								new TaskItemPriority() {
									Name = "PriorityHigh",
									PriorityColor = Color.Orange,
									IsDefault = true,
									SortingNumber = 3,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								},

								new TaskItemPriority() {
									Name = "PriorityImmediate",
									PriorityColor = Color.Crimson,
									IsDefault = true,
									SortingNumber = 4,
									CreationDate = DateTime.Now,
									CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID
								}
							};
                            #endregion

                            #region Types
                            // Each entity is registered with its DbSet in list order, which
                            // matches its SortingNumber.
                            aContext.TaskItemTypes.Add(lTypes[0]);
                            aContext.TaskItemTypes.Add(lTypes[1]);
                            aContext.TaskItemTypes.Add(lTypes[2]);
                            aContext.TaskItemTypes.Add(lTypes[3]);
                            aContext.TaskItemTypes.Add(lTypes[4]);
                            #endregion

                            #region Status
                            aContext.TaskItemStatus.Add(lStatus[0]);
                            aContext.TaskItemStatus.Add(lStatus[1]);
                            aContext.TaskItemStatus.Add(lStatus[2]);
                            aContext.TaskItemStatus.Add(lStatus[3]);
                            aContext.TaskItemStatus.Add(lStatus[4]);
                            #endregion

                            #region Priorities
                            aContext.TaskItemPriorities.Add(lPriorities[0]);
                            aContext.TaskItemPriorities.Add(lPriorities[1]);
                            aContext.TaskItemPriorities.Add(lPriorities[2]);
                            aContext.TaskItemPriorities.Add(lPriorities[3]);
                            #endregion

                            // With SetFixedFlag false, the defaults are added but no key is
                            // recorded, so a later call with CheckFixedFlag true seeds them again.
                            if (SetFixedFlag)
                            {
                                if (!TableUpgrade.KeyExists("SetInitialTaskItemDefaults", null, aContext))
                                {
                                    TableUpgrade.AddKey("SetInitialTaskItemDefaults", null, true, aContext);
                                }
                            }

                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.PrepareTaskItemData", "Committing Transaction.", null);

                            // CommitAndDispose takes the transaction opened above. It is called
                            // only after every Add and the key write have succeeded.
                            aContext.CommitAndDispose(dbContextTransaction);

                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.PrepareTaskItemData", "Transaction Committed.", null);
                        }
                        catch (Exception ex)
                        {
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.PrepareTaskItemData", "Error addind Type-/Status-/Priority-Defaults. Rollback Transaction.", ex);

                            // Rolling back discards both the defaults and the key. A later call
                            // then finds no key and seeds from scratch, and this call reports
                            // false.
                            dbContextTransaction.Rollback();
                            dbContextTransaction.Dispose();

                            lSuccessful = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers failures outside the inner try, such as in the key
                // lookup or in BeginTransaction.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "PrepareTaskItemData", "Exception preparing initial TaskItemData and Defaults: " + RightsManager.UserEnvironment.CurrentUser.UserID.ToString(), ex);
                lSuccessful = false;
            }
            return lSuccessful;
        }

        #endregion

        #region FixCentralAdressbookUsingProjectFunctions
        /// <summary>
        /// Returns false only for a null context and true otherwise. Exceptions are not caught
        /// here, so they reach the caller. If one does, the filter and change-detection settings
        /// below are not restored.
        /// </summary>
        public static bool FixCentralAdressbookUsingProjectFunctions(Entities aContext)
        {
            if (aContext == null) return false;

            // With automatic change detection off, edits to tracked entities are not picked up by
            // themselves, which is why each link is marked Modified explicitly. Disabling the
            // dynamic filters lets the queries see rows those filters would hide, so deletion is
            // checked by hand through IsDeleted.
            aContext.Configuration.AutoDetectChangesEnabled = false;
            aContext.DisableAllFilters();
            // The cheap Any checks skip all loading and saving when no company or employee link
            // points at a project-scoped function.
            if (aContext.CompanyFunctions.Any(s => s.CompanyID != null && s.Function.ProjectID != null) || aContext.EmployeeFunctions.Any(s => s.EmployeeID != null && s.Function.ProjectID != null))
            {
                var lCompanyFunctions = aContext.CompanyFunctions.Where(s => s.CompanyID != null && s.Function.ProjectID != null).ToList();
                var lEmployeeFunctions = aContext.EmployeeFunctions.Where(s => s.EmployeeID != null && s.Function.ProjectID != null).ToList();
                // The affected IDs are logged at Error level as comma lists, for example
                // "Companies: 4,9 Employees: 12".
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.FixCentralAdressbookUsingProjectFunctions", "Project-Functions in Central Addressbook used! Companies: " +
                    String.Join(",", lCompanyFunctions.Select(s => s.CompanyID)) + " Employees: " + String.Join(",", lEmployeeFunctions.Select(s => s.EmployeeID)), null);

                foreach (var lCompanyFunction in lCompanyFunctions)
                {
                    // The old project function is read with AsNoTracking, so only the link row is
                    // changed, never the function itself.
                    var lCurrentFunction = aContext.Functions.AsNoTracking().FirstOrDefault(s => s.FunctionID == lCompanyFunction.FunctionID);
                    // The preferred target is a central company function (ProjectID null) with the
                    // same FunctionShort that is not deleted.
                    var lNewFunction = aContext.Functions.FirstOrDefault(s => s.ProjectID == null && s.FunctionType == FunctionType.Company && s.FunctionShort == lCurrentFunction.FunctionShort && !s.IsDeleted);

                    // When the link itself is deleted, a deleted central function with the same
                    // FunctionShort is also acceptable as its target.
                    if (lNewFunction == null && lCompanyFunction.IsDeleted)
                    {
                        lNewFunction = aContext.Functions.FirstOrDefault(s => s.ProjectID == null && s.FunctionType == FunctionType.Company && s.FunctionShort == lCurrentFunction.FunctionShort);
                    }
                    // When no central function matches, a copy of the old function is created
                    // without a project. It is saved at once so its FunctionID exists before it is
                    // assigned. A later link with the same FunctionShort then finds this copy
                    // instead of creating another one; for example, two links to "CEO" end up
                    // sharing one new central function.
                    if (lNewFunction == null)
                    {
                        lNewFunction = new Function();
                        lNewFunction.ChangedInLaptopMode = RightsManager.IsInOfflineMode;
                        lNewFunction.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                        lNewFunction.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                        lNewFunction.LastModifiedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                        lNewFunction.CreationDate = DateTime.Now;
                        lNewFunction.FunctionLong = lCurrentFunction.FunctionLong;
                        lNewFunction.FunctionShort = lCurrentFunction.FunctionShort;
                        lNewFunction.FunctionType = FunctionType.Company;
                        lNewFunction.ProjectID = null;
                        aContext.Functions.Add(lNewFunction);
                        aContext.SaveChanges();
                    }

                    lCompanyFunction.FunctionID = lNewFunction.FunctionID;
                    // Marking the entry Modified is required because automatic change detection is
                    // off. Without it, the new FunctionID would not be written.
                    aContext.Entry(lCompanyFunction).State = EntityState.Modified;
                }
                // All changed company links are written in one SaveChanges before the employee
                // pass starts.
                aContext.SaveChanges();

                // Employee links go through the same steps, matching and creating functions of
                // type Employee instead of Company.
                foreach (var lEmployeeFunction in lEmployeeFunctions)
                {
                    var lCurrentFunction = aContext.Functions.AsNoTracking().FirstOrDefault(s => s.FunctionID == lEmployeeFunction.FunctionID);
                    var lNewFunction = aContext.Functions.FirstOrDefault(s => s.ProjectID == null && s.FunctionType == FunctionType.Employee && s.FunctionShort == lCurrentFunction.FunctionShort && !s.IsDeleted);

                    if (lNewFunction == null && lEmployeeFunction.IsDeleted)
                    {
                        lNewFunction = aContext.Functions.FirstOrDefault(s => s.ProjectID == null && s.FunctionType == FunctionType.Employee && s.FunctionShort == lCurrentFunction.FunctionShort);
                    }
                    if (lNewFunction == null)
                    {

                        lNewFunction = new Function();
                        lNewFunction.ChangedInLaptopMode = RightsManager.IsInOfflineMode;
                        lNewFunction.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                        lNewFunction.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                        lNewFunction.LastModifiedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                        lNewFunction.CreationDate = DateTime.Now;
                        lNewFunction.FunctionLong = lCurrentFunction.FunctionLong;
                        lNewFunction.FunctionShort = lCurrentFunction.FunctionShort;
                        lNewFunction.FunctionType = FunctionType.Employee;
                        lNewFunction.ProjectID = null;
                        aContext.Functions.Add(lNewFunction);
                        aContext.SaveChanges();
                    }

                    lEmployeeFunction.FunctionID = lNewFunction.FunctionID;
                    aContext.Entry(lEmployeeFunction).State = EntityState.Modified;
                }
                aContext.SaveChanges();
            }

            // The filters and change detection switched off at the start are restored here, but
            // only when no step above has thrown.
            aContext.EnableAllFilters();
            aContext.Configuration.AutoDetectChangesEnabled = true;

            return true;
        }
        #endregion

    }
}
