/*
 * Soft-deletes, on SQL Server, every live row whose parent or linked row is already marked
 * deleted, working outward from users, companies and projects to reports, agendas, plans,
 * attributes and task items. DeleteOrphans runs a fixed sequence of raw SQL batches inside one
 * transaction, either the caller's or one it opens itself, so each batch sees the rows marked by
 * the batches before it. Most statements set isdeleted, deletedbyid and deletiondate, some instead
 * clear or repoint a foreign key, and two batches physically delete rows from user link tables.
 * Two loops repeat until no row changes, to follow parent chains among chapters and report items.
 * Dynamic filters and change detection are switched off for the run and on again afterwards, and
 * the outcome reaches the caller as a boolean rather than an exception.
 */
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using EntityFramework.DynamicFilters;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerCleanDatabase
    {
        /// <summary>
        /// Returns true when every batch ran and, if this method opened the transaction, it was
        /// passed to CommitAndDispose. Returns false after logging if anything threw, since the
        /// catch takes every exception type. aEnvironment supplies the logger and
        /// CurrentUser.UserID, which becomes deletedbyid on each row soft-deleted here. aContext
        /// must point at a SQL Server database, because the statements use getdate() and top(1).
        /// aUseMessageProgress only decides whether MessageProgress.Step is called between batches.
        /// </summary>
        public static Boolean DeleteOrphans(CurrentUserEnvironment aEnvironment, Boolean aUseMessageProgress, Entities aContext)
        {
            // Either the transaction already open on aContext or one begun here; declared outside
            // the try so the catch can reach it.
            DbContextTransaction liTransaction = null;
            // True only when this method began the transaction, which makes it the owner: only
            // then is it committed or disposed here. A transaction supplied by the caller is left
            // open in both the success and the failure path.
            Boolean lbIsNewTransaction = false;
            try
            {
                // Paired with the End entry written in finally, so each call logs one Start and
                // one End whatever the outcome, with an Exception entry between them on failure.
                aEnvironment.Log(ErrorLogLevel.Info, "XControllerCleanDatabase.DeleteOrphans", "Start", null);
                // Switches off every dynamic filter on the context for the duration of the run;
                // the finally block switches them all on again.
                aContext.DisableAllFilters();
                // Change detection stays off while the batches run. The finally block sets it to
                // true unconditionally, so a caller that had it off finds it on after the call.
                aContext.Configuration.AutoDetectChangesEnabled = false;
                // Holds the row count returned by the two repeat-until-zero loops below; starting
                // at 1 lets a loop enter its first pass.
                var lRecords = 1;

                // Reuses a transaction already running on this context, so the whole cleanup joins
                // the caller's unit of work instead of opening a second one.
                liTransaction = aContext.Database.CurrentTransaction;
                lbIsNewTransaction = (liTransaction == null);
                // Every ExecuteSqlCommand below runs on this connection and transaction, so a
                // batch sees the isdeleted = 1 values written by earlier batches even before
                // anything is committed.
                if (lbIsNewTransaction) liTransaction = aContext.Database.BeginTransaction();

                // Written into changedinlaptopmode on every row this method updates, including
                // rows whose foreign key is only cleared: 1 when RightsManager reports offline
                // mode, otherwise 0.
                var cLaptop = (RightsManager.IsInOfflineMode) ? 1 : 0;

                // Soft-deletes the settings of users already marked deleted. Entity Framework
                // turns {0} and {1} into SQL parameters, so cLaptop and the user id go in as
                // values, not as spliced text. The isdeleted = 0 guard keeps the original
                // deletedbyid and deletiondate on rows deleted earlier, and a second run finds
                // nothing left to change here.
                aContext.Database.ExecuteSqlCommand("update UserSettings set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (UserID is not null and UserID in (select UserID from Users where isdeleted = 1));", cLaptop, aEnvironment.CurrentUser.UserID);
                // First of fifteen Step calls on a successful run; a failure stops the count at
                // whichever step was reached.
                if (aUseMessageProgress) MessageProgress.Step();

#region Step1: delete orphan child-data (employeeAddresses where employee is deleted,...)
                // Statements run in order, so later lines rely on earlier ones. Example: if
                // company 7 is marked deleted, the third statement marks its employee 12 and the
                // fifth then marks employee 12's telephones in the same call. Project data of a
                // deleted company or employee keeps its row and only loses that link. Employees
                // and employeeprojectdatas pointing at a deleted department move to a department
                // picked by top(1), with no ordering, among those whose long and short names are
                // both empty; if none exists, departmentid becomes NULL. Functions of deleted
                // projects are marked before the two function link tables test functionid.
                aContext.Database.ExecuteSqlCommand(@"update companymailaddresses set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (companyid is not null and companyid in (select companyid from companies where isdeleted = 1));
                    update companytelephones set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (companyid is not null and companyid in (select companyid from companies where isdeleted = 1));
                    update employees set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (companyid is not null and companyid in (select companyid from companies where isdeleted = 1));
                    update employeemailaddresses set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (employeeid is not null and employeeid in (select employeeid from employees where isdeleted = 1));
                    update employeetelephones set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (employeeid is not null and employeeid in (select employeeid from employees where isdeleted = 1));
                    update companyprojectdatas set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and projectid in (select projectid from projects where isdeleted = 1);
                    update companyprojectdatamailaddresses set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (companyprojectdataid is not null and companyprojectdataid in (select companyprojectdataid from companyprojectdatas where isdeleted = 1));
                    update companyprojectdatatelephones set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (companyprojectdataid is not null and companyprojectdataid in (select companyprojectdataid from companyprojectdatas where isdeleted = 1));
                    update employeeprojectdatas set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (companyprojectdataid is not null and companyprojectdataid in (select companyprojectdataid from companyprojectdatas where isdeleted = 1));
                    update employeeprojectdatamailaddresses set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (employeeprojectdataid is not null and employeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1));
                    update employeeprojectdatatelephones set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (employeeprojectdataid is not null and employeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1));
                    update companyprojectdatas set changedinlaptopmode = {0}, companyid = NULL where isdeleted = 0 and companyid is not null and companyid in (select companyid from companies where isdeleted = 1);
                    update employeeprojectdatas set changedinlaptopmode = {0}, employeeid = NULL where isdeleted = 0 and employeeid is not null and employeeid in (select employeeid from employees where isdeleted = 1);
                    update employees set changedinlaptopmode = {0}, departmentid = (select top(1) departmentid from departments where departmentlong ='' and departmentshort='') where isdeleted = 0 and departmentid is not null and departmentid in (select departmentid from departments where isdeleted = 1);
                    update employeeprojectdatas set changedinlaptopmode = {0}, departmentid = (select top(1) departmentid from departments where departmentlong ='' and departmentshort='') where isdeleted = 0 and departmentid is not null and departmentid in(select departmentid from departments where isdeleted = 1);
                    update functions set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (projectid is not null and projectid in (select projectid from projects where isdeleted = 1));
                    update companyfunctions set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((companyid is not null and companyid in (select companyid from companies where isdeleted = 1)) or (functionid is not null and functionid in (select functionid from functions where isdeleted = 1)) or (companyprojectdataid is not null and companyprojectdataid in (select companyprojectdataid from companyprojectdatas where isdeleted = 1)));
                    update employeefunctions set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((employeeid is not null and employeeid in (select employeeid from employees where isdeleted = 1)) or (functionid is not null and functionid in (select functionid from functions where isdeleted = 1)) or (employeeprojectdataid is not null and employeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1)));", cLaptop, aEnvironment.CurrentUser.UserID);
                // Reported only after the whole batch has returned, so a batch that throws partway
                // produces no progress step.
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step2: delete orphan child-data (project links...)
                // Uses the companyprojectdatas marked in step 1: a project whose author, client or
                // address points at one of them loses that link. These three project updates have
                // no isdeleted filter, so they also clear links on projects that are themselves
                // soft-deleted. Folders of deleted projects are marked before folderlocks is
                // checked, so locks of those folders go in the same run. Reporting settings go
                // when either their project or their user is deleted.
                aContext.Database.ExecuteSqlCommand(@"update projects set changedinlaptopmode = {0}, ProjectAuthorID = NULL where ProjectAuthorID is not null and ProjectAuthorID in (select companyprojectdataid from companyprojectdatas where isdeleted = 1);
                    update projects set changedinlaptopmode = {0}, ClientID = NULL where ClientID is not null and ClientID in (select companyprojectdataid from companyprojectdatas where isdeleted = 1);
                    update projects set changedinlaptopmode = {0}, ProjectAddressID = NULL where ProjectAddressID is not null and ProjectAddressID in (select companyprojectdataid from companyprojectdatas where isdeleted = 1);
                    update projectheaderfooterimages set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (projectid is not null and projectid in (select projectid from projects where isdeleted = 1));
                    update projectlocks set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (lockid is not null and lockid in (select projectid from projects where isdeleted = 1));
                    update folders set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (projectid is not null and projectid in (select projectid from projects where isdeleted = 1));
                    update folderlocks set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (lockid is not null and lockid in (select folderid from folders where isdeleted = 1));
                    update reportingsettings set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((projectid is not null and projectid in (select projectid from projects where isdeleted = 1)) or (userid is not null and userid in (select userid from users where isdeleted = 1)));
                    update textblocktemplates set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (projectid is not null and projectid in (select projectid from projects where isdeleted = 1));
                    update userrightssets set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (projectid is not null and projectid in (select projectid from projects where isdeleted = 1));", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step3: Delete template report items
                // Soft-deletes template dependencies of deleted template core data, and involveds
                // and items of deleted template item chains. No statement in this method uses the
                // rows marked here as parents.
                aContext.Database.ExecuteSqlCommand(@"update templatecontroldependencies set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (templatereportcoredataid is not null and templatereportcoredataid in (select templatereportcoredataid from templatereportcoredatas where isdeleted = 1));
                    update templateinvolveds set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (templatereportitemchainid is not null and templatereportitemchainid in (select templatereportitemchainid from templatereportitemchains where isdeleted = 1));
                    update templatereportitems set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (templatereportitemchainid is not null and templatereportitemchainid in (select templatereportitemchainid from templatereportitemchains where isdeleted = 1));", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step4: delete orphan child-data (report linked data)
                // Report collections in folders marked in step 2 are marked first, and every later
                // line in this batch keys off reportcollections with isdeleted = 1, so that update
                // has to stay at the top. Chapters are marked here only when their collection is
                // deleted; chapters nested below them are reached by the loop in step 5. Mail and
                // text block defaults also go when their text block template was marked in step 2.
                aContext.Database.ExecuteSqlCommand(@"update reportcollections set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (folderid is not null and folderid in (select folderid from folders where isdeleted = 1));
                    update reportcollectionsettings set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (reportcollectionsettingid is not null and reportcollectionsettingid in (select reportcollectionid from reportcollections where isdeleted = 1));
                    update reportcollectionlocks set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (lockid is not null and lockid in (select reportcollectionid from reportcollections where isdeleted = 1));
                    update reportcollectiondefaultmailtextblocks set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1)) or (textblocktemplateid is not null and textblocktemplateid in (select textblocktemplateid from textblocktemplates where isdeleted = 1)));
                    update reportcollectiondefaulttextblocks set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1)) or (textblocktemplateid is not null and textblocktemplateid in (select textblocktemplateid from textblocktemplates where isdeleted = 1)));
                    update reportcollectionheaderfooterimages set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1));
                    update reportitemstatus set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1));
                    update chapters set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ( reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1));
                    update userrightssets set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1));", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step5: Delete report collection heading chapters
                // Reset to 1 so the loop below runs at least once.
                lRecords = 1;
                // Each pass marks one more level of the chapter tree, and the loop ends on the
                // first pass that changes no row. It cannot run forever: a pass only turns live
                // rows into deleted ones, so the live count shrinks until a pass finds nothing.
                while (lRecords > 0)
                {
                    // Example: chapter A was marked in step 4, B has parent A and C has parent B.
                    // Pass 1 finds B and returns 1, pass 2 finds C and returns 1, pass 3 returns 0
                    // and the loop stops. A tree with n levels below the deleted chapters costs n
                    // + 1 round trips.
                    lRecords = aContext.Database.ExecuteSqlCommand(@"update chapters set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and parentchapterid is not null and parentchapterid in (select chapterid from chapters where isdeleted = 1);", cLaptop, aEnvironment.CurrentUser.UserID);
                }

                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step6: delete orphan child-data (report linked data)
                // Reports of collections marked in step 4 are marked first, because the remaining
                // lines test reports with isdeleted = 1. A participant mailing item whose only
                // deleted link is its substitute project data survives with that link cleared.
                // Stored documents go when any one of their collection, report or project is
                // deleted.
                aContext.Database.ExecuteSqlCommand(@"update reports set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1));
                    update DocumentTags set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((ReportID is not null and ReportID in (select ReportID from Reports where isdeleted = 1)) or (ReportCollectionID is not null and ReportCollectionID in (select ReportCollectionID from ReportCollections where isdeleted = 1)));
                    update employeeprojectdatagroups set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportid is not null and reportid in (select reportid from reports where isdeleted = 1)) or (projectid is not null and projectid in (select projectid from projects where isdeleted = 1)));
                    update participantmailingitems set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((employeeprojectdataid is not null and employeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1)) or (reportid is not null and reportid in (select reportid from reports where isdeleted = 1)));
                    update participantmailingitems set changedinlaptopmode = {0}, substituteemployeeprojectdataid = NULL where isdeleted = 0 and substituteemployeeprojectdataid is not null and substituteemployeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1);
                    update reporttextblocks set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportid is not null and reportid in (select reportid from reports where isdeleted = 1)) or (textblocktemplateid is not null and textblocktemplateid in (select textblocktemplateid from textblocktemplates where isdeleted = 1)));
                    update finalizedreports set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (reportid is not null and reportid in (select reportid from reports where isdeleted = 1));
                    update storeddocuments set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1) OR reportid is not null and reportid in (select reportid from reports where isdeleted = 1) OR projectid is not null and projectid in (select projectid from projects where isdeleted = 1));", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step7: Delete report heading reportitems
                // Reset so the report item loop starts its first pass.
                lRecords = 1;
                // Repeats until a pass marks no report item, so items several levels below a
                // deleted item are reached one level per pass.
                while (lRecords > 0)
                {
                    // An item goes when its report, its root item or its parent item is deleted.
                    // Example: report R was marked in step 6, item I1 belongs to R, and item I2
                    // has parent I1 but no report. Pass 1 marks I1 through the report test, pass 2
                    // marks I2 through the parent test, pass 3 returns 0. Within one statement the
                    // subqueries on reportitems read the table as it was before that statement's
                    // update, which is why a child whose parent is marked in the same pass waits
                    // for the next one.
                    lRecords = aContext.Database.ExecuteSqlCommand(@"update reportitems set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportid is not null and reportid in (select reportid from reports where isdeleted = 1)) or (rootid is not null and rootid in (select reportitemid from reportitems where isdeleted = 1)) or (parentreportitemid is not null and parentreportitemid in (select reportitemid from reportitems where isdeleted = 1)));", cLaptop, aEnvironment.CurrentUser.UserID);
                }

                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step8: delete orphan child-data (report/agendaitem linked data)
                // Report items whose chapter was deleted in steps 4 or 5, or whose status was
                // deleted in step 4, keep their rows with that link set to NULL. Comments of
                // deleted items are marked before documents and images are checked, so attachments
                // of those comments go in the same batch. Involved entities also go when their
                // employeeprojectdatagroup was marked in step 6. The last two statements are real
                // deletes: link rows between report items and users are removed when either side
                // is marked deleted, and they record no deletedbyid or deletiondate.
                aContext.Database.ExecuteSqlCommand(@"update reportitems set changedinlaptopmode = {0}, chapterid = NULL where isdeleted = 0 and chapterid is not null and chapterid in (select chapterid from chapters where isdeleted = 1);
                    update reportitems set changedinlaptopmode = {0}, itemstatusid = NULL where isdeleted = 0 and itemstatusid is not null and itemstatusid in (select itemstatusid from reportitemstatus where isdeleted = 1);
                    update reportitemcomments set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and reportitemid is not null and reportitemid in (select reportitemid from reportitems where isdeleted = 1);
                    update reportitemlogs set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportitemid is not null and reportitemid in (select reportitemid from reportitems where isdeleted = 1)) or (reportid is not null and reportid in (select reportid from reports where isdeleted = 1)));
                    update normalizedreportitems set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((NormalizedReportItemID is not null and NormalizedReportItemID in (select reportitemid from reportitems where isdeleted = 1)) or (ReportCollectionID is not null and ReportCollectionID in (select ReportCollectionID from ReportCollections where isdeleted = 1)));
                    update reportitemdocuments set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportitemid is not null and reportitemid in (select reportitemid from reportitems where isdeleted = 1)) or (ReportItemCommentID is not null and ReportItemCommentID in (select ReportItemCommentID from ReportItemComments where isdeleted = 1)));
                    update reportitemimages set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportitemid is not null and reportitemid in (select reportitemid from reportitems where isdeleted = 1)) or (ReportItemCommentID is not null and ReportItemCommentID in (select ReportItemCommentID from ReportItemComments where isdeleted = 1)));
                    update involvedentities set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportitemid is not null and reportitemid in (select reportitemid from reportitems where isdeleted = 1)) or (employeeprojectdataid is not null and employeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1)) or (companyprojectdataid is not null and companyprojectdataid in (select companyprojectdataid from companyprojectdatas where isdeleted = 1)) or (employeeprojectdatagroupid is not null and employeeprojectdatagroupid in (select employeeprojectdatagroupid from employeeprojectdatagroups where isdeleted = 1)));
                    delete from reportitemusers where reportitem_reportitemid in (select reportitemid from reportitems where isdeleted = 1);
                    delete from reportitemusers where User_UserID in (select userid from users where isdeleted = 1);", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step9: delete orphan child-data (agenda linked data)
                // Agenda entries go when their report or collection is deleted. An agenda whose
                // company project data is deleted keeps its row and loses agendacompanyid. Agenda
                // project data and text blocks are tested after the agenda update, so agendas
                // marked on the first line are included.
                aContext.Database.ExecuteSqlCommand(@"update agenda set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportid is not null and reportid in (select reportid from reports where isdeleted = 1)) or (reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1)));
                    update agenda set changedinlaptopmode = {0}, agendacompanyid = NULL where isdeleted = 0 and agendacompanyid is not null and agendacompanyid in (select companyprojectdataid from companyprojectdatas where isdeleted = 1);
                    update agendaprojectdatas set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (AgendaID is not null and AgendaID in (select AgendaID from Agenda where isdeleted = 1));
                    update agendatextblocks set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((AgendaID is not null and AgendaID in (select AgendaID from Agenda where isdeleted = 1)) or (textblocktemplateid is not null and textblocktemplateid in (select textblocktemplateid from textblocktemplates where isdeleted = 1)));
                    update reportcollectiondefaultagendatextblocks set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (textblocktemplateid is not null and textblocktemplateid in (select textblocktemplateid from textblocktemplates where isdeleted = 1) or (reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1)));", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step10: delete orphan child-data (email linked data)
                // Diagnostics are marked first, for deleted reports, agendas from step 9 or
                // deleted users, and their recipients and document attachments follow. A recipient
                // whose employeeprojectdata is deleted, or an attachment whose report item
                // document was marked in step 8, only loses that link. These two link updates have
                // no isdeleted filter, so they also touch rows already soft-deleted.
                aContext.Database.ExecuteSqlCommand(@"update emaildiagnostics set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((reportid is not null and reportid in (select reportid from reports where isdeleted = 1)) or (agendaid is not null and agendaid in (select agendaid from agenda where isdeleted = 1)) or (userid is not null and userid in (select userid from users where isdeleted = 1)));
                    update emaildiagnosticrecipients set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (emaildiagnosticid is not null and emaildiagnosticid in (select emaildiagnosticid from emaildiagnostics where isdeleted = 1));
                    update emaildiagnosticrecipients set changedinlaptopmode = {0}, employeeprojectdataid = NULL where employeeprojectdataid is not null and employeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1);
                    update emaildiagnosticdocumentattachments set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (emaildiagnosticid is not null and emaildiagnosticid in (select emaildiagnosticid from emaildiagnostics where isdeleted = 1));
                    update emaildiagnosticdocumentattachments set changedinlaptopmode = {0}, reportitemdocumentid = NULL where reportitemdocumentid is not null and reportitemdocumentid in (select reportitemdocumentid from reportitemdocuments where isdeleted = 1);", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step11: delete orphan child-data (plan/image linked data)
                // Two chains run in order here: folders to plan collections to plans to plan
                // versions to markers, and folders to image collections to images. Each line reads
                // the rows marked by the line before it, so markers of versions marked one line
                // earlier are included. QR codes hang directly off projects.
                aContext.Database.ExecuteSqlCommand(@"update plancollections set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (folderid is not null and folderid in (select folderid from folders where isdeleted = 1));
                    update plans set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (plancollectionid is not null and plancollectionid in (select plancollectionid from plancollections where isdeleted = 1));
                    update planversions set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (planid is not null and planid in (select planid from plans where isdeleted = 1));
                    update imagecollections set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (folderid is not null and folderid in (select folderid from folders where isdeleted = 1));
                    update images set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (imagecollectionid is not null and imagecollectionid in (select imagecollectionid from imagecollections where isdeleted = 1));
                    update markers set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (planversionid is not null and planversionid in (select planversionid from planversions where isdeleted = 1));
                    update qrcodes set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (projectid is not null and projectid in (select projectid from projects where isdeleted = 1));", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step12: delete orphan child-data (attribute linked data)
                // Attributes of deleted projects are marked first and their options second. Each
                // value table after that goes when its attribute is deleted or when the row it
                // describes is deleted. Those owners were marked earlier: companies and employees
                // in step 1, folders in step 2, report collections in step 4, reports in step 6,
                // report items in step 7, and plans, images, markers and QR codes in step 11.
                aContext.Database.ExecuteSqlCommand(@"update attributes set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (projectid is not null and projectid in (select projectid from projects where isdeleted = 1));
                    update attributeoptions set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1));
                    update companyattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((companyid is not null and companyid in (select companyid from companies where isdeleted = 1)) or (companyprojectdataid is not null and companyprojectdataid in (select companyprojectdataid from companyprojectdatas where isdeleted = 1)));
                    update employeeattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((employeeid is not null and employeeid in (select employeeid from employees where isdeleted = 1)) or (employeeprojectdataid is not null and employeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1)));
                    update projectattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (projectid is not null and projectid in (select projectid from projects where isdeleted = 1)));
                    update folderattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((folderid is not null and folderid in (select folderid from folders where isdeleted = 1)) or (attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)));
                    update imagecollectionattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (imagecollectionid is not null and imagecollectionid in (select imagecollectionid from imagecollections where isdeleted = 1)));
                    update imageattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (imageid is not null and imageid in (select imageid from images where isdeleted = 1)));
                    update markerattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (markerid is not null and markerid in (select markerid from markers where isdeleted = 1)));
                    update plancollectionattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (plancollectionid is not null and plancollectionid in (select plancollectionid from plancollections where isdeleted = 1)));
                    update planattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (planid is not null and planid in (select planid from plans where isdeleted = 1)));
                    update qrcodeattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (qrcodeid is not null and qrcodeid in (select qrcodeid from qrcodes where isdeleted = 1)));
                    update reportitemattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (reportitemid is not null and reportitemid in (select reportitemid from reportitems where isdeleted = 1)));
                    update reportattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (reportid is not null and reportid in (select reportid from reports where isdeleted = 1)));
                    update reportcollectionattributevalues set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (reportcollectionid is not null and reportcollectionid in (select reportcollectionid from reportcollections where isdeleted = 1)));", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

#region Step13: delete orphan child-data (TaskItem linked data)
                // Task items go when their status, priority, type or project is deleted. Review
                // requests, comments, documents, images and logs follow, with documents and images
                // also going when their comment was marked on the third line. Watch items use
                // eight separate owner tests, among them the attributes and options from step 12.
                // Reports and report items that pointed at a deleted task item keep their rows and
                // lose the link. As in step 8, the final two statements physically remove task
                // item and user link rows.
                aContext.Database.ExecuteSqlCommand(@"update taskitems set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((TaskItemStatusID is not null and TaskItemStatusID in (select TaskItemStatusID from TaskItemStatus where isdeleted = 1)) or (TaskItemPriorityID is not null and TaskItemPriorityID in (select TaskItemPriorityID from TaskItemPriorities where isdeleted = 1)) or (TaskItemTypeID is not null and TaskItemTypeID in (select TaskItemTypeID from TaskItemTypes where isdeleted = 1)) or (ProjectID is not null and ProjectID in (select ProjectID from Projects where isdeleted = 1)));
                    update taskitemreviewrequests set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate()  where isdeleted = 0 and ((RequesterCompanyID is not null and RequesterCompanyID in (select companyid from companies where isdeleted = 1)) or (ReviewerCompanyProjectDataID is not null and ReviewerCompanyProjectDataID in (select companyprojectdataid from companyprojectdatas where isdeleted = 1)) or (RequesterEmployeeID is not null and RequesterEmployeeID in (select employeeid from employees where isdeleted = 1)) or (ReviewerEmployeeProjectDataID is not null and ReviewerEmployeeProjectDataID in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1)) or TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1));
                    update taskitemcomments set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (TaskItemID is not null and TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1));
                    update TaskItemDocuments set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((TaskItemCommentID is not null and TaskItemCommentID in (select TaskItemCommentID from TaskItemComments where isdeleted = 1)) or (TaskItemID is not null and TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1)));
                    update TaskItemImages set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((TaskItemCommentID is not null and TaskItemCommentID in (select TaskItemCommentID from TaskItemComments where isdeleted = 1)) or (TaskItemID is not null and TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1)));
                    update TaskItemLogs set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and (TaskItemID is not null and TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1));
                    update taskwatchitems set changedinlaptopmode = {0}, isdeleted = 1, deletedbyid = {1}, deletiondate = getdate() where isdeleted = 0 and ((userid is not null and userid in (select userid from users where isdeleted = 1)) or (projectid is not null and projectid in (select projectid from projects where isdeleted = 1)) or (employeeid is not null and employeeid in (select employeeid from employees where isdeleted = 1)) or (employeeprojectdataid is not null and employeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1)) or (companyid is not null and companyid in (select companyid from companies where isdeleted = 1)) or (companyprojectdataid is not null and companyprojectdataid in (select companyprojectdataid from companyprojectdatas where isdeleted = 1)) or (attributeid is not null and attributeid in (select attributeid from attributes where isdeleted = 1)) or (attributeoptionid is not null and attributeoptionid in (select attributeoptionid from attributeoptions where isdeleted = 1)));
                    update reportitems set changedinlaptopmode = {0}, taskitemid = NULL where isdeleted = 0 and taskitemid is not null and taskitemid in (select taskitemid from taskitems where isdeleted = 1);
                    update reports set changedinlaptopmode = {0}, taskitemid = NULL where isdeleted = 0 and taskitemid is not null and taskitemid in (select taskitemid from taskitems where isdeleted = 1);
                    delete from taskitemusers where taskitem_taskitemid in (select taskitemid from taskitems where isdeleted = 1);
                    delete from taskitemusers where User_UserID in (select userid from users where isdeleted = 1);", cLaptop, aEnvironment.CurrentUser.UserID);
                if (aUseMessageProgress) MessageProgress.Step();
#endregion

                // Commits only a transaction opened here. When the caller supplied one, nothing is
                // committed: every batch stays pending in that transaction until the caller ends
                // it.
                if (lbIsNewTransaction) aContext.CommitAndDispose(liTransaction);
                // Extra step after the commit, giving fifteen in all on success.
                if (aUseMessageProgress) MessageProgress.Step();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from a batch, the commit or a progress call ends up here; it is
                // logged with the exception object and not rethrown.
                aEnvironment.Log(ErrorLogLevel.Exception, "XControllerCleanDatabase.DeleteOrphans", "Error while deleting orphaned data", ex);
                // Disposes a transaction opened here without committing it, so none of the batches
                // take effect. A transaction owned by the caller is left open, holding whatever
                // batches completed before the failure, and the caller has to commit or roll it
                // back.
                if (lbIsNewTransaction && liTransaction != null) liTransaction.Dispose();
                // False tells the caller the cleanup did not finish; no detail beyond the log
                // entry is returned.
                return false;
            }
            finally
            {
                // Runs on success and failure alike. EnableAllFilters turns every dynamic filter
                // on, so a filter the caller had switched off before the call is on again
                // afterwards.
                aContext.EnableAllFilters();
                aContext.Configuration.AutoDetectChangesEnabled = true;
                // Logged last, after filters and change detection are restored, so the End entry
                // also follows a failed run.
                aEnvironment.Log(ErrorLogLevel.Info, "XControllerCleanDatabase.DeleteOrphans", "End", null);
            }
        }
    }
}
