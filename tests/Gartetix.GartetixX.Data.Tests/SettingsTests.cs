/*
 * Tests the settings store through SettingsManager and the XControllerSave calls, all against the
 * shared migrated store from Store. The general tests write, read and delete rows. They check that
 * the typed getters answer from a cache that InitializeSettings(context, true) reloads. The admin
 * tests check which row each save call writes and in what text form. The start-up tests fill a
 * JSON user-settings text, apply it to cultures and global values, and restore the thread cultures
 * afterwards. Tests that change shared rows or globals remove or reset them in finally blocks, so
 * later tests start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Gartetix.GartetixX.Tools;
using Newtonsoft.Json;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Einstellungen (Gruppe C): allgemeine Einstellungen, Admin-Einstellungen, Benutzereinstellungen beim Start
    public class SettingsTests
    {
        /// <summary>
        /// Returns null when no row has the name and throws when more than one does. Callers use it
        /// both to prove a row is gone and to prove a save did not add a second row.
        /// </summary>
        private static Setting Find(Entities aContext, string aName) => aContext.Settings.SingleOrDefault(s => s.SettingName == aName);

        #region allgemeine Einstellungen

        /// <summary>
        /// Both writes use the same category, group and name, so the second must update the first
        /// row; the Single query below would throw on two rows. The getters run right after the
        /// writes without a reload, so AddOrUpdateSetting must also update what they read.
        /// </summary>
        [Fact]
        public void AddOrUpdateSetting_TwiceGivesOneRow_TheCacheAnswers_AndDeleteRemovesIt()
        {
            string lName = Graph.Unique("Test");
            Store.EnsureMigrated();
            SettingsManager.AddOrUpdateSetting(new Setting { SettingCategory = "Tests", SettingGroup = "General", SettingName = lName, Value = "False" });
            // The second write also sets BinaryValue, which GetSettingsBinaryValueAsString returns
            // separately from Value.
            SettingsManager.AddOrUpdateSetting(new Setting { SettingCategory = "Tests", SettingGroup = "General", SettingName = lName, Value = "True", BinaryValue = "b" });

            using (var lContext = Store.Context())
                Assert.Equal("True", lContext.Settings.Single(s => s.SettingName == lName).Value);
            Assert.True(SettingsManager.GetSettingsValueAsBool("Tests", "General", lName, false));
            Assert.Equal("True", SettingsManager.GetSettingsValueAsString("Tests", "General", lName, "x"));
            Assert.Equal("b", SettingsManager.GetSettingsBinaryValueAsString("Tests", "General", lName, "x"));

            // After the delete the row is gone and the bool getter returns the passed default
            // false instead of the earlier True, so the cached entry is cleared too.
            SettingsManager.DeleteSetting("Tests", "General", lName);
            using (var lContext = Store.Context())
                Assert.Null(Find(lContext, lName));
            Assert.False(SettingsManager.GetSettingsValueAsBool("Tests", "General", lName, false));
        }

        /// <summary>
        /// Rows are added straight through the context, bypassing SettingsManager. The cache loaded
        /// by the first InitializeSettings call does not know them until the forced second call.
        /// </summary>
        [Fact]
        public void InitializeSettings_Forced_ReloadsTheCache_AndUnreadableValuesGiveTheDefault()
        {
            string lName = Graph.Unique("Test");
            using (var lContext = Store.Context())
            {
                SettingsManager.InitializeSettings(lContext, true);
                lContext.Settings.Add(new Setting { SettingCategory = "Tests", SettingGroup = "General", SettingName = lName, Value = "20240229" });
                lContext.Settings.Add(new Setting { SettingCategory = "Tests", SettingGroup = "General", SettingName = lName + "b", Value = "ja" });
                lContext.SaveChanges();

                // Before the reload the new name is unknown to the getters, so the passed default
                // "x" comes back.
                Assert.Equal("x", SettingsManager.GetSettingsValueAsString("Tests", "General", lName, "x"));
                SettingsManager.InitializeSettings(lContext, true);
            }
            // The text 20240229 is read as year 2024, month 02, day 29, a leap day, so the date
            // getter accepts this eight-digit year-month-day form.
            Assert.Equal(new DateTime(2024, 2, 29), SettingsManager.GetSettingsValueAsDateTime("Tests", "General", lName, DateTime.MinValue));
            Assert.True(SettingsManager.GetSettingsValueAsBool("Tests", "General", lName + "b", true));
            // The text ja has no date form, so the date getter returns the passed
            // DateTime.MinValue instead of throwing.
            Assert.Equal(DateTime.MinValue, SettingsManager.GetSettingsValueAsDateTime("Tests", "General", lName + "b", DateTime.MinValue));
        }

        /// <summary>
        /// Each sync settings type reads JSON from the BinaryValue of the row in category
        /// Synchronizations, named default, in a group named after the type plus Config. Both rows
        /// share the name default and differ only by group, so the second AddOrUpdateSetting must
        /// not replace the first.
        /// </summary>
        [Fact]
        public void SyncSettings_AreReadFromTheirJsonSetting()
        {
            Store.EnsureMigrated();
            var lOutlook = new OutlookSyncSettings { AccountName = "outlook@test", ProfileName = "Profil" };
            var lSql = new SQLSyncSettings { AccountName = "sql", DatabaseConnectionString = "Data Source=x" };
            SettingsManager.AddOrUpdateSetting(new Setting { SettingCategory = "Synchronizations", SettingGroup = "OutlookSyncSettingsConfig", SettingName = "default", BinaryValue = JsonConvert.SerializeObject(lOutlook) });
            SettingsManager.AddOrUpdateSetting(new Setting { SettingCategory = "Synchronizations", SettingGroup = "SQLSyncSettingsConfig", SettingName = "default", BinaryValue = JsonConvert.SerializeObject(lSql) });

            Assert.Equal("outlook@test", OutlookSyncSettings.GetCurrentSettings().AccountName);
            Assert.Equal("Data Source=x", SQLSyncSettings.GetCurrentSettings().DatabaseConnectionString);
            // No row for the AccessSyncSettingsConfig group is written here, and the test expects
            // GetCurrentSettings to return null.
            Assert.Null(AccessSyncSettings.GetCurrentSettings());
        }

        #endregion

        #region Admin-Einstellungen

        /// <summary>
        /// Each save call takes a context and returns true. The rows are then checked in a fresh
        /// context, so the values come from the database and not from entities the first context
        /// still tracks.
        /// </summary>
        [Fact]
        public void SaveSettingCalls_EachWriteTheirSettingsRow()
        {
            var lEnvironment = new CurrentUserEnvironment(Graph.NewUser());
            // Names of the rows the save calls below write; the machine name PC-TEST is itself
            // used as a row name.
            var lNames = new[] { "SettingAdminLoginType", "SettingAdminAutoCreateWindowsUsers", "SettingAdminUseWindowsGroups", "SaveAttachmentInDB", "RemoteCompatibilityMode", "MandatoryChapterLong",
                                 "UseDirectXDrawing", "AppCustomBorderColor", "AppSuffix", "ImageQuality", "StorePrintsSetting", "MaxAttachmentSize", "OfflineModeActive", "OfflineModeDefault",
                                 "AbsenceNotification", "LicenceUsageMessageUponFailedLogin", "PC-TEST" };
            try
            {
                using (var lContext = Store.Context())
                {
                    // Removing the rows first means each save call must insert rather than update.
                    // The finally block removes them again.
                    lContext.Settings.RemoveRange(lContext.Settings.Where(s => lNames.Contains(s.SettingName)).ToList());
                    lContext.SaveChanges();

                    Assert.True(XControllerSave.SaveSetting_LoginType(lEnvironment, LoginType.GartetixUserWithAuth, lContext));
                    Assert.True(XControllerSave.SaveSetting_AutoCreateWindowsUsers(lEnvironment, false, lContext));
                    Assert.True(XControllerSave.SaveSetting_UseWindowsGroups(lEnvironment, false, lContext));
                    Assert.True(XControllerSave.SaveSetting_StoreAllAttachmentsAutomatically(lEnvironment, false, lContext));
                    // For a user who is not a hosting user, a null mode is stored as False; the
                    // hosting test below expects True for the same call.
                    Assert.True(XControllerSave.SaveSetting_RemoteCompatibilityMode(lEnvironment, null, lContext));
                    Assert.True(XControllerSave.SaveSetting_MandatoryChapterLong(lEnvironment, true, lContext));
                    Assert.True(XControllerSave.SaveSetting_UseDirectXDrawing(lEnvironment, true, lContext));
                    // SaveSetting_AppStyling writes two rows: the color as its A,R,G,B numbers
                    // (255,1,2,3) and the suffix text.
                    Assert.True(XControllerSave.SaveSetting_AppStyling(lEnvironment, Color.FromArgb(255, 1, 2, 3), "Test", lContext));
                    Assert.True(XControllerSave.SaveSetting_ImageQuality(lEnvironment, ImageQualitySetting.Medium, lContext));
                    Assert.True(XControllerSave.SaveSetting_StorePrints(lEnvironment, PrintStoreSetting.SavePfdAlsoToDb, lContext));
                    Assert.True(XControllerSave.SaveSetting_MaxAttachmentSize(lEnvironment, 10, lContext));
                    // The two flags go to two rows, OfflineModeActive and OfflineModeDefault.
                    Assert.True(XControllerSave.SaveSetting_OfflineMode(lEnvironment, true, false, lContext));
                    Assert.True(XControllerSave.SaveSetting_AbsenceNotification(lEnvironment, 15, lContext));
                    Assert.True(XControllerSave.SaveSetting_LicenceUsageMessageUponFailedLogin(lEnvironment, true, lContext));
                    // Stores the user name as the value of a row named after the machine.
                    Assert.True(XControllerSave.SaveSetting_RememberedLoginByMachineName(lEnvironment, "anna", "PC-TEST", lContext));
                }
                // The stored text form differs by setting. The login type is stored as the number
                // 0, while image quality and print storing are stored by enum name.
                var lExpected = new Dictionary<string, string>
                {
                    { "SettingAdminLoginType", "0" }, { "SettingAdminAutoCreateWindowsUsers", "False" }, { "SettingAdminUseWindowsGroups", "False" }, { "SaveAttachmentInDB", "False" },
                    { "RemoteCompatibilityMode", "False" }, { "MandatoryChapterLong", "True" }, { "UseDirectXDrawing", "True" }, { "AppCustomBorderColor", "255,1,2,3" }, { "AppSuffix", "Test" },
                    { "ImageQuality", "Medium" }, { "StorePrintsSetting", "SavePfdAlsoToDb" }, { "MaxAttachmentSize", "10" }, { "OfflineModeActive", "True" }, { "OfflineModeDefault", "False" },
                    { "AbsenceNotification", "15" }, { "LicenceUsageMessageUponFailedLogin", "True" }, { "PC-TEST", "anna" },
                };
                using (var lContext = Store.Context())
                {
                    // The null-conditional makes a missing row fail as a value mismatch instead of
                    // throwing a NullReferenceException.
                    foreach (var vPair in lExpected)
                        Assert.Equal(vPair.Value, Find(lContext, vPair.Key)?.Value);

                    // ein zweiter Aufruf ändert dieselbe Zeile und schreibt ein Arbeitsprotokoll
                    Assert.True(XControllerSave.SaveSetting_MaxAttachmentSize(lEnvironment, 20, lContext));
                    // Find would throw if the second save had added a row, so this also checks the
                    // update path.
                    Assert.Equal("20", Find(lContext, "MaxAttachmentSize").Value);
                    Assert.Contains(lContext.WorkLogs.ToList(), w => w.LogText.EndsWith("Max Attachment Size-Setting set to 20"));

                    // die Einstellung wird dort gelesen, wo sie gespeichert wird
                    SettingsManager.InitializeSettings(lContext, true);
                    // The forced reload feeds the stored text 20 into
                    // RightsManager.MaxAttachmentSize as the int 20.
                    Assert.Equal(20, RightsManager.MaxAttachmentSize);
                }
            }
            finally
            {
                // Removes the rows and reloads the cache, so later tests see neither the rows nor
                // the value 20 in RightsManager.
                using (var lContext = Store.Context())
                {
                    lContext.Settings.RemoveRange(lContext.Settings.Where(s => lNames.Contains(s.SettingName)).ToList());
                    lContext.SaveChanges();
                    SettingsManager.InitializeSettings(lContext, true);
                }
            }
        }

        /// <summary>
        /// For a hosting user the save calls override the passed values. UseDirectXDrawing
        /// requested as true is stored as False, and a null remote mode becomes True.
        /// </summary>
        [Fact]
        public void SaveSetting_UseDirectXDrawing_IsForcedOffForHostingUsers()
        {
            var lEnvironment = new CurrentUserEnvironment(Graph.NewUser());
            try
            {
                lEnvironment.IsHostingUser = true;
                using (var lContext = Store.Context())
                {
                    Assert.True(XControllerSave.SaveSetting_UseDirectXDrawing(lEnvironment, true, lContext));
                    Assert.Equal("False", Find(lContext, "UseDirectXDrawing").Value);
                    Assert.True(XControllerSave.SaveSetting_RemoteCompatibilityMode(lEnvironment, null, lContext));
                    Assert.Equal("True", Find(lContext, "RemoteCompatibilityMode").Value);
                }
            }
            finally
            {
                lEnvironment.IsHostingUser = false;
                using (var lContext = Store.Context())
                {
                    // Removes the two rows so that a later cache reload does not carry the values
                    // forced for the hosting user.
                    lContext.Settings.RemoveRange(lContext.Settings.Where(s => s.SettingName == "UseDirectXDrawing" || s.SettingName == "RemoteCompatibilityMode").ToList());
                    lContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The bool passed to GetEntityDefaultIdList picks the list: true reads the project IDs and
        /// false the collection IDs.
        /// </summary>
        [Fact]
        public void DefaultProjectAndCollectionIdLists_AreSavedAndLoadedBack()
        {
            var lEnvironment = new CurrentUserEnvironment(Graph.NewUser());
            using (var lContext = Store.Context())
            {
                // Saving [5, 7] with an empty list gives [5, 7] for projects and an empty list for
                // collections.
                Assert.True(XControllerSave.SaveDefaultProjectAndCollectionIdList(lEnvironment, lContext, new List<int> { 5, 7 }, new List<int>()));
                Assert.Equal(new List<int> { 5, 7 }, XControllerDataLoad.GetEntityDefaultIdList(lEnvironment, lContext, true));
                Assert.Empty(XControllerDataLoad.GetEntityDefaultIdList(lEnvironment, lContext, false));

                // A null project list clears the stored projects, which then read as an empty
                // list, while the collection list becomes [9].
                Assert.True(XControllerSave.SaveDefaultProjectAndCollectionIdList(lEnvironment, lContext, null, new List<int> { 9 }));
                Assert.Empty(XControllerDataLoad.GetEntityDefaultIdList(lEnvironment, lContext, true));
                Assert.Equal(new List<int> { 9 }, XControllerDataLoad.GetEntityDefaultIdList(lEnvironment, lContext, false));
                // The second save updated the existing project row instead of adding another.
                Assert.Equal(1, lContext.Settings.Count(s => s.SettingName == "SettingDefaultIds_Projects"));
            }
        }

        #endregion

        #region Benutzereinstellungen beim Start

        /// <summary>
        /// Runs the start-up check on an empty JSON object and then applies the result.
        /// LoadStartUpSettings changes the thread cultures, so all four culture values are saved
        /// first and restored in finally.
        /// </summary>
        [Fact]
        public void UserSettingsOnStartUp_MissingSettingsAreAdded_ThenReadAndApplied()
        {
            Store.EnsureMigrated();
            // language.xml wird mit der Bibliothek ausgeliefert und liegt beim Programm (Programmordner + "Localization/language.xml")
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization", "language.xml")));
            var lCulture = Thread.CurrentThread.CurrentCulture;
            var lUiCulture = Thread.CurrentThread.CurrentUICulture;
            var lDefaultCulture = CultureInfo.DefaultThreadCurrentCulture;
            var lDefaultUiCulture = CultureInfo.DefaultThreadCurrentUICulture;
            try
            {
                // The first check on {} adds the missing settings and returns true with the filled
                // text. Checking that text again finds nothing to add and returns false.
                Assert.True(SettingsManager.CheckUserSettingsOnStartUp("{}", out string lNewSettings));
                Assert.False(SettingsManager.CheckUserSettingsOnStartUp(lNewSettings, out string lUnchanged));

                // Turns the JSON text into Setting objects for the given user. The language row
                // sits in category Languages and its value lists English with code en.
                var lUserSettings = SettingsManager.GetCurrentUserSettings(new CurrentUserEnvironment(Graph.NewUser()), lNewSettings);
                var lLanguage = lUserSettings.Single(s => s.SettingName == "LanguageType_User");
                Assert.Equal("Languages", lLanguage.SettingCategory);
                Assert.Contains("#English [en]", lLanguage.Value);
                Assert.Equal("1", lUserSettings.Single(s => s.SettingName == "ProtocollViewZoomFactor_User").Value);

                // Applying the settings sets the UI culture to en and fills the globals in
                // RightsManager, SettingsManager.Settings and StringTools that the next asserts
                // read.
                SettingsManager.LoadStartUpSettings(lUserSettings);
                Assert.Equal("en", Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
                Assert.True(RightsManager.UsePV2InsteadOfLegacyEditor);
                Assert.True(SettingsManager.Settings.Any(s => s.SettingGroup == "EmpLongName"));
                Assert.Equal("0000", StringTools.LongNameSetting);
                // The neutral salutation comes back as the German text Guten Tag even after the UI
                // culture became en.
                Assert.Equal("Guten Tag", SettingsManager.GetEmpLetterSalutationSyntax(Gender.neutral));

                // After loading names for just de, the dictionary holds exactly that one entry.
                SettingsManager.LoadLocalisedLanguageDictionary(new[] { "de" });
                Assert.Equal("Deutsch", SettingsManager.LocalizedLanguagesNames["de"]);
                Assert.Single(SettingsManager.LocalizedLanguagesNames);
            }
            finally
            {
                // DefaultThreadCurrentCulture and DefaultThreadCurrentUICulture apply to threads
                // created later in the process. Restoring them keeps the applied culture from
                // reaching other tests.
                Thread.CurrentThread.CurrentCulture = lCulture;
                Thread.CurrentThread.CurrentUICulture = lUiCulture;
                CultureInfo.DefaultThreadCurrentCulture = lDefaultCulture;
                CultureInfo.DefaultThreadCurrentUICulture = lDefaultUiCulture;
            }
        }

        /// <summary>
        /// Builds a JSON settings text one property at a time. UpdateJSonSettingString stores the
        /// setting under its name, AddPropertyToJsonText adds a value or removes it when given
        /// null, and the typed read takes a fallback.
        /// </summary>
        [Fact]
        public void JsonSettingHelpers_AddUpdateAndRemoveProperties()
        {
            var lSetting = new Setting { SettingName = "SkinStyle_User", SettingType = SettingType.DropDown, SettingCategory = "UserApp", SettingGroup = "General", isVisible = true, CreationDate = DateTime.Now, Value = "Skin1|#Skin2" };
            string lJson = SettingsManager.UpdateJSonSettingString(lSetting, null);
            Assert.Equal("Skin1|#Skin2", SettingsManager.GetPropertyFromJsonText<Setting>(lJson, "SkinStyle_User").Value);

            // Adding ShowWaitFormMotD gives two properties, the setting and the flag.
            lJson = SettingsManager.AddPropertyToJsonText(lJson, "ShowWaitFormMotD", true);
            Assert.True(SettingsManager.GetPropertyFromJsonText<bool>(lJson, "ShowWaitFormMotD", false));
            Assert.Equal(2, SettingsManager.GetPropertiesFormJsonText(lJson).Count);

            // With a null language the update adds no property, so once the flag is removed only
            // SkinStyle_User remains.
            lJson = SettingsManager.UpdateJSonSettingLanguage(null, lJson);
            lJson = SettingsManager.AddPropertyToJsonText(lJson, "ShowWaitFormMotD", null);
            Assert.Equal(new[] { "SkinStyle_User" }, SettingsManager.GetPropertiesFormJsonText(lJson).Keys.ToArray());
            // The extra { makes the text unparsable, and the read returns the fallback instead of
            // throwing.
            Assert.Equal("fallback", SettingsManager.GetPropertyFromJsonText(lJson + "{", "x", "fallback"));
        }

        #endregion
    }
}
