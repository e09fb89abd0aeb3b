/*
 * Saves administrator-level application settings as name/value rows in the Settings table of the
 * Entity Framework context the caller passes in. Each method looks up its row by SettingName and,
 * if the row is absent, creates it with a fixed category, group and visibility flags. It then
 * writes the value as a string and calls SaveChanges once at the end. In most methods, changing an
 * existing row also writes a warning log line and a WorkLogger entry for the current user. Each
 * method catches any exception, logs it through the environment and returns false; otherwise it
 * returns true, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.Linq;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Handles two optional settings in one SaveChanges: the border colour and the app suffix.
        /// A colour or a non-blank suffix creates or updates its row, while null or blank marks an
        /// existing row for deletion. Example: a colour with A=255, R=10, G=20, B=30 is stored as
        /// "255,10,20,30".
        /// </summary>
        public static bool SaveSetting_AppStyling(CurrentUserEnvironment aEnvironment, Color? aCustomBorderColor, string aCustomAppSuffix, Entities aContext)
        {
            try
            {
                // The lookup is by name only, so if several rows share the name, FirstOrDefault
                // updates or deletes just one of them.
                var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "AppCustomBorderColor");

                // A row is created only when there is a colour to store, so a null colour with no
                // existing row leaves the table unchanged.
                if (lSetting == null && aCustomBorderColor.HasValue)
                {
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_AppStyling()", "Create CustomBorderColor Setting, creating default Setting", default);
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = true;
                    lSetting.isVisibleCollab = true;
                    lSetting.SettingCategory = "Application";
                    lSetting.SettingGroup = "General";
                    lSetting.SettingName = "AppCustomBorderColor";
                    // Add only marks the new entity as tracked. Its Value is filled in by the
                    // branch below, and nothing reaches the database until SaveChanges.
                    aContext.Settings.Add(lSetting);
                }

                if (lSetting != null)
                {
                    // With a value, the row is updated; without one, the else branch marks the
                    // existing row Deleted so SaveChanges removes it. A row created above always
                    // has a value, so a freshly added entity never reaches the delete path.
                    if (aCustomBorderColor.HasValue)
                    {
                        // The bytes are joined in A, R, G, B order with plain commas and no
                        // spaces. Any code reading this setting back must split and parse in the
                        // same order.
                        lSetting.Value = String.Join(",", aCustomBorderColor.Value.A, aCustomBorderColor.Value.R, aCustomBorderColor.Value.G, aCustomBorderColor.Value.B);
                        aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_AppStyling()", $"Setting AdministrationSetting CustomBorderColor to {lSetting.Value}", default);
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"CustomBorderColor set to {lSetting.Value}", aEnvironment.CurrentUserId);
                    }
                    else
                        aContext.Entry(lSetting).State = EntityState.Deleted;
                }

                // The suffix follows the same pattern as the colour. IsNullOrWhiteSpace treats
                // null, "" and "   " alike as no suffix, so each of them deletes an existing row.
                var lSetting2 = aContext.Settings.FirstOrDefault(s => s.SettingName == "AppSuffix");

                if (lSetting2 == null && !String.IsNullOrWhiteSpace(aCustomAppSuffix))
                {
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_AppStyling()", "Create AppSuffix Setting, creating default Setting", default);
                    lSetting2 = new Setting();
                    lSetting2.AdminSetting = true;
                    lSetting2.isVisibleLaptop = true;
                    lSetting2.isVisibleCollab = true;
                    lSetting2.SettingCategory = "Application";
                    lSetting2.SettingGroup = "General";
                    lSetting2.SettingName = "AppSuffix";
                    aContext.Settings.Add(lSetting2);
                }

                if (lSetting2 != null)
                {
                    if (!String.IsNullOrWhiteSpace(aCustomAppSuffix))
                    {
                        // The suffix is stored exactly as passed, without trimming, so leading or
                        // trailing spaces are kept.
                        lSetting2.Value = aCustomAppSuffix;
                        aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_AppStyling()", $"Setting AdministrationSetting AppSuffix to {lSetting2.Value}", default);
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"AppSuffix set to {lSetting2.Value}", aEnvironment.CurrentUserId);
                    }
                    else
                        aContext.Entry(lSetting2).State = EntityState.Deleted;
                }

                // Both settings are committed by this one call, so if it throws, neither the
                // colour change nor the suffix change is written and the method returns false.
                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                // The tracked additions, edits and deletions stay in the caller's context after a
                // failure, so they are sent again if the same context is saved later.
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_AppStyling()", $"Could not AppStyling-Settings", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the enum through ToString, which yields the member name, or the number when the
        /// value is not a defined member. Row lookup, creation and saving follow the common
        /// pattern.
        /// </summary>
        public static bool SaveSetting_ImageQuality(CurrentUserEnvironment aEnvironment, ImageQualitySetting aValue, Entities aContext)
        {
            try
            {
                var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "ImageQuality");

                // A missing row is created with its value already set, and only the creation
                // warning is logged. The work-log entry in the else branch is written only when an
                // existing row changes.
                if (lSetting == null)
                {
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_ImageQuality()", "ImageQuality Setting not found or corrupted, creating default Setting", default);
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Database";
                    lSetting.SettingGroup = "Storing";
                    lSetting.SettingName = "ImageQuality";
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_ImageQuality()", $"Setting ImageQuality to {aValue}", default);
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"ImageQuality-Setting set to {aValue}", aEnvironment.CurrentUserId);
                }
                // A single SaveChanges commits either the new row or the edited value.
                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_ImageQuality()", $"Could not set ImageQuality-Setting to {aValue}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the print-store enum by name, then removes any legacy SaveReportPdfInDB row in the
        /// same commit, so after success only StorePrintsSetting remains.
        /// </summary>
        public static bool SaveSetting_StorePrints(CurrentUserEnvironment aEnvironment, PrintStoreSetting aValue, Entities aContext)
        {
            try
            {
                var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "StorePrintsSetting");

                if (lSetting == null)
                {
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_PrintStoreSetting()", "Create Print Store Setting not found or corrupted, creating default Setting", default);
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Database";
                    lSetting.SettingGroup = "Storing";
                    lSetting.SettingName = "StorePrintsSetting";
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    // Overwriting happens before the log lines, so both the warning and the
                    // work-log entry show the value now pending in the context.
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_PrintStoreSetting()", $"Setting AdministrationSetting Print Store to {aValue}", default);
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"Print Store-Setting set to {aValue}", aEnvironment.CurrentUserId);
                }

                // Both Any and FirstOrDefault query the database. The null check covers a row that
                // disappears between the two queries.
                if (aContext.Settings.Any(s => s.SettingName == "SaveReportPdfInDB"))
                {
                    var lPdfStoreSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "SaveReportPdfInDB");

                    // The deletion is only staged here. It is committed together with the
                    // print-store value by the SaveChanges below, so a failure there leaves the
                    // old row in place.
                    if (lPdfStoreSetting != null)
                        aContext.Entry(lPdfStoreSetting).State = EntityState.Deleted;
                }

                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_PrintStoreSetting()", $"Could not set Print Store-Setting to {aValue}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the integer as text through int.ToString. There is no range check, so zero or
        /// negative numbers are saved as given.
        /// </summary>
        public static bool SaveSetting_MaxAttachmentSize(CurrentUserEnvironment aEnvironment, int aValue, Entities aContext)
        {
            try
            {
                var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "MaxAttachmentSize");

                if (lSetting == null)
                {
                    // This warning is written only when the row has to be created. Updates instead
                    // log the new value together with a work-log entry.
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_MaxAttachmentSize()", "Create Max Attachment Size Setting not found or corrupted, creating default Setting", default);
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Database";
                    lSetting.SettingGroup = "Storing";
                    lSetting.SettingName = "MaxAttachmentSize";
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_MaxAttachmentSize()", $"Setting Max Attachment Size to {aValue}", default);
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Setting, WorkLogMethod.Edit, $"Max Attachment Size-Setting set to {aValue}", aEnvironment.CurrentUserId);
                }
                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_MaxAttachmentSize()", $"Could not set Max Attachment Size-Setting to {aValue}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each nullable flag is independent: null leaves that setting untouched, and a value
        /// creates or updates its row. The stored value is forced to false when the user is a
        /// hosting user or the database is local. Example: aValueModeActive = true with
        /// IsHostingUser true stores "False".
        /// </summary>
        public static bool SaveSetting_OfflineMode(CurrentUserEnvironment aEnvironment, bool? aValueModeActive, bool? aValueModeDefault, Entities aContext)
        {
            try
            {
                if (aValueModeActive.HasValue)
                {
                    // The && chain yields true only when both RightsManager checks are false and
                    // the caller asked for true. bool.ToString then stores "True" or "False".
                    var lValue = !RightsManager.IsHostingUser && !RightsManager.IsLocalDatabase && aValueModeActive.Value;
                    var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "OfflineModeActive");

                    if (lSetting == null)
                    {
                        lSetting = new Setting();
                        lSetting.AdminSetting = true;
                        lSetting.isVisibleLaptop = false;
                        lSetting.isVisibleCollab = false;
                        lSetting.SettingCategory = "Application";
                        lSetting.SettingGroup = "OfflineMode";
                        lSetting.SettingName = "OfflineModeActive";
                        lSetting.Value = lValue.ToString();
                        aContext.Settings.Add(lSetting);
                    }
                    else
                    {
                        // Unlike a newly created row, an updated row produces a warning and a
                        // work-log entry under the Login module with the value actually stored,
                        // not the requested one.
                        lSetting.Value = lValue.ToString();
                        aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_OfflineMode()", $"Setting OfflineMode Active to {lValue}", default);
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.Edit, $"OfflineMode Active-Setting set to {lValue}", aEnvironment.CurrentUserId);
                    }
                }

                if (aValueModeDefault.HasValue)
                {
                    // The same forcing rule applies to the default flag, so hosting or
                    // local-database setups can never store "True" for either setting.
                    var lValue = !RightsManager.IsHostingUser && !RightsManager.IsLocalDatabase && aValueModeDefault.Value;
                    var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "OfflineModeDefault");

                    if (lSetting == null)
                    {
                        lSetting = new Setting();
                        lSetting.AdminSetting = true;
                        lSetting.isVisibleLaptop = false;
                        lSetting.isVisibleCollab = false;
                        lSetting.SettingCategory = "Application";
                        lSetting.SettingGroup = "OfflineMode";
                        lSetting.SettingName = "OfflineModeDefault";
                        lSetting.Value = lValue.ToString();
                        aContext.Settings.Add(lSetting);
                    }
                    else
                    {
                        lSetting.Value = lValue.ToString();
                        aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_OfflineMode()", $"Setting OfflineMode Default to {lValue}", default);
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.Edit, $"OfflineMode Default-Setting set to {lValue}", aEnvironment.CurrentUserId);
                    }
                }

                // SaveChanges runs only if at least one flag was given. When both are null,
                // nothing is written and the method still returns true.
                if (aValueModeActive.HasValue || aValueModeDefault.HasValue)
                    aContext.SaveChanges();
            }
            catch (Exception e)
            {
                // The ?. and ?? operators print "NULL" for a flag that was not supplied. The
                // hosting state is added to help explain why a requested true may have been stored
                // as false.
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_OfflineMode()", $"Could not set OfflineMode-Settings. Active to {aValueModeActive?.ToString() ?? "NULL"} | Default to {aValueModeDefault?.ToString() ?? "NULL"} | IsHostingUser: {RightsManager.IsHostingUser}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the integer as text under Users/Workflow. The log messages describe it in
        /// minutes, and the value is not range-checked.
        /// </summary>
        public static bool SaveSetting_AbsenceNotification(CurrentUserEnvironment aEnvironment, int aValue, Entities aContext)
        {
            try
            {
                var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "AbsenceNotification");

                if (lSetting == null)
                {
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Users";
                    lSetting.SettingGroup = "Workflow";
                    lSetting.SettingName = "AbsenceNotification";
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_AbsenceNotification()", $"Setting AdministrationSetting Absence Notification to {aValue} Minutes", default);
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.Edit, $"Set User Absence Notification-Setting set to {aValue} Minutes", aEnvironment.CurrentUserId);
                }
                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_AbsenceNotification()", $"Could not set Absence Notification-Setting to {aValue} Minutes", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the flag as "True" or "False" under Users/Workflow. The log entries use the tag
        /// SaveSetting_UsageMessageUponFailedLogin, so search the logs by that name.
        /// </summary>
        public static bool SaveSetting_LicenceUsageMessageUponFailedLogin(CurrentUserEnvironment aEnvironment, bool aValue, Entities aContext)
        {
            try
            {
                var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "LicenceUsageMessageUponFailedLogin");

                if (lSetting == null)
                {
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Users";
                    lSetting.SettingGroup = "Workflow";
                    lSetting.SettingName = "LicenceUsageMessageUponFailedLogin";
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_UsageMessageUponFailedLogin()", $"Setting AdministrationSetting Usage Message upon failed login to {aValue}", default);
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.Edit, $"Set Usage Message upon failed login-Setting set to {aValue}", aEnvironment.CurrentUserId);
                }
                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_UsageMessageUponFailedLogin()", $"Could not set Usage Message upon failed login-Setting to {aValue}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the flag. When it is true, the method also rebuilds group memberships from
        /// Windows groups before the single SaveChanges. If that sync throws, the flag change is
        /// not committed either and false is returned.
        /// </summary>
        public static bool SaveSetting_UseWindowsGroups(CurrentUserEnvironment aEnvironment, bool aValue, Entities aContext)
        {
            try
            {
                var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "SettingAdminUseWindowsGroups");

                if (lSetting == null)
                {
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_UseWindowsGroups()", "UseWindowsGroups Setting not found or corrupted, creating default Setting", default);
                    lSetting = new Setting();
                    lSetting.AdminSetting = true;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Security";
                    lSetting.SettingGroup = "General";
                    lSetting.SettingName = "SettingAdminUseWindowsGroups";
                    lSetting.Value = aValue.ToString();
                    aContext.Settings.Add(lSetting);
                }
                else
                {
                    lSetting.Value = aValue.ToString();
                    aEnvironment.Log(ErrorLogLevel.Warn, "XControllerSave.SaveSetting_UseWindowsGroups()", $"Setting UseWindowsGroups-Setting to {aValue}", default);
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.Edit, $"Use Windows Groups-Setting set to {aValue}", aEnvironment.CurrentUserId);
                }

                // The inner handler logs a sync-specific message and rethrows. The outer catch
                // then logs again with the exception and returns false, so one failure yields two
                // error entries.
                try
                {
                    if (aValue)
                    {
                        // Include loads each group's UsersInThisGroup collection, so the
                        // collection can be cleared and refilled on the tracked entities below.
                        var lGroupUsers = aContext.Users.Include(s => s.UsersInThisGroup).Where(s => s.IsActive && s.IsGroup).ToList();
                        // The Windows group list is fetched once and reused for every group in the
                        // loop.
                        var lWindowsGroups = WindowsUserTools.GetAllWindowsGroups();
                        var lMatchedGroups = new List<string>() { };
                        foreach (var lGroup in lGroupUsers)
                        {
                            //Try to search ADInformation based on SID, if not present the username will be searched
                            WindowsUser lADGroup = null;
                            // A SID match is tried first. The name fallback then compares account
                            // names in lower case, so "Staff" and "staff" match.
                            if (!string.IsNullOrWhiteSpace(lGroup.WindowsUserSID))
                                lADGroup = lWindowsGroups.FirstOrDefault(s => s.WindowsSID == lGroup.WindowsUserSID);

                            if (lADGroup == null && !string.IsNullOrWhiteSpace(lGroup.FullName))
                                lADGroup = lWindowsGroups.FirstOrDefault(s => s.AccountName.ToLower() == lGroup.UserName.ToLower());

                            // A matched group takes its name, full name, SID and domain from the
                            // Windows account and is added to the list used for membership checks.
                            // An unmatched group is deactivated.
                            if (lADGroup != null)
                            {
                                lGroup.UserName = lADGroup.AccountName;
                                lGroup.FullName = lADGroup.AccountName;
                                lGroup.WindowsUserSID = lADGroup.WindowsSID;
                                lGroup.DomainName = lADGroup.DomainName;

                                lMatchedGroups.Add(lGroup.UserName);
                            }
                            else
                                lGroup.IsActive = false;

                            // Memberships are cleared for every loaded group, matched or not, so
                            // membership is rebuilt from scratch and deactivated groups end up
                            // with no members.
                            lGroup.UsersInThisGroup.Clear();
                        }

                        // Each active non-group user is checked only against the matched group
                        // names, so one group-membership check runs per user.
                        foreach (var lUser in aContext.Users.Where(s => s.IsActive && !s.IsGroup).ToList().Where(s => s.IsActive))
                        {
                            foreach (var lWindowsGroupName in WindowsUserTools.CheckUserIsInGroup(lUser.UserName, lMatchedGroups))
                            {
                                // The group is found by FullName, which was set to the Windows
                                // account name above, so returned names resolve to matched groups.
                                // The IsActive filter skips deactivated ones. Example: a group
                                // matched to account "Staff" gets FullName "Staff", and a user
                                // reported in "Staff" is added to it.
                                var lGroupUser = lGroupUsers.FirstOrDefault(s => s.FullName == lWindowsGroupName && s.IsActive);

                                if (lGroupUser != null)
                                    lGroupUser.UsersInThisGroup.Add(lUser);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_UseWindowsGroups()", $"Error while matching Groups and Users to WindowsAccounts", default);
                    throw;
                }

                // Everything is committed together: the flag, the rewritten group identities, the
                // deactivations and the rebuilt memberships.
                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_UseWindowsGroups()", $"Could not set UseWindowsGroups-Setting to {aValue}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps one remembered login name per machine, in a row keyed by category Login, group
        /// RememberedLoginName and the machine name. The row is marked non-admin and hidden, and no
        /// warning or work-log entry is written for it.
        /// </summary>
        public static bool SaveSetting_RememberedLoginByMachineName(CurrentUserEnvironment aEnvironment, string aLoginName, string aMachineName, Entities aContext)
        {
            try
            {
                // All three fields must match. A machine-name row under a different category or
                // group is not found, so a new row is created.
                var lSetting = aContext.Settings.FirstOrDefault(s => s.SettingCategory == "Login" && s.SettingGroup == "RememberedLoginName" && s.SettingName == aMachineName);

                if (lSetting == null)
                {
                    lSetting = new Setting();
                    lSetting.AdminSetting = false;
                    lSetting.isVisible = false;
                    lSetting.isVisibleLaptop = false;
                    lSetting.isVisibleCollab = false;
                    lSetting.SettingCategory = "Login";
                    lSetting.SettingGroup = "RememberedLoginName";
                    lSetting.SettingName = aMachineName;
                    lSetting.Value = aLoginName;
                    aContext.Settings.Add(lSetting);
                }

                // The value is assigned for new and existing rows alike, so each call overwrites
                // the previously remembered login for that machine.
                lSetting.Value = aLoginName;
                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveSetting_RememberedLoginByMachineName()", $"Could not set RememberedLoginName-Setting for {aMachineName} to {aLoginName}", e);
                return false;
            }

            return true;
        }
    }
}
