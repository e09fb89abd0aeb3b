/*
 * Builds, from one user's task watch items, sets of project, company, employee, project-data and
 * attribute-option IDs that decide which task items and report items pass the filter, then answers
 * per-item questions against those sets. RefreshFiltersDatasource is the main entry: it stores the
 * watch items, replaces the SearchValues rows tagged with this instance's Guids, and calls
 * FillFilterFromWatchItems, which turns those rows and the watch items into in-memory HashSets
 * through LINQ and raw SQL. The Check… methods and the Any… properties read only those sets, so a
 * fill has to finish first. AdjustEntityFilter edits one SearchValues row, or recreates all of
 * them, before it refills. CheckForChanges polls for dates newer than the last refresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// State is built in steps. The project list comes from the constructor or SetProjects, and the
    /// watch items from RefreshFiltersDatasource or AdjustEntityFilter. FillFilterFromWatchItems
    /// rebuilds every HashSet below wholesale, and until the first fill most of them are null.
    /// </summary>
    public class TaskSchedulerFilter : IDisposable
    {
        /// <summary>
        /// After a fill this holds only the current user's ID. It drives the created-by check in
        /// CheckForWatchItemFilter and both marked-as-read SQL lookups.
        /// </summary>
        private HashSet<int> _watchedUserIds;
        /// <summary>
        /// Projects watched directly. Watches on projects that are not in _availableProjectIds are
        /// dropped when this set is built.
        /// </summary>
        private HashSet<int> _watchedProjectIds;
        /// <summary>
        /// Every project that contains a watched employee or company project-data row, in either
        /// the plain or the user variant. It is derived after those four sets are complete.
        /// </summary>
        private HashSet<int> _watchedProjectIdsByAddressess;
        private HashSet<int> _watchedCentralCompanyIds;
        private HashSet<int> _watchedCentralEmployeeIds;
        /// <summary>
        /// Employee project-data IDs reached through project or employee watches inside available
        /// projects, plus IDs watched directly with no project check.
        /// </summary>
        private HashSet<int> _watchedEmployeePDIds;
        private HashSet<int> _watchedCompanyPDIds;
        /// <summary>
        /// The "User" variants gather project-data rows from watch items flagged EntityIsUser. They
        /// are kept apart from the plain sets so that CheckIfUserIsEntity can test the user ones
        /// alone.
        /// </summary>
        private HashSet<int> _watchedUserCompanyPDIds;
        private HashSet<int> _watchedUserEmployeePDIds;
        /// <summary>
        /// Read markers for task items and for report items. The report set also receives
        /// involved-entity IDs through AddIdToMarkedAsReadList.
        /// </summary>
        private HashSet<int> _markedAsReadTaskItems;
        private HashSet<int> _markedAsReadReportItems;
        /// <summary>
        /// Option IDs of task-item attributes. A task item that carries any of them passes
        /// CheckForWatchItemFilter.
        /// </summary>
        private HashSet<int> _watchedTaskAttributeOptionIds;
        private HashSet<int> _watchedEmployeePDIdsForUserIsEntity;
        private HashSet<int> _watchedCompanyPDIdsForUserIsEntity;
        /// <summary>
        /// InvolvedEntities IDs, collected only while _showAllDueProjectItems is set. Otherwise the
        /// set is empty.
        /// </summary>
        private HashSet<int> _involvedIds;
        /// <summary>
        /// Maps each report-item attribute ID to its watched option IDs. It is filled only while
        /// _showAllAttributeTasks is set.
        /// </summary>
        private Dictionary<int, List<int>> _attributesAndOptionsIds;

        /// <summary>
        /// Each Guid tags one group of SearchValues rows in the database. CreateSearchValues
        /// assigns fresh ones, ClearSearchValues deletes rows by the current ones, and
        /// FillFilterFromWatchItems and AdjustEntityFilter read or edit rows by them.
        /// </summary>
        private Guid _projectIdGuid;
        private Guid _companyIdGuid;
        private Guid _employeeIdGuid;
        private Guid _companyPDIdGuid;
        private Guid _availableProjectIdGuid;
        private Guid _companyIsUserIdGuid;
        private Guid _employeeIsUserIdGuid;
        private Guid _companyPDIsUserIdGuid;
        private Guid _allViableEmployeePDGuid;

        /// <summary>
        /// Set by RefreshFiltersDatasource or AdjustEntityFilter. WatchedCompanyIds,
        /// WatchedEmployeeIds and GetNameOfAttributeAndOptionId use it without a null check.
        /// </summary>
        private List<TaskWatchItem> _watchItems;
        /// <summary>
        /// Holds the caller's list as given to SetProjects, so later changes the caller makes to
        /// that list are seen here too.
        /// </summary>
        private List<int> _availableProjectIds;

        /// <summary>
        /// The toggle methods flip _showAllDueProjectItems and _showAllAttributeTasks and refill at
        /// once. The property setters only store a value, which takes effect at the next fill.
        /// </summary>
        private bool _showAllDueProjectItems;
        private bool _showUserCreatedTasks;
        private bool _loadCompletedTasks;
        private bool _showAllAttributeTasks;
        private bool _showMarkedAsReadTasks;

        /// <summary>
        /// Set at the end of Dispose(bool), so the clearing runs only once.
        /// </summary>
        private bool _disposed = false;

        public bool AnyWatches
        {
            get
            {
                // Calling this before a fill throws, because Enumerable.Any rejects the still-null
                // sets.
                return AnyAddressWatches || _watchedTaskAttributeOptionIds.Any();
            }
        }
        /// <summary>
        /// Covers the central company and employee sets and all four project-data sets. Directly
        /// watched projects and attribute options are not part of it.
        /// </summary>
        public bool AnyAddressWatches
        {
            get
            {
                return (_watchedCentralCompanyIds.Any() || _watchedCentralEmployeeIds.Any() ||
                        _watchedEmployeePDIds.Any() || _watchedCompanyPDIds.Any() ||
                        _watchedUserCompanyPDIds.Any() || _watchedUserEmployeePDIds.Any());
            }
        }
        public HashSet<int> WatchedProjectIdsByAddressess
        {
            get
            {
                return _watchedProjectIdsByAddressess;
            }
        }
        /// <summary>
        /// Checks AnyAddressWatches first, so no database query runs when nothing is watched.
        /// Otherwise it asks whether the project has an EmployeeProjectData row in either employee
        /// project-data set, and then whether it has a CompanyProjectData row in either company
        /// set. Each call queries again; nothing is cached.
        /// </summary>
        public bool AnyAddressWatchesInProject(int aProjectId, Entities aContext)
        {
            bool result = false;
            if (AnyAddressWatches)
            {
                if (aContext.EmployeeProjectData.Any(s => s.ProjectID==aProjectId && (_watchedEmployeePDIds.Contains(s.EmployeeProjectDataID) || _watchedUserEmployeePDIds.Contains(s.EmployeeProjectDataID))) || aContext.CompanyProjectData.Any(s => s.ProjectID==aProjectId && (_watchedCompanyPDIds.Contains(s.CompanyProjectDataID) || _watchedUserCompanyPDIds.Contains(s.CompanyProjectDataID))))
                {
                    result = true;
                }
            }
            return result;
        }
        public HashSet<int> WatchedCentralCompanyIds 
        {
            get
            {
                return _watchedCentralCompanyIds;
            }
        }
        public HashSet<int> WatchedCentralEmployeeIds 
        {
            get
            {
                return _watchedCentralEmployeeIds;
            }
        }
        public HashSet<int> WatchedEmployeePDIds 
        {
            get
            {
                return _watchedEmployeePDIds;
            }
        }
        public HashSet<int> WatchedCompanyPDIds 
        {
            get
            {
                return _watchedCompanyPDIds;
            }
        }
        public HashSet<int> WatchedEmployeePDIdsForUserIsEntity 
        {
            get
            {
                return _watchedEmployeePDIdsForUserIsEntity;
            }
        }
        public HashSet<int> WatchedCompanyPDIdsForUserIsEntity 
        {
            get
            {
                return _watchedCompanyPDIdsForUserIsEntity;
            }
        }
        /// <summary>
        /// Each FillFilterFromWatchItems replaces this set, so a value assigned here lasts only
        /// until the next fill.
        /// </summary>
        public HashSet<int> InvolvedEntityIds
        {
            get
            {
                return _involvedIds;
            }
            set
            {
                _involvedIds = value;
            }
        }
        /// <summary>
        /// Also replaced at each fill, with an empty dictionary when _showAllAttributeTasks is off.
        /// </summary>
        public Dictionary<int, List<int>> AttributesAndOptionsIds
        {
            get
            {
                return _attributesAndOptionsIds;
            }
            set
            {
                _attributesAndOptionsIds = value;
            }
        }
        /// <summary>
        /// Each fill sets these to the union of the plain and user project-data sets.
        /// CheckForChanges reads AllViableEmployeePds to choose its SQL.
        /// </summary>
        public HashSet<int> AllViableEmployeePds { get; set; }
        public HashSet<int> AllViableCompanyPds { get; set; }
        /// <summary>
        /// Flattens every option list of AttributesAndOptionsIds into a new set on each call. For
        /// example, {5:[1,2], 7:[2,3]} gives {1,2,3}. A null or empty dictionary gives an empty
        /// set.
        /// </summary>
        public HashSet<int> AllViableAttributeOptionIds
        {
            get
            {
                HashSet<int> result = new HashSet<int>();
                if (AttributesAndOptionsIds != null && AttributesAndOptionsIds.Any())
                {
                    foreach (var value in AttributesAndOptionsIds)
                    {
                        result.UnionWith(value.Value);
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Starts as an empty list, so readers get null only if a caller assigns one. Inside this
        /// class the list is only cleared, in Dispose.
        /// </summary>
        private List<InvolvedEntity> _availableInvolved = new List<InvolvedEntity>();
        public List<InvolvedEntity> AvailableInvolved
        {
            get
            {
                return _availableInvolved;
            }
            set
            {
                _availableInvolved = value;
            }
        }
        /// <summary>
        /// Number of months back from today. CheckForChanges uses it as the lower bound on
        /// InvolvedEntities due dates.
        /// </summary>
        public int TimeFrameInMonths { get; set; }
        public bool ShowAllDueProjectItems
        {
            get
            {
                return _showAllDueProjectItems;
            }
            set
            {
                _showAllDueProjectItems = value;
            }
        }
        public bool ShowUserCreatedTasks
        {
            get
            {
                return _showUserCreatedTasks;
            }
            set
            {
                _showUserCreatedTasks = value;
            }
        }
        public bool LoadCompletedTasks
        {
            get
            {
                return _loadCompletedTasks;
            }
            set
            {
                _loadCompletedTasks = value;
            }
        }
        public bool ShowAttributeTasks
        {
            get
            {
                return _showAllAttributeTasks;
            }
            set
            {
                _showAllAttributeTasks = value;
            }
        }
        public bool ShowMarkedAsReadTasks
        {
            get
            {
                return _showMarkedAsReadTasks;
            }
            set
            {
                _showMarkedAsReadTasks = value;
            }
        }
        public bool FilterHasWatchItems
        {
            get
            {
                // The null-safe way to ask whether watch items are present; the two ID-list
                // properties below do not check for null.
                return (_watchItems != null && _watchItems.Any());
            }
        }
        public List<int> WatchedCompanyIds
        {
            get
            {
                List<int> result = new List<int>();
                // Each watch item that has a CompanyID contributes one entry, and duplicates stay
                // because the result is a List. The Any check only skips ToList on an empty
                // sequence.
                var companyWatches = _watchItems.Where(s => s.CompanyID != null);
                if (companyWatches.Any())
                {
                    result = companyWatches.Select(s => s.CompanyID.Value).ToList();
                }
                return result;
            }
        }
        public List<int> WatchedEmployeeIds
        {
            get
            {
                List<int> result = new List<int>();
                // Same pattern as WatchedCompanyIds, using EmployeeID.
                var employeeWatches = _watchItems.Where(s => s.EmployeeID != null);
                if (employeeWatches.Any())
                {
                    result = employeeWatches.Select(s => s.EmployeeID.Value).ToList();
                }
                return result;
            }
        }

        /// <summary>
        /// This lightweight constructor leaves _availableProjectIds unset. The fill reads that
        /// list, so SetProjects should run before filling. Its default time frame is 3 months,
        /// against 6 in the other constructor.
        /// </summary>
        public TaskSchedulerFilter(bool aShowAllDueProjectItems = true, bool aShowUserCreatedTasks = false, bool aShowAttributeTasks = false, int aTimeFrameInMonths = 3)
        {
            _showAllDueProjectItems = aShowAllDueProjectItems;
            _showUserCreatedTasks = aShowUserCreatedTasks;
            _showAllAttributeTasks = aShowAttributeTasks;
            TimeFrameInMonths = aTimeFrameInMonths;
        }
        /// <summary>
        /// A failure is logged under a fixed source tag and rethrown, so construction errors still
        /// reach the caller.
        /// </summary>
        public TaskSchedulerFilter(CurrentUserEnvironment aEnvironment, List<int> aAvailableProjectIds, bool aShowAllDueProjectItems = true, bool aShowUserCreatedTasks = false, bool aShowAttributeTasks = false, int aTimeFrameInMonths = 6)
        {
            try
            {
                _showAllDueProjectItems = aShowAllDueProjectItems;
                _showUserCreatedTasks = aShowUserCreatedTasks;
                _showAllAttributeTasks = aShowAttributeTasks;
                TimeFrameInMonths = aTimeFrameInMonths;
                SetProjects(aAvailableProjectIds);
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "TaskItemStaticMethods.InitializeFilter", "Error initializing TaskSchedulerFilter.");
                throw;
            }
        }

        /// <summary>
        /// Reloads the user through aContext; the out argument replaces aUser, and the reloaded
        /// user's current TaskWatchItems are then rebuilt. A failure here is logged and rethrown,
        /// unlike the fill steps, which log their own errors and carry on.
        /// </summary>
        public void RefreshFilter(CurrentUserEnvironment aEnvironment, User aUser, Entities aContext)
        {
            try
            {
                Status_UserRefresh stat;
                XControllerRefreshEntity.RefreshUserFromContext(aEnvironment, aUser.UserID, aContext, out aUser, out stat);
                RefreshFiltersDatasource(aEnvironment, aContext, aUser.TaskWatchItems.ToList());
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "TaskItemStaticMethods.RefreshFilter", "Error refreshing User and WatchItems.");
                throw;
            }
        }

        /// <summary>
        /// Runs up to two aggregate queries and compares their latest dates with aLastRefresh.
        /// aDetailChange returns (task/involved change, detail change, newest date seen). It is
        /// first set to (false, false, aLastRefresh), so that value remains if a query throws; the
        /// exception is logged and rethrown.
        /// </summary>
        public bool CheckForChanges(CurrentUserEnvironment aEnvironment, List<int> aAvailableProjectIds, DateTime aLastRefresh, Entities aContext, out Tuple<bool, bool, DateTime> aDetailChange)
        {
            bool lComplete = false;
            bool lDetails = false;
            aDetailChange = new Tuple<bool, bool, DateTime>(lComplete, lDetails, aLastRefresh);

            try
            {
                // A call at 14:30 with TimeFrameInMonths 6 gives midnight of the date six months
                // earlier. Formatted as yyyyMMdd, it becomes the lower bound on DueDateIsToBe.
                DateTime lDateFilter = DateTime.Now.AddMonths(this.TimeFrameInMonths * -1);
                lDateFilter = lDateFilter.Date;
                aContext.ChangeTracker.DetectChanges();
                DateChangeModel lChangeDate = null;
                DateTime lLatestChangeDate = aLastRefresh;
                DateTime lLatestDetailChangeDate = aLastRefresh;

                string lCheckSQLString = string.Empty;
                // Runs when both project IDs and viable employee project-data IDs exist. It unions
                // the newest creation, modification and deletion dates of involved entities due
                // within the time frame, excluding the listed status types, with those of task
                // items in the available projects. Task rows last modified by the current user are
                // excluded, so the user's own saves do not count as changes.
                if (this != null && aAvailableProjectIds.Any() && AllViableEmployeePds!=null && AllViableEmployeePds.Any())
                {
                    lCheckSQLString = string.Format("SELECT MAX(CreationDate) AS CreationDate, MAX(ModDate) AS ModDate, MAX(Deletiondate) AS Deletiondate " +
                            "FROM(SELECT MAX(InvolvedEntities.CreationDate) AS CreationDate, MAX(InvolvedEntities.LastModifiedDate) AS ModDate, MAX(InvolvedEntities.DeletionDate) AS Deletiondate " +
                                      "FROM InvolvedEntities JOIN ReportItems ON InvolvedEntities.ReportItemID = ReportItems.ReportItemID " +
                                      "JOIN ReportItemStatus ON ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID WHERE InvolvedEntities.EmployeeProjectDataID IN({0}) AND InvolvedEntities.DueDateIsToBe >= '{1}' " +
                                        "AND ReportItemStatus.StatusType NOT IN(4,6) " +
                                 "UNION " +
                                 "SELECT MAX(TaskItems.CreationDate) AS CreationDate, MAX(TaskItems.LastModifiedDate) AS ModDate, MAX(TaskItems.DeletionDate) AS Deletiondate " +
                                 "FROM TaskItems WHERE ProjectID IN({2}) AND TaskItems.LastModifiedByID <> {3}) AS DateChangeModel;"
                            , string.Join(",", AllViableEmployeePds), lDateFilter.ToString("yyyyMMdd"), string.Join(",", aAvailableProjectIds), RightsManager.UserEnvironment.CurrentUser.UserID);

                }
                else if (aAvailableProjectIds.Any())
                {
                    // Without viable employee project-data only task items are checked. With no
                    // projects at all the string stays empty, the first query is skipped, and
                    // lComplete stays false.
                    lCheckSQLString = string.Format("SELECT MAX(TaskItems.CreationDate) AS CreationDate, MAX(TaskItems.LastModifiedDate) AS ModDate, MAX(TaskItems.DeletionDate) AS Deletiondate " +
                                 "FROM TaskItems WHERE TaskItems.ProjectID IN({0}) AND TaskItems.LastModifiedByID <> {1};", string.Join(",", aAvailableProjectIds), RightsManager.UserEnvironment.CurrentUser.UserID);
                }
                if (!string.IsNullOrWhiteSpace(lCheckSQLString))
                {
                    // An aggregate without GROUP BY always returns exactly one row, which Single
                    // requires. Its columns are null when no row matched.
                    lChangeDate = aContext.Database.SqlQuery<DateChangeModel>(lCheckSQLString).Single();
                    if (lChangeDate != null)
                    {
                        // When the model reports no latest date, the previous value, initially
                        // aLastRefresh, is kept.
                        lLatestChangeDate = lChangeDate.GetLatestDate.HasValue ? lChangeDate.GetLatestDate.Value : lLatestChangeDate;
                        lComplete = lChangeDate.CompareToReferenceDate(aLastRefresh);
                        lChangeDate = null;

                    }

                }
                // This detail query takes only the creation dates of matching involved entities,
                // with nulls for the other two columns. It unions them with every date on the
                // current user's TaskWatchItems. The else branch always sets a string, so this
                // second query always runs.
                if (this != null && AllViableEmployeePds != null && AllViableEmployeePds.Any())
                {
                    lCheckSQLString = string.Format("SELECT MAX(CreationDate) AS CreationDate, MAX(ModDate) AS ModDate, MAX(Deletiondate) AS Deletiondate " +
                            "FROM(SELECT MAX(InvolvedEntities.CreationDate) AS CreationDate, NULL AS ModDate, NULL AS Deletiondate " +
                                      "FROM InvolvedEntities JOIN ReportItems ON InvolvedEntities.ReportItemID = ReportItems.ReportItemID " +
                                      "JOIN ReportItemStatus ON ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID WHERE InvolvedEntities.EmployeeProjectDataID IN({0}) AND InvolvedEntities.DueDateIsToBe >= '{1}' " +
                                        "AND ReportItemStatus.StatusType NOT IN(4,6) " +
                                 "UNION " +
                                 "SELECT MAX(TaskWatchItems.CreationDate) AS CreationDate, MAX(TaskWatchItems.LastModifiedDate) AS ModDate, MAX(TaskWatchItems.DeletionDate) AS Deletiondate " +
                                 "FROM TaskWatchItems WHERE TaskWatchItems.UserID = {2}) AS DateChangeModel;"
                            , string.Join(",", AllViableEmployeePds), lDateFilter.ToString("yyyyMMdd"), RightsManager.UserEnvironment.CurrentUser.UserID);

                }
                else
                {
                    lCheckSQLString = string.Format("SELECT MAX(TaskWatchItems.CreationDate) AS CreationDate, MAX(TaskWatchItems.LastModifiedDate) AS ModDate, MAX(TaskWatchItems.DeletionDate) AS Deletiondate " +
                                 "FROM TaskWatchItems WHERE TaskWatchItems.UserID = {0};", RightsManager.UserEnvironment.CurrentUser.UserID);

                }

                if (!string.IsNullOrWhiteSpace(lCheckSQLString))
                {


                    lChangeDate = aContext.Database.SqlQuery<DateChangeModel>(lCheckSQLString).Single();
                    if (lChangeDate != null)
                    {
                        lLatestDetailChangeDate = lChangeDate.GetLatestDate.HasValue ? lChangeDate.GetLatestDate.Value : lLatestDetailChangeDate;
                        lDetails = lChangeDate.CompareToReferenceDate(aLastRefresh);
                        lChangeDate = null;
                    }
                }

                // The third element is the later of the two latest dates. For example, 10:05 from
                // tasks and 10:12 from watch items gives 10:12. When neither query found a date it
                // stays aLastRefresh.
                aDetailChange = new Tuple<bool, bool, DateTime>(lComplete, lDetails, (lLatestChangeDate > lLatestDetailChangeDate ? lLatestChangeDate : lLatestDetailChangeDate));
            }
            catch
            {
                aEnvironment.Log(ErrorLogLevel.Error, "TaskItemStaticMethods.CheckForChangesByFilter", "Error while checking for new data from context");
                throw;
            }
            // True when either comparison reported a change since aLastRefresh.
            return lComplete || lDetails;
        }
        /// <summary>
        /// Only stores the list and does not refill. RefreshFiltersDatasource or
        /// FillFilterFromWatchItems has to run for the new projects to apply.
        /// </summary>
        public void SetProjects(List<int> aAvailableProjectIds)
        {
            this._availableProjectIds = aAvailableProjectIds;
        }

        /// <summary>
        /// The order matters. ClearSearchValues deletes rows by the Guids held now, then
        /// CreateSearchValues replaces those Guids and inserts new rows. Run the other way round,
        /// the old rows would lose the only keys that reach them and stay in the table. The fill
        /// runs last because it reads the new rows.
        /// </summary>
        public void RefreshFiltersDatasource(CurrentUserEnvironment aEnvironment, Entities aContext, List<TaskWatchItem> aWatchItems)
        {
            this._watchItems = aWatchItems;
            this.ClearSearchValues(aEnvironment, aContext);
            this.CreateSearchValues(aEnvironment, aContext);
            this.RefreshFilters(aEnvironment, aContext);
        }
        /// <summary>
        /// Rebuilds the in-memory sets from the SearchValues rows that already exist and leaves
        /// those rows untouched.
        /// </summary>
        public void RefreshFilters(CurrentUserEnvironment aEnvironment, Entities aContext)
        {
            this.FillFilterFromWatchItems(aEnvironment, aContext);
        }

        /// <summary>
        /// Gives each group a new Guid and stores one row set per group from the watch items. The
        /// EntityIsUser groups hold subsets of the company, employee and company project-data
        /// groups. Errors are logged and not rethrown, so a fill after a failed create reads
        /// whatever rows made it in.
        /// </summary>
        private void CreateSearchValues(CurrentUserEnvironment aEnvironment, Entities aContext)
        {
            try
            {
                _projectIdGuid = Guid.NewGuid();
                _companyIdGuid = Guid.NewGuid();
                _employeeIdGuid = Guid.NewGuid();
                _companyPDIdGuid = Guid.NewGuid();
                _availableProjectIdGuid = Guid.NewGuid();
                _companyIsUserIdGuid = Guid.NewGuid();
                _employeeIsUserIdGuid = Guid.NewGuid();
                _companyPDIsUserIdGuid = Guid.NewGuid();
                _allViableEmployeePDGuid = Guid.NewGuid();
                SearchValue.InsertData(_projectIdGuid, _watchItems.Where(s => s.ProjectID != null).Select(s => s.ProjectID.Value), aContext.Database.Connection);
                SearchValue.InsertData(_companyIdGuid, _watchItems.Where(s => s.CompanyID != null).Select(s => s.CompanyID.Value), aContext.Database.Connection);
                SearchValue.InsertData(_employeeIdGuid, _watchItems.Where(s => s.EmployeeID != null).Select(s => s.EmployeeID.Value), aContext.Database.Connection);
                SearchValue.InsertData(_companyPDIdGuid, _watchItems.Where(s => s.CompanyProjectDataID != null).Select(s => s.CompanyProjectDataID.Value), aContext.Database.Connection);
                // The available projects are stored as rows as well, so the project-data queries
                // in the fill can filter by them inside the database.
                SearchValue.InsertData(_availableProjectIdGuid, _availableProjectIds, aContext.Database.Connection);
                SearchValue.InsertData(_companyIsUserIdGuid, _watchItems.Where(s => s.CompanyID != null && s.EntityIsUser).Select(s => s.CompanyID.Value), aContext.Database.Connection);
                SearchValue.InsertData(_employeeIsUserIdGuid, _watchItems.Where(s => s.EmployeeID != null && s.EntityIsUser).Select(s => s.EmployeeID.Value), aContext.Database.Connection);
                SearchValue.InsertData(_companyPDIsUserIdGuid, _watchItems.Where(s => s.CompanyProjectDataID != null && s.EntityIsUser).Select(s => s.CompanyProjectDataID.Value), aContext.Database.Connection);

            }
            catch (Exception lEx)
            {
                aEnvironment.Log(ErrorLogLevel.Error, this, "Error while creating SearchValues for Filter.", lEx);
            }
        }
        /// <summary>
        /// Deletes the rows of the eight populated groups by their current Guids. Errors are logged
        /// and swallowed, so RefreshFiltersDatasource goes on to create new rows anyway.
        /// </summary>
        public void ClearSearchValues(CurrentUserEnvironment aEnvironment, Entities aContext)
        {
            try
            {
                SearchValue.DeleteData(_projectIdGuid, aContext.Database.Connection, null);
                SearchValue.DeleteData(_companyIdGuid, aContext.Database.Connection, null);
                SearchValue.DeleteData(_employeeIdGuid, aContext.Database.Connection, null);
                SearchValue.DeleteData(_companyPDIdGuid, aContext.Database.Connection, null);
                SearchValue.DeleteData(_availableProjectIdGuid, aContext.Database.Connection, null);
                SearchValue.DeleteData(_companyIsUserIdGuid, aContext.Database.Connection, null);
                SearchValue.DeleteData(_employeeIsUserIdGuid, aContext.Database.Connection, null);
                SearchValue.DeleteData(_companyPDIsUserIdGuid, aContext.Database.Connection, null);
            }
            catch (Exception lEx)
            {
                aEnvironment.Log(ErrorLogLevel.Error, this, "Error while clearing SearchValues for Filter.", lEx);
            }
        }

        /// <summary>
        /// Rebuilds every watched set from _watchItems, _availableProjectIds and the SearchValues
        /// rows tagged by this instance's Guids, in an order where each set builds on the earlier
        /// ones. It then optionally gathers involved entities and report attribute options, and
        /// finally loads the marked-as-read IDs. On any exception it logs and returns: sets built
        /// before the failure keep their new values, and later ones keep their old values.
        /// </summary>
        public void FillFilterFromWatchItems(CurrentUserEnvironment aEnvironment, Entities aContext)
        {
            try
            {
                // These are deferred queries. Nothing runs until they are composed into the
                // queries below or enumerated.
                IQueryable<int> lProjectSearch = (from sv in aContext.SearchValues where sv.Guid == this._projectIdGuid select sv.IntValue);
                IQueryable<int> lCompanySearch = (from sv in aContext.SearchValues where sv.Guid == this._companyIdGuid select sv.IntValue);
                IQueryable<int> lEmployeeSearch = (from sv in aContext.SearchValues where sv.Guid == this._employeeIdGuid select sv.IntValue);
                IQueryable<int> lAvailableProjects = (from sv in aContext.SearchValues where sv.Guid == this._availableProjectIdGuid select sv.IntValue);

                IQueryable<int> lCompanyIsUserSearch = (from sv in aContext.SearchValues where sv.Guid == this._companyIsUserIdGuid select sv.IntValue);
                IQueryable<int> lEmployeeIsUserSearch = (from sv in aContext.SearchValues where sv.Guid == this._employeeIsUserIdGuid select sv.IntValue);

                _watchedUserIds = new HashSet<int>() { RightsManager.UserEnvironment.CurrentUser.UserID };
                // Filtered in memory against the available project list, so a watch on a project
                // the user cannot see is ignored.
                _watchedProjectIds = new HashSet<int>(_watchItems.Where(s => s.ProjectID != null && _availableProjectIds.Contains(s.ProjectID.Value))
                                                .Select(s => s.ProjectID.Value));
                // Example: the watched project 10 is available, and employee 3 is watched. Every
                // EmployeeProjectData row in project 10 matches, whatever its employee. In
                // available project 11, which is not watched, only rows of employee 3 match.
                // Direct project-data watches are added afterwards with no project check.
                _watchedEmployeePDIds = new HashSet<int>((from s in aContext.EmployeeProjectData
                                                         where ((lProjectSearch.Contains(s.ProjectID) && lAvailableProjects.Contains(s.ProjectID))
                                                             || (!lProjectSearch.Contains(s.ProjectID) && lAvailableProjects.Contains(s.ProjectID) && (s.EmployeeID != null && lEmployeeSearch.Contains(s.EmployeeID.Value))))
                                                         select s.EmployeeProjectDataID));
                _watchedEmployeePDIds.UnionWith(_watchItems.Where(s => s.EmployeeProjectDataID != null)
                                                .Select(s => s.EmployeeProjectDataID.Value));

                _watchedCentralEmployeeIds = new HashSet<int>(_watchItems.Where(s => s.EmployeeID != null)
                                                .Select(s => s.EmployeeID.Value));
                _watchedCentralCompanyIds = new HashSet<int>(_watchItems.Where(s => s.CompanyID != null)
                                                .Select(s => s.CompanyID.Value));
                // Companies of watched employees are added, so watching an employee also marks
                // that employee's company as a central watch.
                _watchedCentralCompanyIds.UnionWith((from s in aContext.Employees
                                                     where (_watchedCentralEmployeeIds.Contains(s.EmployeeID))
                                                     select s.CompanyID));

                // Company project-data is built in three steps: direct watches; the same
                // project-or-company rule as the employee set; and the company rows of every
                // employee project-data row already watched. The last step needs
                // _watchedEmployeePDIds to be complete.
                _watchedCompanyPDIds = new HashSet<int>(_watchItems.Where(s => s.CompanyProjectDataID != null)
                                                .Select(s => s.CompanyProjectDataID.Value));
                _watchedCompanyPDIds.UnionWith((from s in aContext.CompanyProjectData
                                                where ((lProjectSearch.Contains(s.ProjectID) && lAvailableProjects.Contains(s.ProjectID))
                                                    || (!lProjectSearch.Contains(s.ProjectID) && lAvailableProjects.Contains(s.ProjectID) && (s.CompanyID != null && lCompanySearch.Contains(s.CompanyID.Value))))
                                                select s.CompanyProjectDataID));
                _watchedCompanyPDIds.UnionWith((from s in aContext.EmployeeProjectData
                                                where (_watchedEmployeePDIds.Contains(s.EmployeeProjectDataID))
                                                select s.CompanyProjectDataID));

                // Matches EmployeeProjectData of user-flagged employees in any project; there is
                // no available-project filter here.
                _watchedEmployeePDIdsForUserIsEntity = new HashSet<int>((from s in aContext.EmployeeProjectData
                                                                         where (s.EmployeeID != null && lEmployeeIsUserSearch.Contains(s.EmployeeID.Value))
                                                                         select s.EmployeeProjectDataID));
                // Copies the set, so adding direct user watches below leaves
                // _watchedEmployeePDIdsForUserIsEntity unchanged.
                _watchedUserEmployeePDIds = new HashSet<int>(_watchedEmployeePDIdsForUserIsEntity);
                _watchedUserEmployeePDIds.UnionWith(_watchItems.Where(s => s.EmployeeProjectDataID != null && s.EntityIsUser)
                                                .Select(s => s.EmployeeProjectDataID.Value));

                _watchedUserCompanyPDIds = new HashSet<int>(_watchItems.Where(s => s.CompanyProjectDataID != null && s.EntityIsUser)
                                                .Select(s => s.CompanyProjectDataID.Value));
                _watchedCompanyPDIdsForUserIsEntity = new HashSet<int>((from s in aContext.CompanyProjectData
                                                                        where (s.CompanyID != null && lCompanyIsUserSearch.Contains(s.CompanyID.Value))
                                                                        select s.CompanyProjectDataID));
                _watchedUserCompanyPDIds.UnionWith(_watchedCompanyPDIdsForUserIsEntity);
                // Adds the company rows of user employee project-data, which is why this comes
                // after _watchedUserEmployeePDIds is final.
                _watchedUserCompanyPDIds.UnionWith((from s in aContext.EmployeeProjectData
                                                    where (_watchedUserEmployeePDIds.Contains(s.EmployeeProjectDataID))
                                                    select s.CompanyProjectDataID));

                _watchedTaskAttributeOptionIds = new HashSet<int>();
                // An attribute watch expands to all options of that attribute. It counts only for
                // task-item attributes that have no project or whose project is available. Each
                // watch runs its own query.
                foreach (TaskWatchItem lWatchItem in _watchItems.Where(s => s.WatchType == TaskWatchType.Attribute && s.TaskWatchItemIsAttributeAndTaskItem))
                {
                    List<AttributeOption> lOptions = aContext.AttributeOptions.Where(s => (s.AttributeID == lWatchItem.AttributeID.Value && s.Attribute.IsTaskItem && (!s.Attribute.ProjectID.HasValue || (s.Attribute.ProjectID.HasValue && _availableProjectIds.Contains(s.Attribute.ProjectID.Value))))).ToList();
                    if (lOptions.Any())
                    {
                        _watchedTaskAttributeOptionIds.UnionWith(lOptions.Select(s => s.AttributeOptionID));
                    }
                }
                // A single option watch adds just its own option, with the same task-item and
                // project checks made in memory through the Attribute navigation property.
                foreach (TaskWatchItem lWatchItem in _watchItems.Where(s => s.WatchType == TaskWatchType.AttributeOption && s.Attribute.IsTaskItem && (!s.Attribute.ProjectID.HasValue || (s.Attribute.ProjectID.HasValue && _availableProjectIds.Contains(s.Attribute.ProjectID.Value)))))
                {
                    _watchedTaskAttributeOptionIds.Add(lWatchItem.AttributeOptionID.Value);
                }


                _involvedIds = new HashSet<int>();

                // New copies, so later changes to the viable sets do not touch the watched sets.
                AllViableCompanyPds = new HashSet<int>(_watchedCompanyPDIds);
                AllViableCompanyPds.UnionWith(_watchedUserCompanyPDIds);
                AllViableEmployeePds = new HashSet<int>(_watchedEmployeePDIds);
                AllViableEmployeePds.UnionWith(_watchedUserEmployeePDIds);
                if (_showAllDueProjectItems)
                {
                    // importGuid holds the viable employee project-data IDs for the SQL, and
                    // projectGuid holds root report IDs in the non-CE path. Both groups of rows
                    // are deleted once this block has run.
                    Guid importGuid = Guid.NewGuid();
                    Guid projectGuid = Guid.NewGuid();
                    SearchValue.InsertData(importGuid, AllViableEmployeePds, aContext.Database.Connection);
                    string SQL = string.Empty;

                    // The SQL CE path writes the root-report lookup inline as repeated subqueries
                    // in one statement. The other path first stores the root report IDs as
                    // SearchValues rows, so its SELECT can refer to them by Guid.
                    if (aContext.Database.Connection is System.Data.SqlServerCe.SqlCeConnection)
                    {
                        SQL = @"SELECT InvolvedEntityID FROM InvolvedEntities 
                                LEFT JOIN ReportItems ON InvolvedEntities.ReportItemID = ReportItems.ReportItemID 
                                LEFT JOIN ReportItemStatus ON ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
                                LEFT JOIN Reports ON Reports.ReportId = ReportItems.ReportID
                                LEFT JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID 
                                LEFT JOIN Folders ON ReportCollections.FolderID = Folders.FolderID
                                WHERE ((ProjectID IN ({0}) AND REportItems.ReportID IN(SELECT ReportID FROM Reports LEFT JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID LEFT JOIN Folders ON ReportCollections.FolderID = Folders.FolderID WHERE Folders.ProjectID IN(SELECT ProjectID FROM EmployeeProjectDatas WHERE EmployeeProjectDataID IN(SELECT IntValue from SearchValues where Guid = '{1}')) AND Reports.IsRoot = 1 AND Reports.IsDeleted = 0)) OR (ReportItems.ReportID IN((SELECT ReportID FROM Reports WHERE (RootID IN(SELECT ReportID FROM Reports LEFT JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID LEFT JOIN Folders ON ReportCollections.FolderID = Folders.FolderID WHERE Folders.ProjectID IN(SELECT ProjectID FROM EmployeeProjectDatas WHERE EmployeeProjectDataID IN(SELECT IntValue from SearchValues where Guid = '{1}')) AND Reports.IsRoot = 1 AND Reports.IsDeleted = 0) OR ReportID IN(SELECT ReportID FROM Reports LEFT JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID LEFT JOIN Folders ON ReportCollections.FolderID = Folders.FolderID WHERE Folders.ProjectID IN(SELECT ProjectID FROM EmployeeProjectDatas WHERE EmployeeProjectDataID IN(SELECT IntValue from SearchValues where Guid = '{1}')) AND Reports.IsRoot = 1 AND Reports.IsDeleted = 0)) AND IsDeleted = 0 AND ReportID NOT IN(SELECT PredecessorID FROM Reports WHERE IsRoot = 0 AND IsDeleted = 0 AND (RootID IN(SELECT ReportID FROM Reports LEFT JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID LEFT JOIN Folders ON ReportCollections.FolderID = Folders.FolderID WHERE Folders.ProjectID IN(SELECT ProjectID FROM EmployeeProjectDatas WHERE EmployeeProjectDataID IN(SELECT IntValue from SearchValues where Guid = '{1}')) AND Reports.IsRoot = 1 AND Reports.IsDeleted = 0) OR ReportID IN(SELECT ReportID FROM Reports LEFT JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID LEFT JOIN Folders ON ReportCollections.FolderID = Folders.FolderID WHERE Folders.ProjectID IN(SELECT ProjectID FROM EmployeeProjectDatas WHERE EmployeeProjectDataID IN(SELECT IntValue from SearchValues where Guid = '{1}')) AND Reports.IsRoot = 1 AND Reports.IsDeleted = 0))))) AND EmployeeProjectDataID IN (SELECT IntValue from SearchValues where Guid = '{1}'))) 
                                  AND StatusType NOT IN({2})
                                  AND InvolvedEntities.IsDeleted = 0 AND ReportCollections.ProtocolType in ({3})";
                        // The format arguments are: {0}, the watched project IDs, or "0" when
                        // there are none so the IN list is never empty; {1}, importGuid; {2} and
                        // {3}, the status and protocol lists. lProjectSearch is enumerated twice
                        // here, once by Any and once by Join.
                        SQL = string.Format(SQL, lProjectSearch.Any()?string.Join(",", lProjectSearch): "0", importGuid.ToString(), string.Join(",", 4, 6), string.Join(",", 0, 2));
                    }
                    else
                    {
                        // In this string {0} is importGuid and {1} is projectGuid. It copies each
                        // live root report of the viable rows' projects into SearchValues under
                        // projectGuid.
                        SQL = "insert into SearchValues (IntValue, StringValue, [Guid], CreationDate) SELECT ReportID, '', '{1}', GETDATE() FROM Reports where ReportCollectionID in (select ReportCollectionID from ReportCollections where folderid in (select folderid from folders where Projectid in (SELECT ProjectID FROM EmployeeProjectDatas WHERE EmployeeProjectDataID IN (SELECT IntValue from SearchValues where Guid = '{0}')))) AND Reports.IsRoot = 1 AND Reports.IsDeleted = 0";
                        SQL = string.Format(SQL, importGuid.ToString(), projectGuid);
                        aContext.Database.ExecuteSqlCommand(SQL);

                        // Selects involved entities whose report is in the root set, either as the
                        // root or by its RootID, is not deleted, and is not the PredecessorID of a
                        // live non-root report in that set. The entity must either sit in a
                        // watched project or belong to a viable employee project-data row.
                        SQL = @"SELECT InvolvedEntityID FROM InvolvedEntities 
                                   LEFT JOIN ReportItems ON InvolvedEntities.ReportItemID = ReportItems.ReportItemID 
                                   LEFT JOIN ReportItemStatus ON ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
                                   LEFT JOIN Reports ON Reports.ReportId = ReportItems.ReportID
                                   LEFT JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID 
                                   LEFT JOIN Folders ON ReportCollections.FolderID = Folders.FolderID
                                   WHERE ((ProjectID IN ({0}) AND ReportItems.ReportID in ((SELECT ReportID from Reports WHERE (RootID IN(SELECT IntValue from SearchValues where Guid = '{4}') OR ReportID IN (SELECT IntValue from SearchValues where Guid = '{4}')) AND IsDeleted = 0 
                                                                                               AND ReportID NOT IN(SELECT PredecessorID FROM Reports WHERE IsRoot = 0 AND IsDeleted = 0 AND (RootID IN(SELECT IntValue from SearchValues where Guid = '{4}') OR ReportID IN(SELECT IntValue from SearchValues where Guid = '{4}'))))) 
                                   OR (ReportItems.ReportID in ((SELECT ReportID from Reports WHERE (RootID IN(SELECT IntValue from SearchValues where Guid = '{4}') or ReportID IN (SELECT IntValue from SearchValues where Guid = '{4}')) AND IsDeleted = 0 
                                                                                                   AND ReportID NOT IN(SELECT PredecessorID FROM Reports WHERE IsRoot = 0 AND IsDeleted = 0 AND (RootID IN(SELECT IntValue from SearchValues where Guid = '{4}') OR ReportID IN(SELECT IntValue from SearchValues where Guid = '{4}')))))) 
                                   AND EmployeeProjectDataID IN (SELECT IntValue from SearchValues where Guid = '{1}'))) 
                                     AND StatusType NOT IN({2})
                                     AND InvolvedEntities.IsDeleted = 0 AND ReportCollections.ProtocolType in ({3})";
                        // projectGuid fills {4}. The remaining arguments match the CE branch.
                        SQL = string.Format(SQL, lProjectSearch.Any()?string.Join(",", lProjectSearch): "0", importGuid.ToString(), string.Join(",", 4, 6), string.Join(",", 0, 2), projectGuid);
                    }
                    _involvedIds.UnionWith(aContext.Database.SqlQuery<int>(SQL));


                    // Adds involved entities not marked IsHistoryCompleted, of the single listed
                    // protocol type, found by watched project or viable employee project-data row,
                    // without the report-version limit used above.
                    SQL = string.Format(@"SELECT InvolvedEntityID FROM InvolvedEntities LEFT JOIN ReportItems ON InvolvedEntities.ReportItemID = ReportItems.ReportItemID 
                                                                    LEFT JOIN ReportItemStatus ON ReportItems.ItemStatusID = ReportItemStatus.ItemStatusID 
                                                                    LEFT JOIN Reports ON Reports.ReportId = ReportItems.ReportID
                                                                    LEFT JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID 
                                                                    LEFT JOIN Folders ON ReportCollections.FolderID = Folders.FolderID
                                   WHERE (ProjectID IN ({0}) OR (EmployeeProjectDataID IN (SELECT IntValue from SearchValues where Guid = '{1}'))) 
                                     AND StatusType NOT IN({2})
                                     AND IsHistoryCompleted=0 AND InvolvedEntities.IsDeleted = 0 AND ReportCollections.ProtocolType in ({3})", lProjectSearch.Any()?string.Join(",", lProjectSearch): "0", importGuid.ToString(), string.Join(",", 4, 6), string.Join(",", 1));
                    _involvedIds.UnionWith(aContext.Database.SqlQuery<int>(SQL));
                    
                    // Removes the temporary rows so they do not build up across fills.
                    SearchValue.DeleteData(importGuid, aContext.Database.Connection, null);
                    SearchValue.DeleteData(projectGuid, aContext.Database.Connection, null);
                }
                else
                {
                    _involvedIds = new HashSet<int>();
                }

                if (_showAllAttributeTasks)
                {
                    // Rebuilt from scratch on each fill. Attribute watches whose query finds no
                    // options add no key.
                    _attributesAndOptionsIds = new Dictionary<int, List<int>>();
                    foreach (TaskWatchItem lWatchItem in _watchItems.Where(s => s.WatchType == TaskWatchType.Attribute && s.TaskWatchItemIsAttributeAndReportItem))
                    {
                        List<AttributeOption> lOptions = aContext.AttributeOptions.Where(s => (s.AttributeID == lWatchItem.AttributeID.Value && s.Attribute.IsReportItem && (!s.Attribute.ProjectID.HasValue || (s.Attribute.ProjectID.HasValue && _availableProjectIds.Contains(s.Attribute.ProjectID.Value))))).ToList();
                        if (lOptions.Any())
                        {
                            // An attribute watch maps its attribute to every option of that
                            // report-item attribute inside the available projects.
                            _attributesAndOptionsIds.Add(lWatchItem.AttributeID.Value, lOptions.Select(s => s.AttributeOptionID).ToList());
                        }
                    }
                    // An option watch joins its attribute's existing list without duplicating it,
                    // or starts a one-element list. For example, key 7 with [1,2] and option 3
                    // becomes [1,2,3], and option 2 leaves it unchanged.
                    foreach (TaskWatchItem lWatchItem in _watchItems.Where(s => s.WatchType == TaskWatchType.AttributeOption && s.Attribute.IsReportItem && (!s.Attribute.ProjectID.HasValue || (s.Attribute.ProjectID.HasValue && _availableProjectIds.Contains(s.Attribute.ProjectID.Value)))))
                    {
                        if (_attributesAndOptionsIds.Keys.Contains(lWatchItem.AttributeID.Value))
                        {
                            if (!_attributesAndOptionsIds[lWatchItem.AttributeID.Value].Contains(lWatchItem.AttributeOptionID.Value))
                            {
                                _attributesAndOptionsIds[lWatchItem.AttributeID.Value].Add(lWatchItem.AttributeOptionID.Value);
                            }
                        }
                        else
                        {
                            _attributesAndOptionsIds.Add(lWatchItem.AttributeID.Value, new List<int>() { lWatchItem.AttributeOptionID.Value });
                        }
                    }

                }
                else
                {
                    _attributesAndOptionsIds = new Dictionary<int, List<int>>();
                }

                // Projects reached through any watched project-data row, plain or user.
                // WatchedProjectIdsByAddressess exposes them.
                _watchedProjectIdsByAddressess = new HashSet<int>((from s in aContext.EmployeeProjectData
                                                                   where (_watchedEmployeePDIds.Contains(s.EmployeeProjectDataID) || _watchedUserEmployeePDIds.Contains(s.EmployeeProjectDataID))
                                                                   select s.ProjectID));
                _watchedProjectIdsByAddressess.UnionWith((from s in aContext.CompanyProjectData
                                                          where (_watchedCompanyPDIds.Contains(s.CompanyProjectDataID) || _watchedUserCompanyPDIds.Contains(s.CompanyProjectDataID))
                                                          select s.ProjectID));
                // Reads the join tables that link users to task items and report items.
                // _watchedUserIds holds only the current user, so the IN list has one ID.
                string lGetIdsFromTableSQL = string.Format("SELECT TaskItem_TaskItemID FROM TaskItemUsers WHERE User_UserID IN ({0})", string.Join(",", _watchedUserIds));
                _markedAsReadTaskItems = new HashSet<int>(aContext.Database.SqlQuery<int>(lGetIdsFromTableSQL));
                lGetIdsFromTableSQL = string.Format("SELECT ReportItem_ReportItemID FROM ReportItemUsers WHERE User_UserID IN ({0})", string.Join(",", _watchedUserIds));
                _markedAsReadReportItems = new HashSet<int>(aContext.Database.SqlQuery<int>(lGetIdsFromTableSQL));
            }
            catch (Exception lEx)
            {
                aEnvironment.Log(ErrorLogLevel.Error, this, "Error while creating FilterData.", lEx);
            }

        }

        /// <summary>
        /// Flips the flag and refills with a short-lived context. The fill reads SearchValues rows
        /// that an earlier RefreshFiltersDatasource created; this method does not recreate them.
        /// </summary>
        public void ToggleShowAllDueProjects(CurrentUserEnvironment aEnvironment)
        {
            _showAllDueProjectItems = !_showAllDueProjectItems;
            using (Entities lContext = CurrentState.GetDefaultEntities(false))
            {
                FillFilterFromWatchItems(aEnvironment, lContext);
            }
        }
        /// <summary>
        /// Same pattern as ToggleShowAllDueProjects, for the report attribute dictionary.
        /// </summary>
        public void ToggleShowAttributeTasks(CurrentUserEnvironment aEnvironment)
        {
            _showAllAttributeTasks = !_showAllAttributeTasks;
            using (Entities lContext = CurrentState.GetDefaultEntities(false))
            {
                FillFilterFromWatchItems(aEnvironment, lContext);
            }
        }

        /// <summary>
        /// Hides a report item only when marked-as-read items are hidden and the item is in the
        /// read set. Any other item passes.
        /// </summary>
        public bool CheckForWatchItemFilterForReportItems(int aReportItemId)
        {
            bool lFilterHit = true;
            if (!ShowMarkedAsReadTasks && _markedAsReadReportItems.Contains(aReportItemId))
            {
                lFilterHit = false;
            }
            return lFilterHit;
        }
        /// <summary>
        /// Checks run in priority order and the first decisive one wins. A task created by the user
        /// passes even if it is marked as read. A read task is hidden next, when read items are
        /// hidden. After that come a watched project, the involved party's company and then
        /// employee project-data, and finally any watched attribute option.
        /// </summary>
        public bool CheckForWatchItemFilter(CurrentUserEnvironment aEnvironment, TaskItem aTaskItem, bool aShowUserCreated)
        {
            bool lFilterHit=false;
            try
            {
                if (aShowUserCreated && aTaskItem.CreatedByID.HasValue && _watchedUserIds.Contains(aTaskItem.CreatedByID.Value))
                {
                    lFilterHit = true;
                }
                else if (!this.ShowMarkedAsReadTasks && _markedAsReadTaskItems.Contains(aTaskItem.TaskItemID))
                {
                    lFilterHit = false;
                }
                else if (_watchedProjectIds.Contains(aTaskItem.ProjectID))
                {
                    lFilterHit = true;
                }
                else 
                {
                    InvolvedBase lInvolved = aTaskItem.TaskItemInvolved;
                    if (lInvolved != null)
                    {
                        if (lInvolved.CompanyProjectDataID.HasValue && (_watchedCompanyPDIds.Contains(lInvolved.CompanyProjectDataID.Value) || _watchedUserCompanyPDIds.Contains(lInvolved.CompanyProjectDataID.Value)))
                        {
                            lFilterHit = true;
                        }
                        else if (lInvolved.EmployeeProjectDataID.HasValue && (_watchedEmployeePDIds.Contains(lInvolved.EmployeeProjectDataID.Value) || _watchedUserEmployeePDIds.Contains(lInvolved.EmployeeProjectDataID.Value)))
                        {
                            lFilterHit = true;
                        }

                    }
                    // The loop does not stop at a hit; the result is true if any of the item's
                    // options is watched.
                    if (!lFilterHit && aTaskItem.TaskItemAttributeValues.Any())
                    {
                        foreach (TaskItemAttributeValue lAttributeValue in aTaskItem.TaskItemAttributeValues.Where(s => s.AttributeOptionID != null))
                        {
                            if (_watchedTaskAttributeOptionIds.Contains(lAttributeValue.AttributeOptionID.Value))
                            {
                                lFilterHit = true;
                            }
                        }
                    }
                }
            }
            catch (Exception lEx)
            {
                // The exception is logged, and the method returns whatever lFilterHit held when it
                // was thrown.
                aEnvironment.Log(ErrorLogLevel.Error, this, "Error Checking WatchItemFilter.", lEx);
            }
            return lFilterHit;
        }
        /// <summary>
        /// When the task has a positive ID and the read set is non-empty, only the task read set is
        /// checked. Otherwise the report read set is checked by the mapped entity's ID. Example:
        /// TaskItemID 0 with an InvolvedEntity mapping whose ReportItemID is 42 returns true if 42
        /// was marked.
        /// </summary>
        public bool CheckIfItemIsMarkedAsRead(TaskItem aTaskItem)
        {
            bool lMarkedAsRead = false;
            if (aTaskItem.TaskItemID > 0 && _markedAsReadTaskItems != null && _markedAsReadTaskItems.Any())
            {
                if (_markedAsReadTaskItems.Contains(aTaskItem.TaskItemID))
                {
                    lMarkedAsRead = true;
                }
            }
            else if (aTaskItem.AdditionalMappingEntity != null)
            {
                int lEntityId = 0;
                // The exact type comparison means a subclass of InvolvedEntity does not match, and
                // the check falls back to AdditionalMappingID.
                if (aTaskItem.AdditionalMappingEntity.GetType() == typeof(InvolvedEntity))
                {
                    lEntityId = ((InvolvedEntity)aTaskItem.AdditionalMappingEntity).ReportItemID;
                }
                else if (aTaskItem.AdditionalMappingID.HasValue)
                {
                    lEntityId = aTaskItem.AdditionalMappingID.Value;
                }

                // With neither an InvolvedEntity nor a mapping ID, lEntityId stays 0 and is looked
                // up as is.
                if (_markedAsReadReportItems.Contains(lEntityId))
                {
                    lMarkedAsRead = true;
                }
            }
            return lMarkedAsRead;
        }
        /// <summary>
        /// InvolvedEntity and ReportItem both write to the report read set. Other enum values are
        /// ignored. The sets exist only after a fill.
        /// </summary>
        public void AddIdToMarkedAsReadList(int aEntityId, TaskItemEntity aEntityType)
        {
            switch (aEntityType)
            {
                case TaskItemEntity.TaskItem:
                    _markedAsReadTaskItems.Add(aEntityId);
                    break;
                case TaskItemEntity.InvolvedEntity:
                    _markedAsReadReportItems.Add(aEntityId);
                    break;
                case TaskItemEntity.ReportItem:
                    _markedAsReadReportItems.Add(aEntityId);
                    break;
            }
        }
        /// <summary>
        /// Mirrors AddIdToMarkedAsReadList, so an ID added under one type can be removed under
        /// either report type.
        /// </summary>
        public void RemoveIdFromMarkedAsReadList(int aEntityId, TaskItemEntity aEntityType)
        {
            switch (aEntityType)
            {
                case TaskItemEntity.TaskItem:
                    _markedAsReadTaskItems.Remove(aEntityId);
                    break;
                case TaskItemEntity.InvolvedEntity:
                    _markedAsReadReportItems.Remove(aEntityId);
                    break;
                case TaskItemEntity.ReportItem:
                    _markedAsReadReportItems.Remove(aEntityId);
                    break;
            }
        }
        /// <summary>
        /// Tests only the user project-data sets, company first and then employee. An
        /// InvolvedEntity mapping is checked by its employee project-data ID. When the task has no
        /// involved party and no such mapping, the result is true. Errors are logged and give
        /// false.
        /// </summary>
        public bool CheckIfUserIsEntity(CurrentUserEnvironment aEnvironment, TaskItem aTaskItem)
        {
            bool lIsEntity = false;
            try
            {
                if (aTaskItem.TaskItemInvolved != null)
                {
                    InvolvedBase lInvolved = aTaskItem.TaskItemInvolved;
                    if (lInvolved.CompanyProjectDataID.HasValue && _watchedUserCompanyPDIds.Contains(lInvolved.CompanyProjectDataID.Value))
                    {
                        lIsEntity = true;
                    }
                    else if (lInvolved.EmployeeProjectDataID.HasValue && _watchedUserEmployeePDIds.Contains(lInvolved.EmployeeProjectDataID.Value))
                    {
                        lIsEntity = true;
                    }
                }
                else if (aTaskItem.AdditionalMappingID.HasValue && aTaskItem.AdditionalMappingEntity != null && aTaskItem.AdditionalMappingEntity.GetType() == typeof(InvolvedEntity) && ((InvolvedEntity)aTaskItem.AdditionalMappingEntity).EmployeeProjectDataID.HasValue)
                {
                    if (_watchedUserEmployeePDIds.Contains(((InvolvedEntity)aTaskItem.AdditionalMappingEntity).EmployeeProjectDataID.Value))
                    {
                        lIsEntity = true;
                    }
                }
                else
                {
                    lIsEntity = true;
                }
            }
            catch (Exception lEx)
            {
                aEnvironment.Log(ErrorLogLevel.Error, this, "Error while Checking if UserIsEntity FilterData.", lEx);
            }
            return lIsEntity;
        }
        /// <summary>
        /// Unlike CheckIfUserIsEntity, this tests the plain watched sets, choosing the company or
        /// the employee set by the flag.
        /// </summary>
        public bool CheckIfUserIsEntityByEntityProjectDataID(CurrentUserEnvironment aEnvironment, int aEntityProjectDataId, bool aEntityIsCompanyProjectData)
        {
            bool lIsEntity = false;
            try
            {
                if (aEntityIsCompanyProjectData && _watchedCompanyPDIds.Contains(aEntityProjectDataId))
                {
                    lIsEntity = true;
                }
                else if (!aEntityIsCompanyProjectData && _watchedEmployeePDIds.Contains(aEntityProjectDataId))
                {
                    lIsEntity = true;
                }
            }
            catch (Exception lEx)
            {
                aEnvironment.Log(ErrorLogLevel.Error, this, "Error while Checking if UserIsEntity by ProjectDataID FilterData.", lEx);
            }
            return lIsEntity;
        }
        /// <summary>
        /// Looks the ID up in the central company or central employee set chosen by the flag.
        /// Watched employees' companies are included in the company set.
        /// </summary>
        public bool CheckIfUserIsCentralEntityByEntityID(CurrentUserEnvironment aEnvironment, int aEntityId, bool aEntityIsCompany)
        {
            bool lIsCentralEntity = false;
            try
            {
                if (aEntityIsCompany && _watchedCentralCompanyIds.Contains(aEntityId))
                {
                    lIsCentralEntity = true;
                }
                else if (!aEntityIsCompany && _watchedCentralEmployeeIds.Contains(aEntityId))
                {
                    lIsCentralEntity = true;
                }
            }
            catch (Exception lEx)
            {
                aEnvironment.Log(ErrorLogLevel.Error, this, "Error while Checking if UserIsEntity by CentralID FilterData.", lEx);
            }
            return lIsCentralEntity;
        }
        /// <summary>
        /// Runs the synchronous method on the thread pool. It opens its own context, so no context
        /// is shared with the caller.
        /// </summary>
        public async Task<bool> AdjustEntityFilterAsync(CurrentUserEnvironment aEnvironment, int aEntityID, TaskWatchType aType, bool aEntityIsUser, bool aDeleteEntity,List<TaskWatchItem> aWatchItems)
        {
            return await Task.Run(() => AdjustEntityFilter(aEnvironment,aEntityID,aType, aEntityIsUser, aDeleteEntity, aWatchItems));
        }

        /// <summary>
        /// Replaces _watchItems first. Employee and Company changes recreate all SearchValues rows,
        /// because they feed several derived groups. CompanyProjectData and Project changes add or
        /// delete one row in the matching group and save. Every path then refills. It returns false
        /// only when an exception reaches this catch, since the fill swallows its own errors.
        /// </summary>
        public bool AdjustEntityFilter(CurrentUserEnvironment aEnvironment, int aEntityID, TaskWatchType aType, bool aEntityIsUser, bool aDeleteEntity, List<TaskWatchItem> aWatchItems)
        {
            var lResult = true;
            bool lRefreshAll = false;
            _watchItems = aWatchItems;

            try
            {
                Guid lGuid = new Guid();
                switch (aType)
                {
                    case TaskWatchType.Employee:
                        lRefreshAll = true;
                        break;
                    case TaskWatchType.Company:
                        lRefreshAll = true;
                        break;
                    case TaskWatchType.CompanyProjectData:
                        // A user-flagged company project-data row belongs to the user group, so
                        // the matching Guid is picked here.
                        if (aEntityIsUser)
                        {
                            lGuid = this._companyPDIsUserIdGuid;
                        }
                        else
                        {
                            lGuid = this._companyPDIdGuid;
                        }
                        break;
                    case TaskWatchType.Project:
                        lGuid = this._projectIdGuid;
                        break;
                }
                using (Entities lContext = CurrentState.GetDefaultEntities(false))
                {
                    if (lRefreshAll)
                    {
                        ClearSearchValues(aEnvironment, lContext);
                        CreateSearchValues(aEnvironment, lContext);
                    }
                    else
                    {
                        if (aDeleteEntity)
                        {
                            // Deletes only the first matching row. If no row exists, nothing is
                            // deleted and SaveChanges has nothing to write.
                            var lSearchValue = lContext.SearchValues.FirstOrDefault(s => s.Guid == lGuid && s.IntValue==aEntityID);
                            if (lSearchValue != null)
                            {
                                lContext.Entry(lSearchValue).State = EntityState.Deleted;
                            }
                        }
                        else
                        {
                            lContext.SearchValues.Add(new SearchValue()
                            {
                                CreationDate = DateTime.Now,
                                IntValue = aEntityID,
                                Guid = lGuid,
                                StringValue = string.Empty
                            });
                        }
                        lContext.SaveChanges();
                    }
                    // Runs on the same context, after SaveChanges, so the fill reads the edited
                    // rows.
                    FillFilterFromWatchItems(aEnvironment, lContext);
                }
            }
            catch (Exception lException)
            {
                aEnvironment.Log(ErrorLogLevel.Error, this, "Error while refreshing FilterEntities.", lException);
                lResult = false;
            }
            return lResult;
        }
        /// <summary>
        /// The option IDs arrive as strings and are compared through ToString. Attribute watches
        /// give their full names, joined by " | " and ending in a newline. If any option watch also
        /// matches, the result is overwritten with "(short) - option | option". It returns null
        /// when neither kind matches.
        /// </summary>
        public string GetNameOfAttributeAndOptionId(Entities aContext, List<string> aAttributeOptionsId)
        {
            string lResult = null;

            List<AttributeOption> lOptions = aContext.AttributeOptions.Where(s => aAttributeOptionsId.Contains(s.AttributeOptionID.ToString())).ToList();
            // The s.Attribute != null test sits inside Any only; the loop below reads
            // lWatchItem.Attribute on every matching attribute watch.
            if (_watchItems.Any(s => (s.WatchType == TaskWatchType.Attribute) && lOptions.Select(o => o.AttributeID).Contains(s.AttributeID.Value) && s.Attribute != null))
            {
                List<string> attributeNames = new List<string>();
                foreach (TaskWatchItem lWatchItem in _watchItems.Where(s => s.WatchType == TaskWatchType.Attribute && lOptions.Select(o => o.AttributeID).Contains(s.AttributeID.Value)))
                {
                    attributeNames.Add(lWatchItem.Attribute.AttributeComplete);
                }
                lResult = string.Format("{0}\n", string.Join(" | ", attributeNames));
            }
            if (_watchItems.Any(s => (s.WatchType == TaskWatchType.AttributeOption) && aAttributeOptionsId.Contains(s.AttributeOptionID.Value.ToString()) && s.AttributeOption != null))
            {
                // The abbreviation comes from the first matching option watch only, so options
                // under different attributes share one prefix.
                string lAttributeAbbrev = _watchItems.FirstOrDefault(s => (s.WatchType == TaskWatchType.AttributeOption) && aAttributeOptionsId.Contains(s.AttributeOptionID.Value.ToString())).Attribute.AttributeShort;
                List<string> lOptionsLong = new List<string>(); ;
                foreach (TaskWatchItem lWatchItem in _watchItems.Where(s => (s.WatchType == TaskWatchType.AttributeOption) && aAttributeOptionsId.Contains(s.AttributeOptionID.Value.ToString())))
                {
                    lOptionsLong.Add(lWatchItem.AttributeOption.AttributeOptionLong);
                }
                lResult = string.Format("({0}) - {1}", lAttributeAbbrev, string.Join(" | ", lOptionsLong));
            }
            return lResult;
        }

        /// <summary>
        /// Clears the collections, then suppresses finalization, since the work is already done.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The disposing flag is not read, so the same clearing runs from Dispose and from the
        /// finalizer. Only in-memory collections are emptied; SearchValues rows in the database are
        /// left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (_watchedUserIds != null)
            {
                _watchedUserIds.Clear();
            }
            if (_watchedProjectIds != null)
            {
                _watchedProjectIds.Clear();
            }
            if (_watchedProjectIdsByAddressess != null)
            {
                _watchedProjectIdsByAddressess.Clear();
            }
            if (_watchedCentralCompanyIds != null)
            {
                _watchedCentralCompanyIds.Clear();
            }
            if (_watchedCentralEmployeeIds != null)
            {
                _watchedCentralEmployeeIds.Clear();
            }
            if (_watchedEmployeePDIds != null)
            {
                _watchedEmployeePDIds.Clear();
            }
            if (_watchedCompanyPDIds != null)
            {
                _watchedCompanyPDIds.Clear();
            }
            if (_watchedUserCompanyPDIds != null)
            {
                _watchedUserCompanyPDIds.Clear();
            }
            if (_watchedUserEmployeePDIds != null)
            {
                _watchedUserEmployeePDIds.Clear();
            }
            if (_markedAsReadTaskItems != null)
            {
                _markedAsReadTaskItems.Clear();
            }
            if (_markedAsReadReportItems != null)
            {
                _markedAsReadReportItems.Clear();
            }
            if (_watchedTaskAttributeOptionIds != null)
            {
                _watchedTaskAttributeOptionIds.Clear();
            }
            if (_involvedIds != null)
            {
                _involvedIds.Clear();
            }
            if (_attributesAndOptionsIds != null)
            {
                _attributesAndOptionsIds.Clear();
            }
            if (AllViableEmployeePds != null)
            {
                AllViableEmployeePds.Clear();
            }
            if (AllViableCompanyPds != null)
            {
                AllViableCompanyPds.Clear();
            }
            if (_availableInvolved != null)
            {
                _availableInvolved.Clear();
            }
            // The references are dropped rather than cleared, because both lists came from callers
            // and clearing them would empty the callers' lists.
            _watchItems = null;
            _availableProjectIds = null;
            _disposed = true;
        }
        /// <summary>
        /// Runs the same clearing path if Dispose was never called.
        /// </summary>
        ~TaskSchedulerFilter()
        {
            Dispose(false);
        }
    }
}
