/*
 * These tests run against the database that Store.Context() opens. They cover temporary value
 * lists in SearchValue, the chart list from ChartsSQLConstantsAndStatics, saving reporting
 * settings with their work logs, and the queued bulk entries and clean-up of WorkLogger.Instance.
 * Each test writes its own fresh Guids or tagged texts and queries only those, so rows left in the
 * shared database by other tests or earlier runs do not affect the results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Gartetix.GartetixX.Log;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Temporäre Wertelisten, Diagramme und Auswertungseinstellungen, Arbeitsprotokoll auf dem SqlCE-Speicher
    public class SearchTests
    {
        /// <summary>
        /// ToList runs the query at once, so each assertion sees what the database holds at that
        /// moment.
        /// </summary>
        private static List<SearchValue> Values(Entities aContext, Guid aGuid) => aContext.SearchValues.Where(s => s.Guid == aGuid).ToList();

        [Fact]
        public void SearchValueInsertData_IntsStringsAndTable_ThenDeleteData()
        {
            // There is one list per InsertData overload, so that removing one list with DeleteData
            // can be checked against the lists that stay.
            Guid lInts = Guid.NewGuid(), lStrings = Guid.NewGuid(), lTable = Guid.NewGuid();
            var lRows = new DataTable();
            lRows.Columns.Add("IntValue", typeof(int));
            lRows.Columns.Add("StringValue", typeof(string));
            lRows.Rows.Add(7, "sieben");
            lRows.Rows.Add(8, "acht");
            lRows.Rows.Add(DBNull.Value, "null");    // Zeile ohne IntValue wird 0
            using (var lContext = Store.Context())
            {
                // The value 2 appears twice here, but the assertion below expects 1 and 2 only
                // once each, so the list keeps each value once.
                SearchValue.InsertData(lInts, new[] { 1, 2, 2 }, lContext.Database.Connection);
                SearchValue.InsertData(lStrings, new[] { "a", "b", "a" }, lContext.Database.Connection);
                SearchValue.InsertData(lTable, lRows, lContext.Database.Connection);

                // The values are sorted before the comparison, because the query does not fix the
                // order of the rows.
                Assert.Equal(new[] { 1, 2 }, Values(lContext, lInts).Select(s => s.IntValue).OrderBy(i => i));
                Assert.Equal(new[] { "a", "b" }, Values(lContext, lStrings).Select(s => s.StringValue).OrderBy(v => v));
                Assert.Equal(new[] { "0 null", "7 sieben", "8 acht" }, Values(lContext, lTable).Select(s => s.IntValue + " " + s.StringValue).OrderBy(v => v));

                // Only the list with this Guid is removed; the string list still has its two
                // values.
                SearchValue.DeleteData(lInts, lContext.Database.Connection);
                Assert.Empty(Values(lContext, lInts));
                Assert.Equal(2, Values(lContext, lStrings).Count);
            }
        }

        [Fact]
        public void SearchValueInsertData_InsideATransaction_IsRolledBackWithIt()
        {
            Guid lGuid = Guid.NewGuid();
            using (var lContext = Store.Context())
            {
                using (var lTransaction = lContext.Database.BeginTransaction())
                {
                    // The insert is passed the open transaction, so its rows belong to that
                    // transaction and disappear on Rollback.
                    SearchValue.InsertData(lGuid, new[] { 5 }, lContext.Database.Connection, lTransaction);
                    lTransaction.Rollback();
                }
                // The list is read after the transaction has ended, so an empty result shows that
                // the rows were not kept.
                Assert.Empty(Values(lContext, lGuid));
            }
        }

        [Fact]
        public void SearchValueDeleteDataOlderThan_RemovesOnlyOldValues()
        {
            Guid lOld = Guid.NewGuid(), lNew = Guid.NewGuid();
            using (var lContext = Store.Context())
            {
                // This row is written through the context with a creation date three days back.
                // The row from InsertData below is expected to count as new.
                lContext.SearchValues.Add(new SearchValue { Guid = lOld, IntValue = 1, StringValue = string.Empty, CreationDate = DateTime.Today.AddDays(-3) });
                lContext.SaveChanges();
                SearchValue.InsertData(lNew, new[] { 1 }, lContext.Database.Connection);

                // The cutoff is one day ago, so the three-day-old row is deleted and the row just
                // inserted stays.
                SearchValue.DeleteDataOlderThan(DateTime.Now.AddDays(-1), lContext.Database.Connection);
                Assert.Empty(Values(lContext, lOld));
                Assert.Single(Values(lContext, lNew));
            }
        }

        [Fact]
        public void GetAvailableCharts_WithoutAndWithMigSettings()
        {
            using (var lContext = Store.Context())
            {
                var lCharts = ChartsSQLConstantsAndStatics.GetAvailableCharts(lContext);
                // Without the MIG setting, chart ID 12 is not in the list.
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 13 }, lCharts.Select(c => c.ChartItemID));
                // der Aufrufer setzt die Projekt-IDs für {0} ein
                Assert.All(lCharts, c => Assert.Contains("{0}", c.ChartItemSQL));

                // MIG-Installation: fünf weitere Diagramme
                var lMig = new Setting { SettingCategory = "MIG_General", SettingGroup = "MIG_General", SettingName = "MIGSettingIsMIG", Value = "true", CreationDate = DateTime.Now };
                // The setting goes into the shared database, so the finally block removes it again
                // and later tests see the list without MIG.
                lContext.Settings.Add(lMig);
                lContext.SaveChanges();
                try
                {
                    // The same twelve IDs come first, followed by 14 to 18.
                    Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 14, 15, 16, 17, 18 }, ChartsSQLConstantsAndStatics.GetAvailableCharts(lContext).Select(c => c.ChartItemID));
                }
                finally
                {
                    lContext.Settings.Remove(lMig);
                    lContext.SaveChanges();
                }
            }
        }

        [Fact]
        public void SaveReportingSetting_NewEditDelete_WithWorkLogs()
        {
            // The new project supplies the environment, the ProjectID and the user for the saves.
            var lGraph = Graph.NewProject();
            int lId;
            using (var lContext = Store.Context())
            {
                // No ReportingSettingID is set, so the save creates a new setting. The result
                // comes back through the out status, not through an exception.
                var lSaved = XControllerSave.SaveReportingSetting(lGraph.Environment, lContext, new ReportingSetting { SettingName = "Auswertung", Settings = "{\"Chart\":1}", ProjectID = lGraph.ProjectID, UserID = lGraph.User.UserID },
                                                                  out Status_ReportingSettingSaving lStatus);
                Assert.Equal(Status_ReportingSettingSaving.NoErrors, lStatus);
                // The ID is kept for the next contexts. Each step uses a fresh context, so its
                // reads come from the database.
                lId = lSaved.ReportingSettingID;
            }
            using (var lContext = Store.Context())
            {
                // Only the ID and Settings are given here, and the stored Settings value changes
                // to match.
                XControllerSave.SaveReportingSetting(lGraph.Environment, lContext, new ReportingSetting { ReportingSettingID = lId, Settings = "{\"Chart\":2}" }, out Status_ReportingSettingSaving lStatus);
                Assert.Equal(Status_ReportingSettingSaving.NoErrors, lStatus);
                Assert.Equal("{\"Chart\":2}", lContext.ReportingSettings.Single(s => s.ReportingSettingID == lId).Settings);
                XControllerSave.SaveReportingSetting(lGraph.Environment, lContext, new ReportingSetting { ReportingSettingID = lId, Settings = "{\"Chart\":2}", IsDeleted = true }, out lStatus);
                Assert.Equal(Status_ReportingSettingSaving.NoErrors, lStatus);
            }
            using (var lContext = Store.Context())
            {
                Assert.Empty(lContext.ReportingSettings.Where(s => s.ReportingSettingID == lId).ToList());
                // The work logs are filtered by the new user's ID, so entries from other tests are
                // not counted.
                var lLogs = lContext.WorkLogs.Where(w => w.ModuleName == "ReportingSetting" && w.CreatedByID == lGraph.User.UserID).ToList();
                Assert.Contains(lLogs, w => w.MethodName == "New" && w.LogText.Contains($"ProjectID: {lGraph.ProjectID} created"));
                Assert.Contains(lLogs, w => w.MethodName == "Edit");
                Assert.Contains(lLogs, w => w.MethodName == "Delete");
            }
        }

        [Fact]
        public void SaveReportingSetting_UnknownId_ReportsNotFound()
        {
            var lUser = Graph.NewUser();
            using (var lContext = Store.Context())
            {
                // No setting has int.MaxValue as its ID, so the save reports
                // Error_ReportingSettingNotFound.
                XControllerSave.SaveReportingSetting(new CurrentUserEnvironment(lUser), lContext, new ReportingSetting { ReportingSettingID = int.MaxValue }, out Status_ReportingSettingSaving lStatus);
                Assert.Equal(Status_ReportingSettingSaving.Error_ReportingSettingNotFound, lStatus);
            }
        }

        [Fact]
        public void WorkLoggerBulk_PrependAppendUpdateIdAndCommit()
        {
            var lUser = Graph.NewUser();
            string lTag = Graph.Unique("bulk");
            using (var lContext = Store.Context())
            {
                // Entries are queued on the shared WorkLogger instance and are only written at the
                // commit. They start with ItemId 0.
                WorkLogger.Instance.LogBulkAppend(WorkLogModule.Project, WorkLogMethod.New, lTag + " zweiter", 0);
                // This entry is queued after the Append entry but is expected to be saved first,
                // ahead of it.
                WorkLogger.Instance.LogBulkPrepend(WorkLogModule.Project, WorkLogMethod.Flow, lTag + " erster", 0);
                // neue ID nach dem Speichern nachtragen
                WorkLogger.Instance.UpdateIdForModule(WorkLogModule.Project, 4711);
                // The queued entries are written with lUser as the creator. The ID update must
                // come before this call, so that 4711 is stored.
                WorkLogger.Instance.LogBulkCommit(new CurrentUserEnvironment(lUser), lContext);
            }
            using (var lContext = Store.Context())
            {
                var lLogs = lContext.WorkLogs.Where(w => w.LogText.Contains(lTag)).OrderBy(w => w.WorkLogId).ToList();
                // Sorted by WorkLogId, the Prepend entry ("Flow") comes before the Append entry
                // ("New").
                Assert.Equal(new[] { "Flow", "New" }, lLogs.Select(w => w.MethodName));
                Assert.All(lLogs, w => Assert.Equal(4711, w.ItemId));
                Assert.All(lLogs, w => Assert.Equal(lUser.UserID, w.CreatedByID));
            }
        }

        [Fact]
        public void WorkLoggerCleanUpOldEntries_DeletesEntriesOlderThanAYear()
        {
            string lTag = Graph.Unique("alt");
            using (var lContext = Store.Context())
            {
                // One entry is two years old and one is six months old, on either side of the
                // one-year limit.
                lContext.WorkLogs.Add(new WorkLog { ModuleName = "Project", MethodName = "New", LogText = lTag + " alt", CreationDate = DateTime.Now.AddYears(-2) });
                lContext.WorkLogs.Add(new WorkLog { ModuleName = "Project", MethodName = "New", LogText = lTag + " neu", CreationDate = DateTime.Now.AddMonths(-6) });
                lContext.SaveChanges();
                // The method returns true here, and afterwards only the six-month-old entry with
                // the tag is left.
                Assert.True(WorkLogger.Instance.CleanUpOldEntries(lContext));
                Assert.Equal(new[] { lTag + " neu" }, lContext.WorkLogs.Where(w => w.LogText.StartsWith(lTag)).Select(w => w.LogText).ToList());
            }
        }
    }
}
