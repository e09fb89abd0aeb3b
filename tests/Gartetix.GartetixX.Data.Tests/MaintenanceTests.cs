/*
 * Runs the maintenance routines against data built with Graph and checks their effect by reading
 * rows back through a fresh context. Global and per-project fixes must write their upgrade keys
 * and change nothing on a second run. Orphan cleanup must soft-delete children of deleted parents,
 * and binary cleanup must remove unreferenced images unless offline mode is on. The status-check
 * tests walk every value of each status enum, and the last test answers a modal message box with a
 * timer. LoggedIn sets RightsManager's static current user for the tests that wrap their body in
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Wartung: globale und projektweise Fixes, Waisen-Bereinigung, unbenutzte Binärdaten, Statusmeldungen
    public class MaintenanceTests
    {
        // angemeldeter Benutzer, wie ihn LoginManager nach der Anmeldung setzt; Dispose meldet wieder ab
        private sealed class LoggedIn : IDisposable
        {
            public readonly User User;
            /// <summary>
            /// The user goes into both static places that Dispose clears again. aCentralRightsAdmin
            /// only changes the in-memory object; the stored user row is not updated after
            /// CreateUser.
            /// </summary>
            public LoggedIn(bool aCentralRightsAdmin = false)
            {
                User = Graph.NewUser();
                User.RightsIsCentralRightsAdmin = aCentralRightsAdmin;
                RightsManager.UserEnvironment.CurrentUser = User;
                RightsManager.CurrentUser = User;
            }
            public void Dispose()
            {
                // Static state outlives the test, so clearing it here keeps the next test from
                // running as this user, even when an assertion throws inside the using block.
                RightsManager.UserEnvironment.CurrentUser = null;
                RightsManager.CurrentUser = null;
                RightsManager.ClearUserSettings();
            }
        }

        private static int NewBinaryImage(Entities aContext, int aUserId)
        {
            // The row is saved at once so the generated BinaryImageID can be returned and
            // referenced by later rows.
            var lImage = new BinaryImage { OriginalImage = new byte[] { 1, 2, 3 }, CreationDate = DateTime.Now, CreatedByID = aUserId };
            aContext.BinaryImages.Add(lImage);
            aContext.SaveChanges();
            return lImage.BinaryImageID;
        }

        private static int NewItemImage(Entities aContext, Graph.Ids aGraph, int aBinaryImageId)
        {
            // Links the binary to the graph's report item, which the cleanup tests expect to keep
            // that binary.
            var lImage = new ReportItemImage { ReportItemID = aGraph.ReportItemID, BinaryImageID = aBinaryImageId, CreationDate = DateTime.Now, CreatedByID = aGraph.User.UserID };
            aContext.ReportItemImages.Add(lImage);
            aContext.SaveChanges();
            return lImage.ReportItemImageID;
        }

        [Fact]
        public void GlobalFixes_AddTheirKeys_AndASecondRunChangesNothing()
        {
            using (new LoggedIn())
            {
                var lGraph = Graph.NewProject();
                using (var lContext = Store.Context())
                {
                    // Altwert: Beteiligte mit Firma bezeichnet
                    var lSetting = lContext.ReportCollectionSettings.First(s => s.ReportCollection.ReportCollectionID == lGraph.ReportCollectionID);
                    // After the first run the fix is expected to have switched
                    // InvolvedPrintCompany back on for this setting.
                    lSetting.NamingOfInvolvedInItems = 2;
                    lSetting.InvolvedPrintCompany = false;
                    lContext.SaveChanges();
                }
                // A new context makes the fix read the saved setting from the store, not from the
                // previous context's cache.
                using (var lContext = Store.Context())
                {
                    Assert.True(XControllerFixes.ApplyGlobalFixesAndUpdates(lContext, true, out List<ErrorCodes> lErrors));
                    // Keys are compared lower-cased, so the test expects
                    // ApplyGlobalFixesAndUpdates to store them in lower case.
                    foreach (string lKey in new[] { "FixDoubledBinaryImages", "DateTimeAlreadyChecked", "SetInitialTaskItemDefaults", "FixDefaultPrintOptionsForInvolved", "UpdateForDotNet5", "MigrateAdminSettings", "FixItemsStatusText", "ResetIsRootForReport" })
                        Assert.True(lContext.TableUpgrades.Any(u => u.TableUpgradeKey == lKey.ToLower()), lKey);
                    // AsNoTracking queries the store, so this passes only if the fix saved the
                    // change rather than just tracking it.
                    Assert.True(lContext.ReportCollectionSettings.AsNoTracking().First(s => s.ReportCollection.ReportCollectionID == lGraph.ReportCollectionID).InvolvedPrintCompany);
                    Assert.True(lContext.TaskItemTypes.Any(t => t.Name == "FromAttributeTask" && t.IsDefault));
                }
                using (var lContext = Store.Context())
                {
                    // Rows are counted before the second run. Equal counts afterwards mean the
                    // stored keys kept the fixes from adding keys or task item types again.
                    int lKeys = lContext.TableUpgrades.Count(), lTypes = lContext.TaskItemTypes.Count();
                    Assert.True(XControllerFixes.ApplyGlobalFixesAndUpdates(lContext, true, out List<ErrorCodes> lErrors));
                    Assert.Equal(lKeys, lContext.TableUpgrades.Count());
                    Assert.Equal(lTypes, lContext.TaskItemTypes.Count());
                }
            }
        }

        [Fact]
        public void ProjectFixes_AfterAnImport_GiveACollectionWithoutResubmissionStatusOne_OncePerProject()
        {
            using (new LoggedIn())
            {
                var lGraph = Graph.NewReportItem();
                // Random.Next(100000, 900000) gives a value from 100000 to 899999. It is written
                // as ProjectNumber below and passed as the old project ID, which the upgrade key
                // is stored under.
                int lOldProjectId = new Random().Next(100000, 900000);
                using (var lContext = Store.Context())
                {
                    // importiertes Altprojekt: Projektnummer = alte Projekt-ID, Sammlung ohne Wiedervorlage-Status
                    lContext.Projects.Find(lGraph.ProjectID).ProjectNumber = lOldProjectId;
                    // Soft-deleting every resubmission status of the collection leaves it without
                    // one, the case the fix must repair.
                    foreach (var lStatus in lContext.ReportItemStatus.Where(s => s.ReportCollectionID == lGraph.ReportCollectionID && s.StatusType == ReportItemStatusType.Resubmission))
                        lStatus.IsDeleted = true;
                    lContext.ReportItems.Find(lGraph.ReportItemID).ReportItemComment = "Notiz";   // Punkt mit Kommentar
                    lContext.SaveChanges();
                }
                // Each of the two runs must leave exactly one default resubmission status. The
                // second run must therefore neither add a duplicate nor fail on the key the first
                // one wrote.
                for (int i = 0; i < 2; i++)
                {
                    using (var lContext = Store.Context())
                    {
                        Assert.True(XControllerFixes.ApplyProjectFixesAndUpdates(lOldProjectId, lGraph.ProjectID, lContext, true, out List<ErrorCodes> lErrors));
                        Assert.Single(lContext.ReportItemStatus.Where(s => s.ReportCollectionID == lGraph.ReportCollectionID && s.StatusType == ReportItemStatusType.Resubmission && s.IsDefaultType).ToList());
                        Assert.True(TableUpgrade.KeyExists("FixDefaultResubmission", lOldProjectId, lContext));
                        // The item given a comment above is expected to be marked
                        // AdditionalChangesWereMade by the fix.
                        Assert.True(lContext.ReportItems.AsNoTracking().Single(r => r.ReportItemID == lGraph.ReportItemID).AdditionalChangesWereMade);
                    }
                }
            }
        }

        [Fact]
        public void DeleteOrphans_MarksTheLiveChildrenOfDeletedParents()
        {
            // There is no LoggedIn here. DeleteOrphans gets the graph's environment, whose user
            // the test expects as DeletedByID.
            var lGraph = Graph.NewReportItem();
            var lDeletedUser = Graph.NewUser();
            int lSettingId;
            using (var lContext = Store.Context())
            {
                // die leere Abteilung legt die Anwendung mit dem ersten Adressbuch-Eintrag an
                Department.GetDefaultDepartment(lContext);
                var lSetting = new UserSetting { UserID = lDeletedUser.UserID, SettingName = "Test", Value = "1", CreationDate = DateTime.Now };
                lContext.UserSettings.Add(lSetting);
                lContext.SaveChanges();
                lSettingId = lSetting.SettingID;
                // Both parents are soft-deleted only after the setting row exists. The setting,
                // the report and the report item thereby become live children of deleted parents.
                lContext.Users.Find(lDeletedUser.UserID).IsDeleted = true;
                lContext.ReportCollections.Find(lGraph.ReportCollectionID).IsDeleted = true;
                lContext.SaveChanges();
            }
            using (var lContext = Store.Context())
            {
                Assert.True(XControllerCleanDatabase.DeleteOrphans_SQLCE(lGraph.Environment, true, lContext));
                // The dynamic IsDeleted filters hide soft-deleted rows, so they are switched off
                // before reading the marked rows.
                lContext.DisableAllFilters();
                Assert.True(lContext.UserSettings.AsNoTracking().Single(s => s.SettingID == lSettingId).IsDeleted);
                var lReport = lContext.Reports.AsNoTracking().Single(r => r.ReportID == lGraph.ReportID);
                Assert.True(lReport.IsDeleted);
                Assert.Equal(lGraph.User.UserID, lReport.DeletedByID);
                Assert.True(lContext.ReportItems.AsNoTracking().Single(r => r.ReportItemID == lGraph.ReportItemID).IsDeleted);
            }
        }

        [Fact]
        public void CleanUpUnusedBinaries_RemovesUnreferencedAndUnlinkedBinaries_KeepsUsedOnes()
        {
            var lGraph = Graph.NewReportItem();
            int lFree, lUsed, lLogo, lCompanyId;
            using (var lContext = Store.Context())
            {
                // The three binaries cover three cases: lFree is referenced by nothing, lUsed by a
                // report item image, and lLogo only by a deleted company.
                lFree = NewBinaryImage(lContext, lGraph.User.UserID);
                lUsed = NewBinaryImage(lContext, lGraph.User.UserID);
                lLogo = NewBinaryImage(lContext, lGraph.User.UserID);
                NewItemImage(lContext, lGraph, lUsed);
                // gelöschte Firma mit Logo, dazu eine Firma ohne Logo
                var lDeleted = new Company { CompanyShort = Graph.Unique("F"), CompanyImageID = lLogo, IsDeleted = true, CreationDate = DateTime.Now, CreatedByID = lGraph.User.UserID };
                lContext.Companies.Add(lDeleted);
                // This adds a company whose CompanyImageID is null alongside the deleted one that
                // owns the logo.
                lContext.Companies.Add(new Company { CompanyShort = Graph.Unique("F"), CreationDate = DateTime.Now, CreatedByID = lGraph.User.UserID });
                lContext.SaveChanges();
                lCompanyId = lDeleted.CompanyID;
            }
            using (var lContext = Store.Context())
            {
                Assert.True(XControllerCleanDatabase.CleanUpUnusedBinaries_SQLCE(lGraph.Environment, true, lContext));
                Assert.False(lContext.BinaryImages.Any(b => b.BinaryImageID == lFree));
                Assert.True(lContext.BinaryImages.Any(b => b.BinaryImageID == lUsed));
                // The logo goes because its only owner is deleted. The deleted company's
                // CompanyImageID is cleared so it no longer points at the removed row.
                Assert.False(lContext.BinaryImages.Any(b => b.BinaryImageID == lLogo));
                lContext.DisableAllFilters();
                Assert.Null(lContext.Companies.AsNoTracking().Single(c => c.CompanyID == lCompanyId).CompanyImageID);
            }
        }

        [Fact]
        public void DeleteEntity_WithCleanUp_TakesTheSqlCeBranch_AndRemovesTheFreeImageAndTheDeletedCompanysLogo()
        {
            var lGraph = Graph.NewProject();
            int lFree, lLogo, lCompanyId;
            using (var lContext = Store.Context())
            {
                // die leere Abteilung legt die Anwendung mit dem ersten Adressbuch-Eintrag an
                Department.GetDefaultDepartment(lContext);
                lFree = NewBinaryImage(lContext, lGraph.User.UserID);
                lLogo = NewBinaryImage(lContext, lGraph.User.UserID);
                var lCompany = new Company { CompanyShort = Graph.Unique("F"), CompanyImageID = lLogo, CreationDate = DateTime.Now, CreatedByID = lGraph.User.UserID };
                lContext.Companies.Add(lCompany);
                lContext.SaveChanges();
                lCompanyId = lCompany.CompanyID;
            }
            // ohne Kooperation: Typ der Datenbank aus AdminSettings
            Assert.Equal(6, Coop.Coop.Instance.DatabaseType);
            using (var lContext = Store.Context())
            {
                // The company is live until this call. With both flags true, DeleteEntity is
                // expected to remove its logo and also lFree, which has no link to the company at
                // all.
                Assert.True(XControllerDelete.DeleteEntity(lGraph.Environment, lContext.Companies.Find(lCompanyId), lContext, true, true));
                Assert.False(lContext.BinaryImages.Any(b => b.BinaryImageID == lFree));
                Assert.False(lContext.BinaryImages.Any(b => b.BinaryImageID == lLogo));
            }
        }

        [Fact]
        public void MergeCompanyProjectDataDuplicates_SwitchesTheDuplicatesEmployees_AndDeletesTheDuplicate()
        {
            var lGraph = Graph.NewReportItem();
            int lBaseId, lDuplicateId, lBaseEmployeeId, lDuplicateEmployeeId;
            using (var lContext = Store.Context())
            {
                // The duplicate shares CompanyLong with the base and differs only by the "_(1)"
                // suffix on the short name. Each company gets an employee with the same short and
                // last name.
                lBaseId = XControllerCompanyProjectData.AddCompanyProjectData(lGraph.Environment, lContext, new CompanyProjectData { ProjectID = lGraph.ProjectID, CompanyShort = "MF", CompanyLong = "Merge GmbH", Guid = Guid.NewGuid() }).Item3;
                lDuplicateId = XControllerCompanyProjectData.AddCompanyProjectData(lGraph.Environment, lContext, new CompanyProjectData { ProjectID = lGraph.ProjectID, CompanyShort = "MF_(1)", CompanyLong = "Merge GmbH", Guid = Guid.NewGuid() }).Item3;
                lBaseEmployeeId = XControllerEmployeeProjectData.AddEmployeeProjectData(lGraph.Environment, lContext, new EmployeeProjectData { ProjectID = lGraph.ProjectID, CompanyProjectDataID = lBaseId, EmployeeShort = "MP", EmployeeLastName = "Muster" }).Item3;
                lDuplicateEmployeeId = XControllerEmployeeProjectData.AddEmployeeProjectData(lGraph.Environment, lContext, new EmployeeProjectData { ProjectID = lGraph.ProjectID, CompanyProjectDataID = lDuplicateId, EmployeeShort = "MP", EmployeeLastName = "Muster" }).Item3;
                // The meeting leader points at the duplicate's employee, so the merge must switch
                // it to the base company's employee.
                lContext.Reports.Find(lGraph.ReportID).MeetingLeaderID = lDuplicateEmployeeId;
                lContext.SaveChanges();
            }
            // The merge takes no context, so its effect is read back through a new one.
            XControllerCleanDatabase.MergeCompanyProjectDataDuplicates(lGraph.Environment, lGraph.ProjectID, false);
            using (var lContext = Store.Context())
            {
                Assert.Equal(lBaseEmployeeId, lContext.Reports.AsNoTracking().Single(r => r.ReportID == lGraph.ReportID).MeetingLeaderID);
                // With the filters active only the base company is listed. The unfiltered read
                // below shows the duplicate was soft-deleted, not removed.
                Assert.Equal(new[] { lBaseId }, lContext.CompanyProjectData.Where(c => c.ProjectID == lGraph.ProjectID).Select(c => c.CompanyProjectDataID).ToArray());
                lContext.DisableAllFilters();
                Assert.True(lContext.CompanyProjectData.AsNoTracking().Single(c => c.CompanyProjectDataID == lDuplicateId).IsDeleted);
            }
        }

        [Fact]
        public void CleanUpUnusedBinaries_InOfflineMode_DeletesNothing()
        {
            var lGraph = Graph.NewProject();
            int lFree;
            using (var lContext = Store.Context())
                lFree = NewBinaryImage(lContext, lGraph.User.UserID);
            // IsInOfflineMode is static, so the finally block resets it; otherwise later tests
            // would run offline.
            RightsManager.IsInOfflineMode = true;
            try
            {
                using (var lContext = Store.Context())
                {
                    // Offline, the cleanup still reports success while leaving the unreferenced
                    // binary in place.
                    Assert.True(XControllerCleanDatabase.CleanUpUnusedBinaries_SQLCE(lGraph.Environment, true, lContext));
                    Assert.True(lContext.BinaryImages.Any(b => b.BinaryImageID == lFree));
                }
            }
            finally
            {
                RightsManager.IsInOfflineMode = false;
            }
        }

        [Fact]
        public void FixDoubledBinaryImages_OnSqlCe_RemovesUnreferencedBinaries_AndSetsTheImageCodes()
        {
            var lGraph = Graph.NewReportItem();
            int lFree, lUsed, lImage;
            using (var lContext = Store.Context())
            {
                lContext.ReportItems.Find(lGraph.ReportItemID).IsRoot = true;
                lContext.SaveChanges();
                lFree = NewBinaryImage(lContext, lGraph.User.UserID);
                lUsed = NewBinaryImage(lContext, lGraph.User.UserID);
                lImage = NewItemImage(lContext, lGraph, lUsed);
            }
            using (var lContext = Store.Context())
            {
                // Unlike CleanUpUnusedBinaries this call takes no environment. With both flags
                // false it is expected to remove lFree, keep lUsed and fill the image code.
                Assert.True(XControllerFixes.FixDoubledBinaryImages(lContext, false, false));
                Assert.False(lContext.BinaryImages.Any(b => b.BinaryImageID == lFree));
                Assert.True(lContext.BinaryImages.Any(b => b.BinaryImageID == lUsed));
                // Sammlung/Bericht/Bericht des Stamm-Eintrags.Eintrag/Position (2 = nach dem Text)
                Assert.Equal("BS/1/1.1/2", lContext.ReportItemImages.AsNoTracking().Single(i => i.ReportItemImageID == lImage).Code);
            }
        }

        [Fact]
        public void StatusCheck_ErrorGivesFalseWithLocalizedTextAndButtons_NoErrorsGivesTrue()
        {
            // A failing status returns false and hands back the buttons and text to show:
            // RetryCancel and the text from resMan here.
            Assert.False(XControllerErrorHandling.CheckForReportItemSavingStatus(Status_ReportItemSaving.Error_ItemNotFound_ToPhenix, out MessageBoxButtons lButtons, out string lText));
            Assert.Equal(MessageBoxButtons.RetryCancel, lButtons);
            Assert.Equal(ProLocalization.resMan.GetString("Status_ReportItemSaving_Error_ItemNotFound_ToPhenix"), lText);
            Assert.False(string.IsNullOrWhiteSpace(lText));

            // Arbeitsprotokoll: nur OK, ohne Wiederholen-Hinweis
            Assert.False(XControllerErrorHandling.CheckForTaskItemSavingStatus(Status_TaskItemSaving.Error_SavingWorkLog, out lButtons, out lText));
            Assert.Equal(MessageBoxButtons.OK, lButtons);
            // This status's text is looked up in resManError, not in resMan as for the report item
            // error above.
            Assert.Equal(ProLocalization.resManError.GetString("Status_TaskItemSaving_Error_SavingWorkLog"), lText);

            // NoErrors returns true with an empty text, not null.
            Assert.True(XControllerErrorHandling.CheckForReportItemSavingStatus(Status_ReportItemSaving.NoErrors, out lButtons, out lText));
            Assert.Equal(string.Empty, lText);
            Assert.True(XControllerErrorHandling.CheckForImageHandlingStatus(Status_ImageHandling.NoErrors, out lButtons, out lText));
            Assert.Equal(string.Empty, lText);
        }

        /// <summary>
        /// Calls the check once per value of T. A value passes when the check succeeds or gives a
        /// non-blank text, and a failure message is the type name, a dot and the value name.
        /// </summary>
        private static void AssertEveryFailureHasAText<T>(Func<T, Tuple<bool, string>> aCheck)
        {
            foreach (T lStatus in Enum.GetValues(typeof(T)))
            {
                var lResult = aCheck(lStatus);
                Assert.True(lResult.Item1 || !string.IsNullOrWhiteSpace(lResult.Item2), typeof(T).Name + "." + lStatus);
            }
        }

        [Fact]
        public void StatusCheck_EveryFailingStatusHasALocalizedText()
        {
            // All lambdas share b and t. Arguments are evaluated left to right, so each call
            // assigns t before Tuple.Create reads it.
            MessageBoxButtons b;
            string t;
            AssertEveryFailureHasAText<Status_ReportItemSaving>(s => Tuple.Create(XControllerErrorHandling.CheckForReportItemSavingStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_ParticipantSaving>(s => Tuple.Create(XControllerErrorHandling.CheckForParticipantSavingStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_ReportSaving>(s => Tuple.Create(XControllerErrorHandling.CheckForReportSavingStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_GetAllOpenItemsForReport>(s => Tuple.Create(XControllerErrorHandling.CheckForGetAllOpenItemsForReportStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_ReportCollectionSettingTemplateRefresh>(s => Tuple.Create(XControllerErrorHandling.CheckForReportCollectionSettingTemplateRefreshStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_TemplateMigration>(s => Tuple.Create(XControllerErrorHandling.CheckForTemplateMigrationStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_TaskItemSaving>(s => Tuple.Create(XControllerErrorHandling.CheckForTaskItemSavingStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_CommentSaving>(s => Tuple.Create(XControllerErrorHandling.CheckForCommentSavingStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_ReportingSettingSaving>(s => Tuple.Create(XControllerErrorHandling.CheckForReportingSettingSavingStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_ReviewRequestSaving>(s => Tuple.Create(XControllerErrorHandling.CheckForReviewRequestSavingStatus(s, out b, out t), t));
            AssertEveryFailureHasAText<Status_ImageHandling>(s => Tuple.Create(XControllerErrorHandling.CheckForImageHandlingStatus(s, out b, out t), t));
            // The print engine check also takes an environment and a context. Its PrintType, null
            // argument and tab output are passed or discarded unchecked.
            using (var lContext = Store.Context())
            {
                var lEnvironment = new CurrentUserEnvironment(Graph.NewUser());
                AssertEveryFailureHasAText<Status_PrintEngine>(s => Tuple.Create(XControllerErrorHandling.CheckForPrintEngineStatus(lEnvironment, s, PrintType.None, null, PrintEntity.Report, lContext, out b, out t, out ReportCollectionTab lTab), t));
            }
        }

        [Fact]
        public void DefaultRightsNote_ShowsAWarningBoxToTheRightsAdmin_Once()
        {
            using (new LoggedIn(true))
            using (var lContext = Store.Context())
            {
                // Deleting the key with ID 0 first makes the note due even if an earlier run
                // stored it.
                TableUpgrade.DeleteKey("DefaultRightsNote", 0, lContext);
                int lShown = 0;
                string lCaption = null, lText = null;
                // das modale Meldungsfenster (mono: MessageBoxForm) liest ein Timer aus und schliesst es mit OK
                var lTimer = new Timer { Interval = 200 };
                // This is a WinForms timer, so its ticks are dispatched by the modal box's own
                // message loop. The handler therefore runs while DefaultRightsNote waits in the
                // box.
                lTimer.Tick += (s, e) =>
                {
                    // Ticks before the box opens find no modal form and return without counting.
                    Form lBox = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (lBox == null) return;
                    lShown++;
                    lCaption = lBox.Text;
                    // The text comes from a private field read via reflection. If the field is
                    // missing, lText stays null and the text assertion fails.
                    lText = lBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(lBox) as string;
                    // The box must have exactly one button. Clicking it closes the box and lets
                    // DefaultRightsNote return.
                    lBox.Controls.OfType<Button>().Single().PerformClick();
                };
                lTimer.Start();
                try
                {
                    XControllerFixes.DefaultRightsNote(lContext);
                    // The second call must not open the box again, since lShown has to end at 1.
                    XControllerFixes.DefaultRightsNote(lContext);
                }
                finally
                {
                    lTimer.Stop();
                    lTimer.Dispose();
                }
                Assert.Equal(1, lShown);
                Assert.Equal(ProLocalization.resMan.GetString("DefaultRights"), lCaption);
                Assert.Equal(ProLocalization.resMan.GetString("NoteDefaultRights"), lText);
                Assert.True(TableUpgrade.KeyExists("DefaultRightsNote", 0, lContext));
            }
        }
    }
}
