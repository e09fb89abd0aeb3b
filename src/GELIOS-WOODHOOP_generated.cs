/*
 * Deletes binary document and binary image rows that no row references any more, after first
 * clearing the references held by soft-deleted rows. A fixed sequence of raw SQL runs inside a
 * transaction, which is either the caller's or one opened here, and only one opened here is
 * committed. Dynamic filters and automatic change detection are turned off for the run and
 * switched back on in the finally block. The method returns true on success or when skipped in
 * offline mode, and false after logging any exception.
 */
using System;
using System.Data.Entity;
using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerCleanDatabase
    {

        public static bool CleanUpUnusedBinaries_SQLCE(CurrentUserEnvironment aEnvironment, bool aUseMessageProgress, Entities aContext)
        {
            // In offline mode nothing is changed and true is still returned, so a caller cannot
            // tell the skip apart from a completed cleanup.
            if (RightsManager.IsInOfflineMode)
            {
                aEnvironment.Log(ErrorLogLevel.NotificationTrace, "XControllerCleanDatabase.CleanUpUnusedBinaries", "IsInLaptopMode - binaries not deleted", null);
                return true;
            }
            // This flag records who owns the transaction: commit and disposal happen here only
            // when this method began it, so a caller's transaction is left for the caller to
            // finish.
            Boolean lWeDidOpenTransaction = false;
            try
            {
                aEnvironment.Log(ErrorLogLevel.NotificationTrace, "XControllerCleanDatabase.CleanUpUnusedBinaries", "Start", null);
                aContext.DisableAllFilters();
                aContext.Configuration.AutoDetectChangesEnabled = false;
                DbContextTransaction lTransaction = aContext.Database.CurrentTransaction;
                lWeDidOpenTransaction = lTransaction == null;
                if (lTransaction == null)
                {
                    lTransaction = aContext.Database.BeginTransaction();
                }
                // These three updates must run before the delete below, or soft-deleted rows would
                // still count as references. For example, if a deleted task item document is the
                // only row pointing at binary 7, nulling its reference lets row 7 be deleted.
                aContext.Database.ExecuteSqlCommand("update taskitemdocuments set binarydocumentid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update reportitemdocuments set binarydocumentid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update storeddocuments set storeddocumentbinaryid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                // Each subquery filters out nulls because NOT IN against a set that contains NULL
                // is never true in SQL, so a single null reference would prevent every deletion.
                aContext.Database.ExecuteSqlCommand("delete from binarydocuments where binarydocumentid not in (select binarydocumentid from taskitemdocuments where binarydocumentid is not null) and binarydocumentid not in (select binarydocumentid from reportitemdocuments where binarydocumentid is not null) and binarydocumentid not in (select storeddocumentbinaryid from storeddocuments where storeddocumentbinaryid is not null);");
                if (aUseMessageProgress) MessageProgress.Step();
                // Images follow the same two-phase pattern: references in the ten image-holding
                // tables are nulled on soft-deleted rows, then unreferenced binary images are
                // deleted.
                aContext.Database.ExecuteSqlCommand("update companies set companyimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update companyprojectdatas set binaryimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update employeeprojectdatas set binaryimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update employees set employeeimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update images set binaryimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update planversions set binaryimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update projectheaderfooterimages set binaryimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update reportcollectionheaderfooterimages set binaryimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update reportitemimages set binaryimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                aContext.Database.ExecuteSqlCommand("update taskitemimages set binaryimageid = NULL where isdeleted = 1;");
                if (aUseMessageProgress) MessageProgress.Step();
                // A binary image is kept if any of the ten tables still references it through a
                // non-null id.
                aContext.Database.ExecuteSqlCommand("delete from binaryimages where binaryimageid not in (select companyimageid from companies where companyimageid is not null) and binaryimageid not in (select binaryimageid from companyprojectdatas where binaryimageid is not null) and binaryimageid not in (select binaryimageid from employeeprojectdatas where binaryimageid is not null) and binaryimageid not in (select employeeimageid from employees where employeeimageid is not null) and binaryimageid not in (select binaryimageid from images where binaryimageid is not null) and binaryimageid not in (select binaryimageid from planversions where binaryimageid is not null) and binaryimageid not in (select binaryimageid from projectheaderfooterimages where binaryimageid is not null) and binaryimageid not in (select binaryimageid from reportcollectionheaderfooterimages where binaryimageid is not null) and binaryimageid not in (select binaryimageid from reportitemimages where binaryimageid is not null) and binaryimageid not in (select binaryimageid from taskitemimages where binaryimageid is not null);");
                if (aUseMessageProgress) MessageProgress.Step();
                // On success there are 16 progress steps: one after each of the 15 SQL commands
                // plus one here. A failure stops the count early.
                if (lWeDidOpenTransaction == true)
                {
                    aContext.CommitAndDispose(lTransaction);
                }
                if (aUseMessageProgress) MessageProgress.Step();
                return true;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.NotificationError, "XControllerCleanDatabase.CleanUpUnusedBinaries", "Error while deleting unused binaries data", e);
                // Disposing an uncommitted transaction rolls back every update and delete made so
                // far. A caller-owned transaction is not touched, so its partial changes stay
                // pending for the caller.
                if (lWeDidOpenTransaction && aContext.Database.CurrentTransaction != null)
                {
                    aContext.Database.CurrentTransaction.Dispose();
                }
                return false;
            }
            finally
            {
                // Filters and change detection are re-enabled whatever their state was before the
                // call, on success, failure and exception paths alike.
                aContext.EnableAllFilters();
                aContext.Configuration.AutoDetectChangesEnabled = true;
                aEnvironment.Log(ErrorLogLevel.NotificationTrace, "XControllerCleanDatabase.CleanUpUnusedBinaries", "End", null);
            }
        }

    }
}
