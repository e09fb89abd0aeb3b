using System;
using System.IO;
using System.Linq;
using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Log;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Speichern über Entities.SaveChanges auf dem SqlCE-Speicher: Statushistorie, Arbeitsprotokoll, Soft-Delete-Filter
    public class StoreTests
    {
        [Fact]
        public void WorkLoggerLog_WritesAWorkLogsRow()
        {
            var lUser = Graph.NewUser();
            using (var lContext = Store.Context())
            {
                WorkLogger.Instance.Log(new CurrentUserEnvironment(lUser), lContext, WorkLogModule.Project, WorkLogMethod.New, "Projekt angelegt", 4711);
                // The stored log text has a bracketed prefix before the given text.
                Assert.Contains(lContext.WorkLogs.ToList(), w => w.LogText.EndsWith("] Projekt angelegt") && w.ModuleName == "Project" && w.ItemId == 4711 && w.CreatedByID == lUser.UserID);
            }
        }

        [Fact]
        public void ChangingTheItemStatus_WritesAStatusHistoryRow()
        {
            var lGraph = Graph.NewReportItem();
            using (var lContext = Store.Context())
            {
                var lItem = lContext.ReportItems.Find(lGraph.ReportItemID);
                int lOld = lItem.ItemStatusID;
                // Must differ from the current status in the same collection, or there is no
                // change to record.
                var lOther = lContext.ReportItemStatus.First(s => s.ReportCollectionID == lGraph.ReportCollectionID && s.ItemStatusID != lOld);
                lItem.ItemStatusID = lOther.ItemStatusID;
                lContext.SaveChanges();
                Assert.Contains(lContext.StatusHistory.ToList(), h => h.ReportItemID == lItem.ReportItemID && h.ChangedFromID == lOld && h.ChangedToID == lOther.ItemStatusID);
            }
        }

        [Fact]
        public void DeletedRows_AreHiddenWhileTheFilterIsOn()
        {
            var lUser = Graph.NewUser();
            using (var lContext = Store.Context())
            {
                var lDeleted = lContext.Users.Find(lUser.UserID);
                lDeleted.IsDeleted = true;
                lContext.SaveChanges();
            }
            // A new context, so the user is read through the filter and not from the first
            // context's tracked instance.
            using (var lContext = Store.Context())
            {
                Assert.DoesNotContain(lContext.Users.ToList(), u => u.UserID == lUser.UserID);
                // Once the filters are off, the soft-deleted row shows up again.
                lContext.DisableAllFilters();
                Assert.Contains(lContext.Users.ToList(), u => u.UserID == lUser.UserID);
            }
        }

        [Fact]
        public void BackupSdfAndLogState_CopiesTheSdf_AndWithCheckChangesOnlyAfterAChange()
        {
            Graph.NewUser();
            string lBackup = AdminSettings.DatabaseName + ".bak";
            // Deleted first, so its existence afterwards proves that a new copy was made.
            File.Delete(lBackup);
            CurrentState.BackupSdfAndLogState();
            Assert.True(File.Exists(lBackup));

            var lMarked = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // An old timestamp marks this copy, and any rewrite replaces it.
            File.SetLastWriteTimeUtc(lBackup, lMarked);
            CurrentState.BackupSdfAndLogState(true);   // unverändert: keine neue Sicherung
            Assert.Equal(lMarked, File.GetLastWriteTimeUtc(lBackup));

            // The store changes here, so the checked backup must copy again.
            Graph.NewUser();
            CurrentState.BackupSdfAndLogState(true);
            Assert.NotEqual(lMarked, File.GetLastWriteTimeUtc(lBackup));
        }
    }
}
