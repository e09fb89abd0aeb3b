/*
 * Applies one-time database upgrade fixes for settings, reports, report collection settings and
 * report items. Each fix is tracked in TableUpgrade under a string key and a number: the global
 * fixes use 0, and the per-project fixes use each project's ProjectNumber. The public fixes share
 * one pattern. They return true early when asked to check and the key already exists, apply raw
 * SQL or tracked entity changes, and record the key when asked. Any failure is logged and turned
 * into a false return, so the key is written only after the changes succeed. The private
 * per-project fixes collect the non-deleted projects that still lack a key, run one SQL statement
 * over their ProjectIDs, and then add one key per ProjectNumber.
 */
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.RightsManager;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public partial class XControllerFixes
    {
        /// <summary>
        /// The passed aNewTemplate is replaced by a fresh instance before any field is set, so
        /// callers must use the return value. The template's content, sorting number, name and type
        /// are copied from aFaultyTemplate and bound to aProjectId. The copy is marked as created
        /// and changed in laptop mode and stamped with the current user and local time. A null
        /// UserEnvironment.CurrentUser throws here.
        /// </summary>
        private static TextBlockTemplate lFillTextBlockTemplate(TextBlockTemplate aNewTemplate, TextBlockTemplate aFaultyTemplate, int aProjectId)
        {
            aNewTemplate = new TextBlockTemplate();
            aNewTemplate.ChangedInLaptopMode = true;
            aNewTemplate.CreatedInLaptopMode = true;
            aNewTemplate.ContentRTF = aFaultyTemplate.ContentRTF;
            aNewTemplate.ContentText = aFaultyTemplate.ContentText;
            aNewTemplate.SortingNumber = aFaultyTemplate.SortingNumber;
            aNewTemplate.TextBlockTemplateName = aFaultyTemplate.TextBlockTemplateName;
            aNewTemplate.TextBlockTemplateType = aFaultyTemplate.TextBlockTemplateType;
            aNewTemplate.ProjectID = aProjectId;
            aNewTemplate.CreatedByID = UserEnvironment.CurrentUser.UserID;
            aNewTemplate.CreationDate = DateTime.Now;
            return aNewTemplate;
        }

        /// <summary>
        /// Deletes the setting groups ccl1 and ccl2 from the database first, then from the
        /// in-memory SettingsManager list. A database failure is rethrown into the outer catch,
        /// which returns false without setting the flag. A failure on the in-memory list is only
        /// logged, so the method still succeeds and the flag can still be written.
        /// </summary>
        public static bool UpdateForDotNet5(Entities aContext, bool aCheckFixedFlag, bool aSetFixedFlag)
        {
            // Passing aCheckFixedFlag = false skips this guard and forces the fix to run again.
            if (aCheckFixedFlag && TableUpgrade.KeyExists("UpdateForDotNet5", 0, aContext)) return true;

            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "DotNet5 Upgrade", "Preparing Update for DotNet5");

            try
            {
                string[] lSettingGroupsToRemove = new string[] { "ccl1", "ccl2" };

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "DotNet5 Upgrade", "Removing unwanted Settins - GroupNames: " + string.Join(", ", lSettingGroupsToRemove));

                string lSql = string.Empty;
                try
                {
                    // The join and the surrounding quotes produce "DELETE FROM Settings WHERE
                    // SettingGroup in ('ccl1', 'ccl2');". Adding a group only requires extending
                    // the array above.
                    lSql = string.Format("DELETE FROM Settings WHERE SettingGroup in ('{0}');", string.Join("', '", lSettingGroupsToRemove));
                    aContext.Database.ExecuteSqlCommand(lSql);
                }
                catch (Exception)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error
                        , "XControllerFixes.UpdateForDotNet5()"
                        , "Error removing unwanted Settings from Database via sql. Sql: " + lSql);
                    // Rethrowing after logging the SQL hands control to the outer catch, which
                    // returns false. The removal from the in-memory list and the flag write are
                    // then both skipped.
                    throw;
                }

                try
                {
                    // The in-memory list is cleaned up as well as the table, so settings already
                    // loaded this session no longer show the deleted groups. The Any check avoids
                    // calling RemoveAll when nothing matches.
                    if (SettingsManager.Settings.Any(new Func<Setting, bool>((s) => { return lSettingGroupsToRemove.Contains(s.SettingGroup); })))
                    {
                        SettingsManager.Settings.RemoveAll(new Predicate<Setting>((s) => { return lSettingGroupsToRemove.Contains(s.SettingGroup); }));
                    }
                }
                catch (Exception lEx)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error
                        , "XControllerFixes.UpdateForDotNet5()"
                        , "Error removing unwanted Settings from SettingsManager. Application will start, Setting may be visible but not usable. Next start will fix this."
                        , lEx);
                }

                // The key is written only on request and only if it is absent, so a forced rerun
                // with aSetFixedFlag does not add a duplicate key.
                if (aSetFixedFlag && !TableUpgrade.KeyExists("UpdateForDotNet5", 0, aContext))
                {
                    TableUpgrade.AddKey("UpdateForDotNet5", 0, true, aContext);
                }

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "DotNet5 Upgrade", "Update for DotNet5 successfull");
                return true;
            }
            catch (Exception pEx)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DotNet5 Upgrade", "Update for DotNet5 unsuccessfull", pEx);
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error
                     , "XControllerFixes.UpdateForDotNet5()"
                     , "Error applying updated and preparation fixes for DotNet5"
                     , pEx);
                return false;
            }
        }

        /// <summary>
        /// Sets IsRoot = 1 on every report that has neither a PredecessorID nor a RootID, using one
        /// UPDATE statement. Rows that already have IsRoot set are simply rewritten with the same
        /// value, so rerunning the fix is harmless.
        /// </summary>
        public static bool FixIsRootForReport(Entities aContext, bool aCheckFixedFlag, bool aSetFixedFlag)
        {
            if (aCheckFixedFlag && TableUpgrade.KeyExists("ResetIsRootForReport", 0, aContext)) return true;

            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.FixIsRootForReport()", "Preparing fix IsRoot for Reports");

            try
            {
                string lSql = string.Empty;
                try
                {
                    // string.Format with no arguments returns the text unchanged.
                    lSql = string.Format("UPDATE Reports SET IsRoot = 1 WHERE PredecessorID IS NULL AND RootID IS NULL;");
                    aContext.Database.ExecuteSqlCommand(lSql);
                }
                catch (Exception)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error
                        , "XControllerFixes.FixIsRootForReport()"
                        , "Error excecuting statement to set IsRoot for Reports. Sql: " + lSql);
                    // Rethrown so the outer catch returns false and the ResetIsRootForReport key
                    // is not recorded.
                    throw;
                }

                if (aSetFixedFlag && !TableUpgrade.KeyExists("ResetIsRootForReport", 0, aContext))
                {
                    TableUpgrade.AddKey("ResetIsRootForReport", 0, true, aContext);
                }

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.FixIsRootForReport()", "IsRoot for Reports reset successfully.");
                return true;
            }
            catch (Exception pEx)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.FixIsRootForReport()", "IsRoot for Reports reset unsuccessful.", pEx);
                return false;
            }
        }

        /// <summary>
        /// Changes up to three settings as tracked entities and persists them with one SaveChanges.
        /// MaxAttachmentSize and SaveAttachmentInDB are moved to category Database and group
        /// Storing, hidden in all three visibility flags and marked as admin settings.
        /// LanguageType_Admin is hidden the same way but gets AdminSetting = false. A setting that
        /// is not found is skipped without error.
        /// </summary>
        public static bool MigrateSettingsToAdmin(Entities aContext, bool aCheckFixedFlag, bool aSetFixedFlag)
        {
            if (aCheckFixedFlag && TableUpgrade.KeyExists("MigrateAdminSettings", 0, aContext)) return true;
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.MigrateSettingsToAdmin()", "Preparing Admin Settings migration");

            try
            {
                try
                {
                    Setting lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "MaxAttachmentSize");
                    if (lSetting != null)
                    {
                        lSetting.SettingCategory = "Database";
                        lSetting.SettingGroup = "Storing";
                        lSetting.isVisible = false;
                        lSetting.AdminSetting = true;
                        lSetting.isVisibleCollab = false;
                        lSetting.isVisibleLaptop = false;
                    }
                    lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "SaveAttachmentInDB");
                    if (lSetting != null)
                    {
                        lSetting.SettingCategory = "Database";
                        lSetting.SettingGroup = "Storing";
                        lSetting.isVisible = false;
                        lSetting.AdminSetting = true;
                        lSetting.isVisibleCollab = false;
                        lSetting.isVisibleLaptop = false;
                    }
                    lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "LanguageType_Admin");
                    if (lSetting != null)
                    {
                        lSetting.isVisible = false;
                        lSetting.AdminSetting = false;
                        lSetting.isVisibleCollab = false;
                        lSetting.isVisibleLaptop = false;
                    }
                    // Every change above is persisted by this single call. If it throws, the
                    // rethrow below leaves the MigrateAdminSettings key unwritten, so the
                    // migration runs again on the next call.
                    aContext.SaveChanges();
                }
                catch (Exception)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error
                        , "XControllerFixes.MigrateSettingsToAdmin()"
                        , "Error migrating admin settings.");
                    throw;
                }

                // Reached only after SaveChanges succeeds, so the flag never marks a migration
                // that failed to save.
                if (aSetFixedFlag && !TableUpgrade.KeyExists("MigrateAdminSettings", 0, aContext))
                {
                    TableUpgrade.AddKey("MigrateAdminSettings", 0, true, aContext);
                }

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.MigrateSettingsToAdmin()", "Migration of Admin Settigns successful.");
                return true;
            }
            catch (Exception pEx)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.MigrateSettingsToAdmin()", "Migration of Admin Settigns unsuccessful.", pEx);
                return false;
            }
        }

        /// <summary>
        /// Turns the numeric NamingOfInvolvedInItems code into four separate print flags with four
        /// UPDATE statements. Code 0 sets InvolvedPrintUseItem. Codes 2, 4, 6 and 7 set
        /// InvolvedPrintCompany. Codes 1, 4, 5 and 7 set InvolvedPrintEmployee. Codes 3, 5, 6 and 7
        /// set InvolvedPrintFunction. For example, code 5 sets Employee and Function, and code 7
        /// sets Company, Employee and Function. The statements only ever set flags to 1 and never
        /// clear them.
        /// </summary>
        public static bool FixDefaultPrintOptionsForInvolved(Entities aContext, bool aCheckFixedFlag, bool aSetFixedFlag)
        {
            if (aCheckFixedFlag && TableUpgrade.KeyExists("FixDefaultPrintOptionsForInvolved", 0, aContext)) return true;

            try
            {
                //Bei denen, bie denen die Gewerk Bezeichnung gedruckt werden soll -> Item an
                string lSql = "update reportcollectionsettings set InvolvedPrintUseItem = 1 where NamingOfInvolvedInItems in (0);";
                // The statements run one by one. If a later one fails, the earlier updates stay
                // applied, the method returns false and no key is written.
                aContext.Database.ExecuteSqlCommand(lSql);
                //Bei denen, bie denen die Firma gedruckt werden soll -> Comp an
                lSql = "update reportcollectionsettings set InvolvedPrintCompany = 1 where NamingOfInvolvedInItems in (2, 4, 6, 7);";
                aContext.Database.ExecuteSqlCommand(lSql);
                //Bei denen, bie denen die Mitarbeiter gedruckt werden soll -> Employee an
                lSql = "update reportcollectionsettings set InvolvedPrintEmployee = 1 where NamingOfInvolvedInItems in (1, 4, 5, 7);";
                aContext.Database.ExecuteSqlCommand(lSql);
                //Bei denen, bie denen die Funktionen gedruckt werden soll -> Function an
                lSql = "update reportcollectionsettings set InvolvedPrintFunction = 1 where NamingOfInvolvedInItems in (3, 5, 6, 7);";
                aContext.Database.ExecuteSqlCommand(lSql);

                // Unlike the fixes above, this path writes no success log entry.
                if (aSetFixedFlag && !TableUpgrade.KeyExists("FixDefaultPrintOptionsForInvolved", 0, aContext))
                {
                    TableUpgrade.AddKey("FixDefaultPrintOptionsForInvolved", 0, true, aContext);
                }
                return true;
            }
            catch (Exception pEx)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.FixDefaultPrintOptionsForInvolved()", "Error while fixing bools", pEx);
                return false;
            }

        }

        /// <summary>
        /// Copies all seven ShortAndCode font attributes into their SubItem counterparts. There is
        /// no WHERE clause, so every ReportCollectionSettings row is updated. Each rerun, for
        /// example with aCheckFixedFlag = false, overwrites any SubItem formatting changed since
        /// the last run.
        /// </summary>
        public static bool UpdateSubReportItemFormatting(Entities aContext, bool aCheckFixedFlag, bool aSetFixedFlag)
        {
            if (aCheckFixedFlag && TableUpgrade.KeyExists("UpdateSubReportItemFormatting", 0, aContext)) return true;

            try
            {
                string lSql = string.Format("UPDATE ReportCollectionSettings SET Font_SubItem_ShortAndCode_FontName = Font_ShortAndCode_FontName, Font_SubItem_ShortAndCode_Size=Font_ShortAndCode_Size, Font_SubItem_ShortAndCode_Bold=Font_ShortAndCode_Bold, Font_SubItem_ShortAndCode_Italic=Font_ShortAndCode_Italic, Font_SubItem_ShortAndCode_Underline=Font_ShortAndCode_Underline, Font_SubItem_ShortAndCode_ForeColorArgb=Font_ShortAndCode_ForeColorArgb, Font_SubItem_ShortAndCode_BackColorArgb=Font_ShortAndCode_BackColorArgb;");
                aContext.Database.ExecuteSqlCommand(lSql);

                if (aSetFixedFlag && !TableUpgrade.KeyExists("UpdateSubReportItemFormatting", 0, aContext))
                {
                    TableUpgrade.AddKey("UpdateSubReportItemFormatting", 0, true, aContext);
                }
                return true;
            }
            catch (Exception pEx)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.CleanUpProjectsInGartetix7()", "Error while deleting Projects", pEx);
                return false;
            }

        }

        /// <summary>
        /// If the key already exists for aOldProjektId, the method returns at once and no other
        /// project is processed. Otherwise each non-deleted project still lacking its own key is
        /// collected twice: its ProjectNumber goes to the key list and its ProjectID to the SQL
        /// list. With aCheckFixedFlag = false, every non-deleted project is collected.
        /// </summary>
        private static bool UpdateReportItemAdditionalChangesWereMade(int aOldProjektId, Entities aContext, bool aCheckFixedFlag, bool aSetFixedFlag)
        {
            if (aCheckFixedFlag && TableUpgrade.KeyExists("UpdateReportItemAdditionalChanges", aOldProjektId, aContext)) return true;

            try
            {
                List<Project> lProjectIDs = aContext.Projects.Where(s => !s.IsDeleted).ToList();
                List<int> lOldproJectIDsToExecuteFixFor = new List<int>();
                List<int> lNewProjectIDs = new List<int>();
                foreach (Project lProject in lProjectIDs)
                {
                    if (aCheckFixedFlag && TableUpgrade.KeyExists("UpdateReportItemAdditionalChanges", lProject.ProjectNumber, aContext))
                        continue;
                    else
                    {
                        lOldproJectIDsToExecuteFixFor.Add(lProject.ProjectNumber);
                        lNewProjectIDs.Add(lProject.ProjectID);
                    }
                }

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, nameof(XControllerFixes) + "." + nameof(UpdateReportItemAdditionalChangesWereMade), "Applying fix for Old-ProjectIDs: " + string.Join(",", lOldproJectIDsToExecuteFixFor));
                // With ProjectIDs 5 and 9, the filter becomes "Folders.ProjectID IN(5,9)". Only
                // report items with a non-null, non-empty comment in those projects' folders get
                // AdditionalChangesWereMade = 1.
                string lSql = string.Format("UPDATE ReportItems SET AdditionalChangesWereMade = 1 WHERE ReportItemID in (SELECT ReportItemID FROM ReportItems JOIN Reports ON ReportItems.ReportID = Reports.ReportID JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID JOIN Folders ON ReportCollections.FolderID = Folders.FolderID WHERE ReportItemComment is not null AND ReportItemComment not like '' AND Folders.ProjectID IN({0}))", string.Join(",", lNewProjectIDs));
                // Skipping the statement when no project is pending avoids running it with an
                // empty IN() list.
                if (lOldproJectIDsToExecuteFixFor.Count > 0)
                    aContext.Database.ExecuteSqlCommand(lSql);

                // Keys are recorded per ProjectNumber rather than per ProjectID, matching the
                // lookups above, and SaveChanges runs after each key.
                if (aSetFixedFlag)
                {
                    foreach (int lOldProjectID in lOldproJectIDsToExecuteFixFor)
                    {
                        TableUpgrade.AddKey("UpdateReportItemAdditionalChanges", lOldProjectID, true, aContext);
                        aContext.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception pEx)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.UpdateReportItemAdditionalChangesWereMade()", "Error while updating ImageStandardWidth.", pEx);
                return false;
            }
        }

        /// <summary>
        /// Has no flag parameters, so the key is always checked and always written. As in the fix
        /// above, an existing key for aOldProjektId ends the method before any other project is
        /// examined.
        /// </summary>
        private static bool UpdateReportCollectionAttributeInheritanceSettings(int aOldProjektId, Entities aContext)
        {
            if (TableUpgrade.KeyExists("UpdateReportCollectionAttributeInheritanceSettings_v3", aOldProjektId, aContext)) return true;

            try
            {
                List<Project> lProjectIDs = aContext.Projects.Where(s => !s.IsDeleted).ToList();
                List<int> lOldproJectIDsToExecuteFixFor = new List<int>();
                List<int> lNewProjectIDs = new List<int>();
                foreach (Project lProject in lProjectIDs)
                {
                    if (TableUpgrade.KeyExists("UpdateReportCollectionAttributeInheritanceSettings_v3", lProject.ProjectNumber, aContext))
                        continue;
                    else
                    {
                        lOldproJectIDsToExecuteFixFor.Add(lProject.ProjectNumber);
                        lNewProjectIDs.Add(lProject.ProjectID);
                    }
                }

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, nameof(XControllerFixes) + "." + nameof(UpdateReportCollectionAttributeInheritanceSettings), "Applying fix for Old-ProjectIDs: " + string.Join(",", lOldproJectIDsToExecuteFixFor));
                // Sets AttributeInheritance = 2 on every report collection in any folder of the
                // pending projects. Example: ProjectIDs 3 and 8 give "projectid in (3,8)".
                string lSql = string.Format("UPDATE Reportcollections SET AttributeInheritance = 2 where Folderid in (SELECT folderid from folders where projectid in ({0}));", string.Join(",", lNewProjectIDs));
                if (lNewProjectIDs.Count > 0)
                    aContext.Database.ExecuteSqlCommand(lSql);

                // Also sets AttributeProjectInheritance = 1 on the pending projects themselves.
                // The count guard keeps an empty IN () list from being executed.
                lSql = string.Format("UPDATE projects SET AttributeProjectInheritance = 1 where projectid in ({0});", string.Join(",", lNewProjectIDs));
                if (lNewProjectIDs.Count > 0)
                    aContext.Database.ExecuteSqlCommand(lSql);

                // A key is added for each pending ProjectNumber, even when no SQL ran, and each
                // key is followed by its own SaveChanges.
                foreach (int lOldProjectID in lOldproJectIDsToExecuteFixFor)
                {
                    TableUpgrade.AddKey("UpdateReportCollectionAttributeInheritanceSettings_v3", lOldProjectID, true, aContext);
                    aContext.SaveChanges();
                }
                return true;
            }
            catch (Exception pEx)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.UpdateReportCollectionAttributeInheritanceSettings()", "Error while updating Attribute Inhertitance.", pEx);
                return false;
            }
        }


        /// <summary>
        /// Derives ProtocolType from EndlessProtocol for report collections in the folders of
        /// pending projects: EndlessProtocol 0 gives ProtocolType 1, and EndlessProtocol 1 gives
        /// ProtocolType 0. The key check and the final key write are unconditional, as in the
        /// inheritance fix above.
        /// </summary>
        private static bool UpdateReportCollectionProtocolType(int aOldProjektId, Entities aContext)
        {
            if (TableUpgrade.KeyExists("UpdateReportCollectionProtocolType", aOldProjektId, aContext)) return true;

            try
            {
                List<Project> lProjectIDs = aContext.Projects.Where(s => !s.IsDeleted).ToList();
                List<int> lOldproJectIDsToExecuteFixFor = new List<int>();
                List<int> lProjectIds = new List<int>();
                foreach (Project lProject in lProjectIDs)
                {
                    if (TableUpgrade.KeyExists("UpdateReportCollectionProtocolType", lProject.ProjectNumber, aContext))
                        continue;
                    else
                    {
                        lOldproJectIDsToExecuteFixFor.Add(lProject.ProjectNumber);
                        lProjectIds.Add(lProject.ProjectID);
                    }
                }

                // The folder IDs are resolved through the context before the SQL is built. Pending
                // projects with no folders therefore produce an empty list, and both updates are
                // skipped.
                List<int> lFolderIds = aContext.Folders.Where(s => lProjectIds.Contains(s.ProjectID)).Select(s => s.FolderID).ToList();

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, nameof(XControllerFixes) + "." + nameof(UpdateReportCollectionProtocolType), "Applying fix for Old-ProjectIDs: " + string.Join(",", lOldproJectIDsToExecuteFixFor));
                // The two statements match disjoint rows on EndlessProtocol, so their order does
                // not change the result.
                string lSql = string.Format("UPDATE ReportCollections SET ProtocolType = 1 where EndlessProtocol = 0 AND FolderID IN ({0})", string.Join(",", lFolderIds));
                if (lFolderIds.Count > 0)
                    aContext.Database.ExecuteSqlCommand(lSql);

                lSql = string.Format("UPDATE ReportCollections SET ProtocolType = 0 where EndlessProtocol = 1 AND FolderID in ({0});", string.Join(",", lFolderIds));
                if (lFolderIds.Count > 0)
                    aContext.Database.ExecuteSqlCommand(lSql);

                // Keys are added for all pending projects even if no folders were updated, so
                // those projects are not checked again.
                foreach (int lOldProjectID in lOldproJectIDsToExecuteFixFor)
                    TableUpgrade.AddKey("UpdateReportCollectionProtocolType", lOldProjectID, true, aContext);

                // Unlike the other per-project fixes, all keys are persisted with one SaveChanges
                // after the loop.
                aContext.SaveChanges();
                return true;
            }
            catch (Exception pEx)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.UpdateReportCollectionProtocolType()", "Error while updating ProtocolType.", pEx);
                return false;
            }
        }
    }
}
