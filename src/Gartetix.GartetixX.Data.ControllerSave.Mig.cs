/*
 * Writes thirteen migration settings (source file paths and table names for Kontakte, Suchkreise
 * and Grunddaten, three default project ids, the cycle start day and three raw-data paths) into
 * the Settings set of the given context in one pass. Each block looks its setting up by name,
 * updates the value if the row exists, or otherwise builds a new admin-only row and adds it.
 * Changes are staged on aContext and written by the single SaveChanges call at the end, so callers
 * see all updates applied together or get the exception from SaveChanges.
 */
#region Usings

#region System

using System;
using System.Linq;

#endregion System

#region Gartetix

using Gartetix.GartetixX;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Log;

#endregion Gartetix

#endregion Usings

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        #region Mig section

        #region Mig setting

        /// <summary>
        /// Upserts every migration setting from the arguments and saves once. No argument is
        /// checked: a null or empty path or table name is stored as the setting value exactly as
        /// passed. The three Int32 ids and the DateTime are turned into text with ToString, so
        /// readers of these settings must parse them back. aContext must be the same context that
        /// WorkLogger writes through, because it is passed to each work-log call.
        /// </summary>
        public static bool SaveMigSettings(CurrentUserEnvironment aEnvironment, Entities aContext, string aKontaktePath, string aKontakteTable, string aSuchkreisePath, string aSuchkreiseTable, string aGrunddatenPath, string aGrunddatenTable, Int32 aDefaultKandidatProjectId, Int32 aDefaultSuchkreisProjectId, Int32 aDefaultGrunddatenProjectId, DateTime aCycleStart, string aRawDataPathSKK, string aRawDataPathOK, string aRawDataPathDefault)
        {
            // Nothing in the method changes this flag, so it always returns true; a failure shows
            // up as an exception from a query or from SaveChanges instead.
            bool lResult = true;
            // MIGSettingFilePath_Kontakte
            #region MIGSettingFilePath_Kontakte

            var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingFilePath_Kontakte");
            // FirstOrDefault picks just one row by exact name; if several rows share the name,
            // only the first one returned is updated and the rest keep their old values.
            if (lSetting == null)
            {
                // Creating a missing row is logged at Warning level but gets no WorkLogger entry;
                // only edits of existing rows reach the work log.
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "KontaktePath Setting not found or corrupted, creating Setting");
                lSetting = new Setting();
                // New rows are marked admin-only and hidden in both the laptop and the collab
                // views; these flags are set only here, and updating an existing row never changes
                // them.
                lSetting.AdminSetting = true;
                lSetting.isVisibleLaptop = false;
                lSetting.isVisibleCollab = false;
                // Category and group are used only when the row is first created. The six
                // source-database settings share MIG_ImportAndSync and MIG_SourceDatabase, so
                // changing these strings only affects rows made from now on.
                lSetting.SettingCategory = "MIG_ImportAndSync";
                lSetting.SettingGroup = "MIG_SourceDatabase";
                lSetting.SettingName = "MIGSettingFilePath_Kontakte";
                lSetting.Value = aKontaktePath;
                // Add only stages the new row on the context; it reaches the store with the
                // SaveChanges call at the end of the method.
                aContext.Settings.Add(lSetting);
            }
            else
            {
                // For an existing row only Value is replaced; its name, category, group and
                // visibility stay as stored.
                lSetting.Value = aKontaktePath;
                // The update is logged at Warning level like the creation path, with the new value
                // written into the message text.
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting KontaktePath-Setting to {aKontaktePath}");
                // The work log records the edit under the Setting module as done by
                // aEnvironment.CurrentUserId, and it is given the same aContext the settings are
                // staged on.
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"KontaktePath-Setting set to {aKontaktePath}", aEnvironment.CurrentUserId, true);
            }
            #endregion MIGSettingFilePath_Kontakte

            // MIGSettingTableName_Kontakte
            #region MIGSettingTableName_Kontakte

            var lSetting2 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingTableName_Kontakte");
            // Same lookup-or-create pattern as above, keyed on the Kontakte table name instead of
            // the file path.
            if (lSetting2 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "KontakteTable Setting not found or corrupted, creating Setting");
                lSetting2 = new Setting();
                lSetting2.AdminSetting = true;
                lSetting2.isVisibleLaptop = false;
                lSetting2.isVisibleCollab = false;
                lSetting2.SettingCategory = "MIG_ImportAndSync";
                lSetting2.SettingGroup = "MIG_SourceDatabase";
                lSetting2.SettingName = "MIGSettingTableName_Kontakte";
                lSetting2.Value = aKontakteTable;
                aContext.Settings.Add(lSetting2);
            }
            else
            {
                lSetting2.Value = aKontakteTable;
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting KontakteTable-Setting to {aKontakteTable}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"KontakteTable-Setting set to {aKontakteTable}", aEnvironment.CurrentUserId, true);
            }
            #endregion MIGSettingTableName_Kontakte

            // MIGSettingFilePath_Suchkreise
            #region MIGSettingFilePath_Suchkreise

            var lSetting3 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingFilePath_Suchkreise");
            // Suchkreise file path; each block uses its own local variable, so a mistake in one
            // block cannot change the row of another.
            if (lSetting3 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "SuchkreisePath Setting not found or corrupted, creating Setting");
                lSetting3 = new Setting();
                lSetting3.AdminSetting = true;
                lSetting3.isVisibleLaptop = false;
                lSetting3.isVisibleCollab = false;
                lSetting3.SettingCategory = "MIG_ImportAndSync";
                lSetting3.SettingGroup = "MIG_SourceDatabase";
                lSetting3.SettingName = "MIGSettingFilePath_Suchkreise";
                lSetting3.Value = aSuchkreisePath;
                aContext.Settings.Add(lSetting3);
            }
            else
            {
                lSetting3.Value = aSuchkreisePath;
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting SuchkreisePath-Setting to {aSuchkreisePath}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"SuchkreisePath-Setting set to {aSuchkreisePath}", aEnvironment.CurrentUserId, true);
            }
            #endregion MIGSettingFilePath_Suchkreise

            // MIGSettingTableName_Suchkreise
            #region MIGSettingTableName_Suchkreise

            var lSetting4 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingTableName_Suchkreise");
            // Suchkreise table name, grouped with the other source-database settings under
            // MIG_SourceDatabase.
            if (lSetting4 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "SuchkreiseTable Setting not found or corrupted, creating Setting");
                lSetting4 = new Setting();
                lSetting4.AdminSetting = true;
                lSetting4.isVisibleLaptop = false;
                lSetting4.isVisibleCollab = false;
                lSetting4.SettingCategory = "MIG_ImportAndSync";
                lSetting4.SettingGroup = "MIG_SourceDatabase";
                lSetting4.SettingName = "MIGSettingTableName_Suchkreise";
                lSetting4.Value = aSuchkreiseTable;
                aContext.Settings.Add(lSetting4);
            }
            else
            {
                lSetting4.Value = aSuchkreiseTable;
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting SuchkreiseTable-Setting to {aSuchkreiseTable}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"SuchkreiseTable-Setting set to {aSuchkreiseTable}", aEnvironment.CurrentUserId, true);
            }
            #endregion MIGSettingTableName_Suchkreise

            // MIGSettingFilePath_Grunddaten
            #region MIGSettingFilePath_Grunddaten

            var lSetting5 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingFilePath_Grunddaten");
            // Grunddaten file path, following the same create-or-update steps.
            if (lSetting5 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "GrunddatenPath Setting not found or corrupted, creating Setting");
                lSetting5 = new Setting();
                lSetting5.AdminSetting = true;
                lSetting5.isVisibleLaptop = false;
                lSetting5.isVisibleCollab = false;
                lSetting5.SettingCategory = "MIG_ImportAndSync";
                lSetting5.SettingGroup = "MIG_SourceDatabase";
                lSetting5.SettingName = "MIGSettingFilePath_Grunddaten";
                lSetting5.Value = aGrunddatenPath;
                aContext.Settings.Add(lSetting5);
            }
            else
            {
                lSetting5.Value = aGrunddatenPath;
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting GrunddatenPath-Setting to {aGrunddatenPath}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"GrunddatenPath-Setting set to {aGrunddatenPath}", aEnvironment.CurrentUserId, true);
            }
            #endregion MIGSettingFilePath_Grunddaten

            // MIGSettingTableName_Grunddaten
            #region MIGSettingTableName_Grunddaten

            var lSetting6 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingTableName_Grunddaten");
            // Grunddaten table name; this is the last of the six settings filed under
            // MIG_SourceDatabase.
            if (lSetting6 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "GrunddatenTable Setting not found or corrupted, creating Setting");
                lSetting6 = new Setting();
                lSetting6.AdminSetting = true;
                lSetting6.isVisibleLaptop = false;
                lSetting6.isVisibleCollab = false;
                lSetting6.SettingCategory = "MIG_ImportAndSync";
                lSetting6.SettingGroup = "MIG_SourceDatabase";
                lSetting6.SettingName = "MIGSettingTableName_Grunddaten";
                lSetting6.Value = aGrunddatenTable;
                aContext.Settings.Add(lSetting6);
            }
            else
            {
                lSetting6.Value = aGrunddatenTable;
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting GrunddatenTable-Setting to {aGrunddatenTable}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"GrunddatenTable-Setting set to {aGrunddatenTable}", aEnvironment.CurrentUserId, true);
            }
            #endregion MIGSettingTableName_Grunddaten

            // MIGSettingDefaultId_KandidatProject
            #region MIGSettingDefaultId_KandidatProject

            var lSetting7 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingDefaultId_KandidatProject");
            // The three default project ids start here; they are filed under MIG_General and
            // MIG_Default instead of the import category.
            if (lSetting7 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "KandidatDefaultProjectId Setting not found or corrupted, creating Setting");
                lSetting7 = new Setting();
                lSetting7.AdminSetting = true;
                lSetting7.isVisibleLaptop = false;
                lSetting7.isVisibleCollab = false;
                lSetting7.SettingCategory = "MIG_General";
                lSetting7.SettingGroup = "MIG_Default";
                lSetting7.SettingName = "MIGSettingDefaultId_KandidatProject";
                // The id is stored as its decimal text, for example 42 becomes "42" and -1 becomes
                // "-1"; there is no range check, so zero or negative ids are saved unchanged.
                lSetting7.Value = aDefaultKandidatProjectId.ToString();
                aContext.Settings.Add(lSetting7);
            }
            else
            {
                // Update path for the Kandidat default id; the stored text and the logged value
                // both come from the same Int32.
                lSetting7.Value = aDefaultKandidatProjectId.ToString();
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting KandidatDefaultProjectId-Setting to {aDefaultKandidatProjectId}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"KandidatDefaultProjectId-Setting set to {aDefaultKandidatProjectId}", aEnvironment.CurrentUserId, true);
            }
            #endregion MIGSettingDefaultId_KandidatProject

            // MIGSettingDefaultId_SuchkreisProject
            #region MIGSettingDefaultId_SuchkreisProject

            var lSetting8 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingDefaultId_SuchkreisProject");
            // Suchkreis default project id, handled exactly like the Kandidat id above.
            if (lSetting8 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "SuchkreisDefaultProjectId Setting not found or corrupted, creating Setting");
                lSetting8 = new Setting();
                lSetting8.AdminSetting = true;
                lSetting8.isVisibleLaptop = false;
                lSetting8.isVisibleCollab = false;
                lSetting8.SettingCategory = "MIG_General";
                lSetting8.SettingGroup = "MIG_Default";
                lSetting8.SettingName = "MIGSettingDefaultId_SuchkreisProject";
                lSetting8.Value = aDefaultSuchkreisProjectId.ToString();
                aContext.Settings.Add(lSetting8);
            }
            else
            {
                // The same decimal text conversion as the create path, so a created row and an
                // updated row hold values in the same format.
                lSetting8.Value = aDefaultSuchkreisProjectId.ToString();
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting SuchkreisDefaultProjectId-Setting to {aDefaultSuchkreisProjectId}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"SuchkreisDefaultProjectId-Setting set to {aDefaultSuchkreisProjectId}", aEnvironment.CurrentUserId, true);
            }
            #endregion MIGSettingDefaultId_SuchkreisProject

            // MIGSettingDefaultId_GrunddatenProject
            #region MIGSettingDefaultId_GrunddatenProject

            var lSetting9 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingDefaultId_GrunddatenProject");
            // Grunddaten default project id, the last of the three MIG_Default settings.
            if (lSetting9 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "GrunddatenDefaultProjectId Setting not found or corrupted, creating Setting");
                lSetting9 = new Setting();
                lSetting9.AdminSetting = true;
                lSetting9.isVisibleLaptop = false;
                lSetting9.isVisibleCollab = false;
                lSetting9.SettingCategory = "MIG_General";
                lSetting9.SettingGroup = "MIG_Default";
                lSetting9.SettingName = "MIGSettingDefaultId_GrunddatenProject";
                lSetting9.Value = aDefaultGrunddatenProjectId.ToString();
                aContext.Settings.Add(lSetting9);
            }
            else
            {
                lSetting9.Value = aDefaultGrunddatenProjectId.ToString();
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting GrunddatenDefaultProjectId-Setting to {aDefaultGrunddatenProjectId}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"GrunddatenDefaultProjectId-Setting set to {aDefaultGrunddatenProjectId}", aEnvironment.CurrentUserId, true);
            }
            #endregion MIGSettingDefaultId_GrunddatenProject

            // CycleStart
            #region CycleStart

            var lSetting10 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIG_CycleStart");
            // The cycle start is stored under the name MIG_CycleStart, which lacks the MIGSetting
            // prefix the other names use, so lookups elsewhere must use this exact name.
            if (lSetting10 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "CycleStart Setting not found or corrupted, creating Setting");
                lSetting10 = new Setting();
                lSetting10.AdminSetting = true;
                lSetting10.isVisibleLaptop = false;
                lSetting10.isVisibleCollab = false;
                // Filed under MIG_General like the default ids, but in group MIG_Sync, which it
                // shares with the three raw-data paths below.
                lSetting10.SettingCategory = "MIG_General";
                lSetting10.SettingGroup = "MIG_Sync";
                lSetting10.SettingName = "MIG_CycleStart";
                // Only the day is kept: Date drops the time, so a value given at 14:30 is stored
                // as midnight of that day. ToString with no format uses the current culture, so
                // the stored text depends on the culture of the running process.
                lSetting10.Value = aCycleStart.Date.ToString();
                aContext.Settings.Add(lSetting10);
            }
            else
            {
                // The update path stores the date-only text as well, so created and updated rows
                // hold the same form.
                lSetting10.Value = aCycleStart.Date.ToString();
                // Both log messages use the full aCycleStart including its time of day, so the
                // logged text can differ from the stored value, for example showing 14:30 while
                // the setting holds midnight.
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting CycleStart-Setting to {aCycleStart.ToString()}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"CycleStart-Setting set to {aCycleStart.ToString()}", aEnvironment.CurrentUserId, true);
            }
            #endregion CycleStart

            // RawDataPath SuchkreiseKandidaten
            #region RawDataPathSuchkreiseKandidaten

            var lSetting11 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingFilePath_RawDataSuchkreisAndKandidaten");
            // The raw-data path for Suchkreise with Kandidaten comes from aRawDataPathSKK; it is
            // filed under MIG_ImportAndSync in the MIG_Sync group.
            if (lSetting11 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "RawDataPath Suchkreise and Kandidaten Setting not found or corrupted, creating Setting");
                lSetting11 = new Setting();
                lSetting11.AdminSetting = true;
                lSetting11.isVisibleLaptop = false;
                lSetting11.isVisibleCollab = false;
                lSetting11.SettingCategory = "MIG_ImportAndSync";
                lSetting11.SettingGroup = "MIG_Sync";
                lSetting11.SettingName = "MIGSettingFilePath_RawDataSuchkreisAndKandidaten";
                // The path is stored unchanged; nothing checks that it exists or is well formed.
                lSetting11.Value = aRawDataPathSKK;
                aContext.Settings.Add(lSetting11);
            }
            else
            {
                lSetting11.Value = aRawDataPathSKK;
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting RawDataPath Suchkreise and Kandidaten-Setting to {aRawDataPathSKK}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"RawDataPath Suchkreise and Kandidaten-Setting set to {aRawDataPathSKK}", aEnvironment.CurrentUserId, true);
            }
            #endregion RawDataPath SuchkreiseKandidaten

            // RawDataPath OnlyKandidaten
            #region RawDataPathOnlyKandidaten

            var lSetting12 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingFilePath_RawDataOnlyKandidaten");
            // The raw-data path for Kandidaten only comes from aRawDataPathOK and has the same
            // category and group as the previous block.
            if (lSetting12 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "RawDataPath Only Kandidaten Setting not found or corrupted, creating Setting");
                lSetting12 = new Setting();
                lSetting12.AdminSetting = true;
                lSetting12.isVisibleLaptop = false;
                lSetting12.isVisibleCollab = false;
                lSetting12.SettingCategory = "MIG_ImportAndSync";
                lSetting12.SettingGroup = "MIG_Sync";
                lSetting12.SettingName = "MIGSettingFilePath_RawDataOnlyKandidaten";
                lSetting12.Value = aRawDataPathOK;
                aContext.Settings.Add(lSetting12);
            }
            else
            {
                lSetting12.Value = aRawDataPathOK;
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting RawDataPath Only Kandidaten-Setting to {aRawDataPathOK}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"RawDataPath Only Kandidaten-Setting set to {aRawDataPathOK}", aEnvironment.CurrentUserId, true);
            }
            #endregion RawDataPath OnlyKandidaten

            // RawDataPathDefaultReport
            #region RawDataPathDefaultReport

            var lSetting13 = aContext.Settings.FirstOrDefault(s => s.SettingName == "MIGSettingFilePath_DefaultSpecialReport");
            // The default special-report path comes from aRawDataPathDefault and is stored under
            // the name MIGSettingFilePath_DefaultSpecialReport.
            if (lSetting13 == null)
            {
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", "RawDataPath Default Special Reporting Setting not found or corrupted, creating Setting");
                lSetting13 = new Setting();
                lSetting13.AdminSetting = true;
                lSetting13.isVisibleLaptop = false;
                lSetting13.isVisibleCollab = false;
                lSetting13.SettingCategory = "MIG_ImportAndSync";
                lSetting13.SettingGroup = "MIG_Sync";
                lSetting13.SettingName = "MIGSettingFilePath_DefaultSpecialReport";
                lSetting13.Value = aRawDataPathDefault;
                aContext.Settings.Add(lSetting13);
            }
            else
            {
                // As in every other block, only Value changes here, and the edit is logged and
                // written to the work log under the current user.
                lSetting13.Value = aRawDataPathDefault;
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveMigSettings()", $"Setting RawDataPath Default Special Reporting-Setting to {aRawDataPathDefault}");
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"RawDataPath Default Special Reporting-Setting set to {aRawDataPathDefault}", aEnvironment.CurrentUserId, true);
            }
            #endregion RawDataPathDefaultReport



            // A single SaveChanges writes all thirteen staged changes, both new and edited rows.
            // There is no try/catch, so a failure here is thrown to the caller instead of giving a
            // false result.
            aContext.SaveChanges();
            // Reached only if SaveChanges did not throw, and lResult is still its initial true.
            return lResult;
        }
        #endregion Mig setting

        #endregion Mig section
    }

}
