/*
 * Loads projects and their layers (folders, report collections, reports, report items, images and
 * address data) from an Entity Framework context for display and rights checks. Project lists
 * filtered by user rights come from raw SQL run through SqlQuery. Related entities are filled
 * either by eager Include paths or by explicit Entry().Load() calls, one navigation at a time.
 * LoadInitalLayerProject also drops report collections the current user may not see, using
 * RightsManager. LoadReportForProtocollView loads a whole report graph and reloads it when the
 * report was already tracked. On failure the methods log and then either return null or false, or
 * rethrow.
 */
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerDataLoad
    {
        /// <summary>
        /// T picks the projection: int gives only project IDs, ProjectCoreData gives a subset of
        /// columns, and Project gives full rows. Any other T returns null. The result is a
        /// List&lt;T&gt; boxed as object. It is null on a non-positive user id, an unsupported T or
        /// a failed query. The checkIsEnabled flag switches every rights test between the IsEnabled
        /// and IsVisible columns.
        /// </summary>
        public static object GetProjectComponentsByRightsAsList<T>(CurrentUserEnvironment aEnvironment, Entities aContext, int aUserId, bool aCheckIsEnabled, ICollection<int> aIncludedProjectIds = null, ICollection<int> aExcludedProjectIds = null, bool aShowArchived = false, bool aShowDeleted = false)
        {
            // The user id is checked before any SQL is built, so ids of zero or below are logged
            // and never queried.
            if (aUserId <= 0)
            {
                aEnvironment.Log(ErrorLogLevel.Fatal, "XControllerDataLoad.GetProjectComponentsByRightsAsList", "aUserID = " + aUserId, null);
                return null;
            }

            // Init query with DTO Fields
            StringBuilder sb = new StringBuilder("Select ");
            // SqlQuery<T> maps a primitive T from the single selected column and a class T by
            // column name, so each column list must match the shape of its T.
            if (typeof(T) == typeof(Int32))
            {
                sb.Append("ProjectId from Projects where ");
            }
            else if (typeof(T) == typeof(ProjectCoreData))
            {
                sb.Append("ProjectID, ProjectNumber, ProjectShort, ProjectLong, IsArchived, IsDeleted from Projects where ");
            }
            else if (typeof(T) == typeof(Project))
            {
                sb.Append("* from Projects where ");
            }
            else
            {
                return null;
            }


            // Each optional filter ends in " and ", so the chain is always closed by the
            // parenthesised rights condition appended after it.
            if (!aShowDeleted)
                sb.Append("IsDeleted = 0 and ");

            if (!aShowArchived)
                sb.Append("IsArchived = 0 and ");

            // An empty exclusion set is skipped, because "not in ()" would not be valid SQL. For
            // example, {3, 7} appends "ProjectID not in (3,7) and ".
            if (aExcludedProjectIds != null && aExcludedProjectIds.Any())
            {
                sb.Append("ProjectID not in (");
                sb.Append(string.Join(",", aExcludedProjectIds));
                sb.Append(") and ");
            }

            // Set Right-Query
            sb.Append("(");
            // Included ids are OR-ed with the rights test, so they are returned whatever the
            // user's rights are. They still pass through the deleted, archived and exclusion
            // filters above.
            if (aIncludedProjectIds != null && aIncludedProjectIds.Any())
            {
                sb.Append("ProjectID in (");
                sb.Append(string.Join(",", aIncludedProjectIds));
                sb.Append(") or ");
            }

            // A project passes if the user's own UserRightsSets row has the flag set to 1. It also
            // passes if that row has the flag NULL, or the user has no row for the project, and
            // then the user-group rows decide the same way. Group rows fall back to the
            // default-project rule, which needs some default row with the flag 1. An own row with
            // flag 0 matches none of the branches, so it denies the project even if a group would
            // allow it. Only rows with ReportCollectionID NULL and IsDeleted 0 are considered.
            sb.Append(
                $"ProjectID in (" +
                // User-Rights on Project
                $"Select ProjectId from Projects where " +
                $"ProjectID in (select ProjectID from UserRightsSets where [Userid] = {aUserId} and ReportCollectionID is NULL and [{(aCheckIsEnabled ? "IsEnabled" : "IsVisible")}] = 1 and [IsDeleted] = 0) or " +
                $"((ProjectID in (select ProjectID from UserRightsSets where [Userid] = {aUserId} and ReportCollectionID is NULL and [{(aCheckIsEnabled ? "IsEnabled" : "IsVisible")}] is NULL  and [IsDeleted] = 0) or " +
                $"ProjectID not in (select ProjectID from UserRightsSets where [Userid] = {aUserId} and ProjectID is not NULL and ReportCollectionID is NULL and [IsDeleted] = 0)) and " +
                // User-Rights on Usergroup
                $"(ProjectID in (select ProjectID from UserRightsSets as urs left join UserUsers as uu on uu.User_UserID = urs.UserId where uu.User_UserID1 = {aUserId} and ReportCollectionID is NULL and [{(aCheckIsEnabled ? "IsEnabled" : "IsVisible")}] = 1 and [IsDeleted] = 0) or " +
                // Default-Rights on Project
                $"((ProjectID in (select ProjectID from UserRightsSets as urs left join UserUsers as uu on uu.User_UserID = urs.UserId where uu.User_UserID1 = {aUserId} and ReportCollectionID is NULL and [{(aCheckIsEnabled ? "IsEnabled" : "IsVisible")}] is NULL and [IsDeleted] = 0) or " +
                $"ProjectID not in (select ProjectID from UserRightsSets as urs left join UserUsers as uu on uu.User_UserID = urs.UserId where uu.User_UserID1 = {aUserId} and ProjectID is not NULL and ReportCollectionID is NULL and [IsDeleted] = 0)) and " +
                $"exists (select ProjectId from UserRightsSets where [IsDefaultProject] = 1 and [{(aCheckIsEnabled ? "IsEnabled" : "IsVisible")}] = 1 and [IsDeleted] = 0)" +
                $"))))" +
                $");"
                );

            try
            {
                // ToList runs the query here, inside the try, so SQL and mapping errors are logged
                // and turned into a null result.
                return aContext.Database.SqlQuery<T>(sb.ToString()).ToList();
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Fatal, "XControllerDataLoad.GetProjectComponentsByRightsAsList", "", e);
                return null;
            }
        }

        /// <summary>
        /// Unlike the method above, this one always requires IsVisible = 1 and checks no group
        /// rights. It excludes exactly one project id and has no try, so exceptions reach the
        /// caller. With checkIsEnabled true the test becomes "IsEnabled = 1 or IsEnabled = 1". With
        /// false it becomes "IsEnabled = 1 or IsEnabled = 0", which accepts both values but not
        /// NULL.
        /// </summary>
        public static List<Project> GetProjectsByRightsButNotSureIfNeeded(Entities aEntities, int aUserId, bool aCheckIsEnabled, int aProjectId)
        {
            string query =
                $"Select * from Projects where ProjectID not in ({aProjectId}) and (ProjectID in " +
                $"(select ProjectID from UserRightsSets where Userid = {aUserId} and ReportCollectionID is NULL and IsVisible = 1 and (IsEnabled = 1 or IsEnabled ={(aCheckIsEnabled ? "1" : "0")})) or " +
                $"(ProjectID not in (select ProjectID from UserRightsSets where Userid = {aUserId} and ProjectID is not NULL and ReportCollectionID is NULL) and exists " +
                $"(select ProjectId from UserRightsSets where IsDefaultProject = 1 and IsVisible = 1 and (IsEnabled = 1 or IsEnabled = {(aCheckIsEnabled ? "1" : "0")})) and ProjectID not in " +
                $"(SELECT ProjectID FROM UserRightsSets WHERE Userid = {aUserId} and ProjectID is not NULL)));";

            // DbSet.SqlQuery returns entities that the context tracks, unlike Database.SqlQuery.
            return aEntities.Projects.SqlQuery(query).ToList();
        }

        /// <summary>
        /// Returns null when no project has the id. Otherwise it returns the project with its
        /// folders, and each folder holds only the report collections that pass the current user's
        /// IsVisible check.
        /// </summary>
        public static Project LoadInitalLayerProject(CurrentUserEnvironment aEnvironment, Entities aContext, int aProjectId)
        {
            Project project = aContext.Projects.Include(p => p.Folders).FirstOrDefault(p => p.ProjectID == aProjectId);

            if (project != null)
            {
                foreach (Folder folder in project.Folders)
                {
                    // Collections are loaded by a separate query for each folder. That query sorts
                    // by CollectionShort.
                    aContext.Entry(folder).Collection(f => f.ReportCollections).Query().OrderBy(rc => rc.CollectionShort).Load();

                    // Enumerable.Reverse buffers the items first, so removing from the same
                    // collection inside the loop does not break the enumeration.
                    foreach (ReportCollection rCol in folder.ReportCollections.Reverse())
                    {
                        // Visibility is checked against the folder's project, passed so the rights
                        // lookup can resolve project-level rights for the collection.
                        if (!RightsManager.GetCurrentUserRight(aEnvironment, rCol.ReportCollectionID, EntityForRights.ReportCollection, UserProjectRight.IsVisible, folder.ProjectID))
                        {
                            folder.ReportCollections.Remove(rCol);
                        }
                    }
                }
            }
            return project;
        }

        public static List<Report> LoadLayerReports(Entities aContext, int aReportCollectionId)
        {
            // The collection and its folder come eagerly, so callers can reach them without extra
            // queries. Reports are sorted by ReportCode.
            return aContext.Reports.Include(r => r.ReportCollection).Include(r => r.ReportCollection.Folder).Where(r => r.ReportCollectionID == aReportCollectionId).OrderBy(r => r.ReportCode).ToList();
        }

        public static List<ReportItem> LoadLayerReportItems(Entities aContext, int aReportID, bool aIncludeSubReportItems)
        {
            List<ReportItem> reportItemsByReport;
            // With sub-items, every item of the report is returned and child items are loaded as
            // well. Without them, only top-level items (no ParentReportItemID) are returned and no
            // child list is loaded.
            if (aIncludeSubReportItems)
            {
                // The string Include paths run through the InvolvedEntities collection to the
                // companies, which lambda Includes on a collection cannot express as simply. Both
                // branches load the same graph apart from children.
                reportItemsByReport = aContext.ReportItems.Where(ri => ri.ReportID == aReportID)
                                    .Include(ri => ri.ItemStatus)
                                    .Include("InvolvedEntities.EmployeeProjectData.CompanyProjectData.Company")
                                    .Include("InvolvedEntities.EmployeeProjectData.Employee.Company")
                                    .Include("InvolvedEntities.CompanyProjectData.Company")
                                    .Include(ri => ri.ChildReportItems)
                                    .Include(ri => ri.Report.ReportCollection.Folder.Project)
                                    .Include(ri => ri.Report.ReportCollection.ReportCollectionSetting)
                                    .OrderBy(ri => ri.ReportItemCode).ToList();
            }
            else
            {
                reportItemsByReport = aContext.ReportItems.Where(ri => ri.ReportID == aReportID && !ri.ParentReportItemID.HasValue)
                                        .Include(ri => ri.ItemStatus)
                                        .Include("InvolvedEntities.EmployeeProjectData.CompanyProjectData.Company")
                                        .Include("InvolvedEntities.EmployeeProjectData.Employee.Company")
                                        .Include("InvolvedEntities.CompanyProjectData.Company")
                                        .Include(ri => ri.Report.ReportCollection.Folder.Project)
                                        .Include(ri => ri.Report.ReportCollection.ReportCollectionSetting)
                                        .OrderBy(ri => ri.ReportItemCode).ToList();
            }
            return reportItemsByReport;
        }

        /// <summary>
        /// Returns true unless an exception is thrown. The out project is assigned before the loads
        /// begin, so after a failure the caller can get false together with a partly loaded
        /// project.
        /// </summary>
        public static bool GetProjectWithAllLayers(CurrentUserEnvironment aEnvironment, int aProjectId, Entities aContext, out Project aProject, bool aIncludeImages = true, bool aIncludeAddresses = true)
        {
            aProject = null;
            bool result = true;
            try
            {
                aProject = aContext.Projects.FirstOrDefault(s => s.ProjectID == aProjectId);

                // Each image's binary is loaded by its own query after the image list, one round
                // trip per image.
                if (aIncludeImages)
                {
                    aContext.Entry(aProject).Collection(e => e.HeaderFooterImages).Load();
                    foreach (ProjectHeaderFooterImage headerFooter in aProject.HeaderFooterImages)
                    {
                        aContext.Entry(headerFooter).Reference(s => s.BinaryImage).Load();
                    }
                }
                if (aIncludeAddresses)
                {
                    // Author and client are handled alike. The project-specific company data and
                    // its mail addresses, telephones and functions come first. Then, if it links
                    // to a company, that company and its three contact collections are loaded.
                    if (aProject.ProjectAuthorID.HasValue || aProject.ClientID.HasValue)
                    {
                        if (aProject.ProjectAuthorID.HasValue)
                        {
                            aContext.Entry(aProject).Reference(s => s.ProjectAuthor).Load();
                            if (aProject.ProjectAuthor != null)
                            {
                                aContext.Entry(aProject.ProjectAuthor).Collection(s => s.CompanyProjectDataMailAddresses).Load();
                                aContext.Entry(aProject.ProjectAuthor).Collection(s => s.CompanyProjectDataTelephones).Load();
                                aContext.Entry(aProject.ProjectAuthor).Collection(s => s.CompanyProjectDataFunctions).Load();
                            }

                            if (aProject.ProjectAuthor.CompanyID.HasValue)
                            {
                                aContext.Entry(aProject.ProjectAuthor).Reference(s => s.Company).Load();
                                if (aProject.ProjectAuthor.Company != null)
                                {
                                    aContext.Entry(aProject.ProjectAuthor.Company).Collection(s => s.CompanyMailAddresses).Load();
                                    aContext.Entry(aProject.ProjectAuthor.Company).Collection(s => s.CompanyTelephones).Load();
                                    aContext.Entry(aProject.ProjectAuthor.Company).Collection(s => s.CompanyFunctions).Load();
                                }
                            }
                        }
                        if (aProject.ClientID.HasValue)
                        {
                            aContext.Entry(aProject).Reference(s => s.Client).Load();
                            if (aProject.Client != null)
                            {
                                aContext.Entry(aProject.Client).Collection(s => s.CompanyProjectDataMailAddresses).Load();
                                aContext.Entry(aProject.Client).Collection(s => s.CompanyProjectDataTelephones).Load();
                                aContext.Entry(aProject.Client).Collection(s => s.CompanyProjectDataFunctions).Load();
                            }

                            if (aProject.Client.CompanyID.HasValue)
                            {
                                aContext.Entry(aProject.Client).Reference(s => s.Company).Load();
                                if (aProject.Client.Company != null)
                                {
                                    aContext.Entry(aProject.Client.Company).Collection(s => s.CompanyMailAddresses).Load();
                                    aContext.Entry(aProject.Client.Company).Collection(s => s.CompanyTelephones).Load();
                                    aContext.Entry(aProject.Client.Company).Collection(s => s.CompanyFunctions).Load();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged against the project id and turned into a false result
                // instead of being rethrown.
                aEnvironment.Log(ErrorLogLevel.Fatal, "XControllerDataLoad.GetProjectWithAllLayers", "Error while loading ProjectID: " + aProjectId + " from database.", e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Collections are found through their folder's project id. Reports and collection settings
        /// are loaded explicitly per collection, only when asked for. No match gives an empty list.
        /// An exception is logged and gives null.
        /// </summary>
        public static List<ReportCollection> GetReportCollections(int aProjectID, Entities aContext, bool aIncludeReports, bool aIncludeCollectionSettings)
        {
            List<ReportCollection> resultReportCollections = new List<ReportCollection>();

            try
            {
                resultReportCollections = aContext.ReportCollections.Include(s => s.Folder).Where(s => s.Folder.ProjectID == aProjectID).ToList();

                // The non-short-circuit | gives the same result here as ||, since both operands
                // are plain bools.
                if (aIncludeReports | aIncludeCollectionSettings)
                {
                    foreach (ReportCollection col in resultReportCollections)
                    {
                        if (aIncludeReports)
                        {
                            aContext.Entry(col).Collection(s => s.Reports).Load();
                        }
                        if (aIncludeCollectionSettings)
                        {
                            aContext.Entry(col).Reference(s => s.ReportCollectionSetting).Load();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "ReportCollectionController.GetReportCollections", $"Error while fetching ReportCollections for ProjectId:{aProjectID}. Include: Reports:{aIncludeReports} | ReportCollectionSetting :{aIncludeCollectionSettings}" , e);
                return null;
            }

            return resultReportCollections;
        }

        /// <summary>
        /// Loads a report with everything the protocol view shows. A missing report or any load
        /// error is logged and rethrown, so callers never receive null.
        /// </summary>
        public static Report LoadReportForProtocollView(CurrentUserEnvironment aEnvironment, int aReportId, Entities aContext)
        {
            Report result = null;
            try
            {
                // This must be checked before the query runs. Afterwards the report is always
                // tracked, and an earlier tracked copy keeps its cached values because the query
                // does not overwrite them by default.
                bool oldReportExists = aContext.ChangeTracker.Entries<Report>().Any(s => s.Entity.ReportID == aReportId);

                result = aContext.Reports.Where(s => s.ReportID == aReportId)
                    .Include(s => s.ReportCollection.Folder.Project)
                    .Include(s => s.Company)
                    .Include(s => s.FollowUpMeetingCompany)
                    .Include(s => s.ReportTextBlocks)
                    .Include(s => s.Agendas)
                    .Include(s => s.MeetingLeader)
                    .Include(s => s.Author)
                    .Include(s => s.ReportStatusModel)
                    .FirstOrDefault();

                if (result != null)
                {

                    // ReportCollection, Folder and Project come from the Include above, so they
                    // are present here.
                    aContext.Entry(result.ReportCollection).Reference(s => s.ReportCollectionSetting).Load();

                    // Project images and collection images are separate lists, each followed by a
                    // load of its binaries.
                    aContext.Entry(result.ReportCollection.Folder.Project).Collection(s => s.HeaderFooterImages).Load();
                    if (result.ReportCollection.Folder.Project.HeaderFooterImages.Any())
                    {
                        foreach (ProjectHeaderFooterImage proj in result.ReportCollection.Folder.Project.HeaderFooterImages)
                        {
                            aContext.Entry(proj).Reference(s => s.BinaryImage).Load();
                        }
                    }

                    aContext.Entry(result.ReportCollection).Collection(s => s.HeaderFooterImages).Load();
                    if (result.ReportCollection.HeaderFooterImages.Any())
                    {
                        foreach (ReportCollectionHeaderFooterImage rcoll in result.ReportCollection.HeaderFooterImages)
                        {
                            aContext.Entry(rcoll).Reference(s => s.BinaryImage).Load();
                        }
                    }

                    foreach (ReportTextBlock reportText in result.ReportTextBlocks)
                    {
                        aContext.Entry(reportText).Reference(s => s.TextBlockTemplate).Load();
                    }

                    // Agenda project data and then each entry's employee data are loaded by
                    // separate queries, one per agenda and one per entry.
                    foreach (Agenda agenda in result.Agendas)
                    {
                        aContext.Entry(agenda).Collection(s => s.AgendaProjectDatas).Load();
                        foreach (AgendaProjectData agendaProject in agenda.AgendaProjectDatas)
                        {
                            aContext.Entry(agendaProject).Reference(s => s.EmployeeProjectData).Load();
                        }
                    }

                    if (result.Author != null)
                    {
                        // Author and meeting leader are refreshed with
                        // RightsManager.UserEnvironment, not the environment passed in. The
                        // boolean arguments choose which layers of the employee data are
                        // refreshed.
                        XControllerRefreshEntity.EmployeeProjectDataRefreshLayers(RightsManager.UserEnvironment, result.Author, aContext, false, false, true, true, false, false, false, false);
                    }

                    if (result.MeetingLeader != null)
                    {
                        XControllerRefreshEntity.EmployeeProjectDataRefreshLayers(RightsManager.UserEnvironment, result.MeetingLeader, aContext, false, false, true, true, false, false, false, false);
                    }
                    // Only when an older copy was already tracked are the report and its loaded
                    // graph re-read from the database, so stored values replace stale in-memory
                    // ones.
                    if (oldReportExists)
                    {
                        aContext.Entry(result).Reload();
                        aContext.Entry(result.ReportCollection).Reload();
                        aContext.Entry(result.ReportCollection.ReportCollectionSetting).Reload();

                        // Reverse enumerates a buffered copy, so changes to the collection while
                        // entities reload do not break the loop.
                        foreach (ReportTextBlock reportText in result.ReportTextBlocks.Reverse())
                        {
                            aContext.Entry(reportText).Reload();
                            if (reportText.TextBlockTemplate != null)
                                aContext.Entry(reportText.TextBlockTemplate).Reload();
                        }

                        foreach (Agenda agenda in result.Agendas.Reverse())
                        {
                            aContext.Entry(agenda).Reload();
                            foreach (AgendaProjectData agendaProject in agenda.AgendaProjectDatas.Reverse())
                            {
                                aContext.Entry(agendaProject).Reload();
                            }
                        }

                        if (result.Company != null)
                        {
                            aContext.Entry(result.Company).Reload();
                            // The refresh result is assigned back, so the report holds whatever
                            // instance CompanyProjectDataRefreshLayers returns.
                            result.Company = XControllerRefreshEntity.CompanyProjectDataRefreshLayers(result.Company, aContext, false, false, true, false, false, false, false, true, false);
                        }
                        if (result.FollowUpMeetingCompany != null)
                        {
                            aContext.Entry(result.FollowUpMeetingCompany).Reload();
                            result.FollowUpMeetingCompany = XControllerRefreshEntity.CompanyProjectDataRefreshLayers(result.FollowUpMeetingCompany, aContext, false, false, true, false, false, false, false, true, false);
                        }
                        foreach (ProjectHeaderFooterImage projHeadFoot in result.ReportCollection.Folder.Project.HeaderFooterImages)
                        {
                            aContext.Entry(projHeadFoot).Reload();
                            if (projHeadFoot != null)
                            {
                                if (projHeadFoot.BinaryImageID.HasValue)
                                {
                                    aContext.Entry(projHeadFoot.BinaryImage).Reload();
                                }
                            }
                        }
                        foreach (ReportCollectionHeaderFooterImage reportCollHeadFoot in result.ReportCollection.HeaderFooterImages)
                        {
                            aContext.Entry(reportCollHeadFoot).Reload();
                            if (reportCollHeadFoot != null)
                            {
                                if (reportCollHeadFoot.BinaryImageID.HasValue)
                                {
                                    aContext.Entry(reportCollHeadFoot.BinaryImage).Reload();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The missing report is logged here, and the catch below logs it again before
                    // rethrowing, so this case writes two log entries.
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "XControllerDataLoad.LoadReportForProtocollView", $"No Report found for ID: {aReportId}", null);
                    throw new Exception("ReportID " + aReportId + " not found in Context");
                }
            }
            catch (Exception e)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "XControllerDataLoad.LoadReportForProtocollView", "Error while loading ReportID " + aReportId + " from database. ", e);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            return result;
        }
    }
}
