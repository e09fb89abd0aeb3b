/*
 * Builds the in-memory task list for a scheduler view. It loads stored task items by project,
 * company and employee ids, fills in their related data, and then adds tasks that exist only in
 * memory: some are made from involved-entity rows and some from report-item attribute values. The
 * public loader runs in fixed phases. Each phase splits its id list into chunks of at most 1000
 * and starts one background worker per chunk in an array of task slots; when every slot is filled
 * it waits for the whole batch before reusing them. Workers open their own database context and
 * add results to shared concurrent bags, and the loader removes duplicates at the end. Two smaller
 * helpers produce the next three-digit image code and a document object read from a file on disk.
 */
using DevExpress.XtraEditors.Repository;
using Newtonsoft.Json;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using SqlConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Holds no instance or static state of its own; the only members shared by all methods are the
    /// two constants, the chunk size and the SQL text for historic content.
    /// </summary>
    public static class TaskItemStaticMethods
    {
        /// <summary>
        /// Upper bound on the ids sent in one database query. Chunk counts come from Ceiling(count
        /// / 1000.0), so 2500 ids give 3 chunks of 1000, 1000 and 500, and zero ids give no chunks
        /// at all.
        /// </summary>
        private const int _chunkSize = 1000;


        #region Methods for new TaskItem and Image

        /// <summary>
        /// Takes the highest Code among non-deleted images, parses it as an integer, adds one and
        /// pads it to three digits. For live codes "001" and "007", Max returns "007", which parses
        /// to 7 and becomes "008". Max compares strings, so it matches numeric order only while all
        /// codes have the same zero-padded width. Deleted images are ignored both when testing for
        /// any image and when taking the maximum.
        /// </summary>
        public static string GetNextTaskItemImageCode(IEnumerable<ImageBase> aImageList)
        {
            string lRetVal = string.Empty;
            try
            {
                // Starting value for an empty list, or one where every image is deleted: it skips
                // the parse and is formatted straight to "001".
                int lCount = 1;
                if (aImageList.Any(s => !s.IsDeleted))
                {
                    // TryParse writes 0 when the maximum code is not numeric, so after the
                    // increment that case also yields "001" instead of failing.
                    _ = int.TryParse(aImageList.Where(s => !s.IsDeleted).Max(s => s.Code), out lCount);
                    lCount++;
                }
                // "D3" pads to at least three digits: 8 becomes "008", while 1000 stays "1000".
                lRetVal = lCount.ToString("D3");
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Fatal level and swallowed; the caller then gets the
                // empty string set above, not a code.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(GetNextTaskItemImageCode) + "()", "Can't create new Code", ex);
            }
            return lRetVal;
        }

        /// <summary>
        /// Returns null for a null or whitespace path. Otherwise it builds a task-item document
        /// whose binary content is the whole file read into memory. If the file does not exist, it
        /// still returns a document, with no content, no file time and size 0. The reads of size,
        /// bytes and time come before the try block, so an I/O error there reaches the caller.
        /// Errors while building the object are logged and produce null.
        /// </summary>
        public static TaskItemDocument ImportTaskItemDocumentFromFile(string aFilePath, IEnumerable<DocumentBase> aDocumentList)
        {
            if (!string.IsNullOrWhiteSpace(aFilePath))
            {
                byte[] lImage = null;
                long lFileSize = 0;
                // Defaults to the current time, but it is only copied into the document when the
                // file's bytes were read, so it matters only for existing files.
                DateTime lDateTime = DateTime.Now;
                if (System.IO.File.Exists(aFilePath))
                {
                    lFileSize = SystemTools.GetFileSize(aFilePath);
                    lImage = System.IO.File.ReadAllBytes(aFilePath);
                    lDateTime = System.IO.File.GetLastWriteTime(aFilePath);
                }
                try
                {
                    TaskItemDocument lReturn = new TaskItemDocument();
                    lReturn.BinaryDocument = new BinaryDocument();
                    lReturn.DocumentType = DocumentType.TaskItem;
                    lReturn.DocumentFullPath = aFilePath;
                    // The bytes are null only when the file was missing. In that case
                    // FileDateTime, the original document bytes and the creation stamp all keep
                    // their defaults.
                    if (lImage != null)
                    {
                        lReturn.FileDateTime = lDateTime;
                        lReturn.BinaryDocument.OriginalDocument = lImage;
                        lReturn.BinaryDocument.CreationDate = DateTime.Now;
                        // Reads the id of the current user. If no current user is available this
                        // throws, which lands in the catch below and makes the method return null.
                        lReturn.BinaryDocument.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                    }
                    int lCount = 1;
                    if (aDocumentList.Any(s => !s.IsDeleted))
                    {
                        _ = int.TryParse(aDocumentList.Max(s => s.Code), out lCount);
                        lCount++;
                    }
                    // The document is marked as stored in the database whether or not any bytes
                    // were read.
                    lReturn.StoredInDatabase = true;
                    lReturn.DocumentFullPath = aFilePath;
                    lReturn.DocumentNameCustomized = lReturn.DocumentNameWithExtension;
                    // Holds 0 when the file was missing, because the size is only read for an
                    // existing file.
                    lReturn.DocumentFileSize = lFileSize;
                    return lReturn;
                }
                catch (Exception ex)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(ImportTaskItemDocumentFromFile) + "()", "Can't read or access file: " + aFilePath, ex);
                }
            }
            return null;
        }
        #endregion

        #region Methods to Load TaskItems ( Todos )

        /// <summary>
        /// Method to get all Todo information from Database
        /// </summary>
        /// <returns>List of type TaskItem</returns>
        public static async Task<List<TaskItem>> CreateTaskItemDataSourceByFilter(CurrentUserEnvironment aEnvironment, TaskSchedulerFilter aFilter, List<int> aAvailableProjectIds, TaskItemResources aResources,
            SchedulerReminderSet aReminderSet, Entities aContext, Func<WaitFormCockpitSteps, int?, bool> aSetWaitFormTitle = null, SqlConnectionStringBuilder aPortalDbConnection = null, Func<SqlConnectionStringBuilder, Entities> aPortalGetEntities = null)
        {
            // Shared result bag. Workers in the stored-task and attribute phases add to it in
            // parallel, and workers in the involved-entity phase do too; ConcurrentBag allows
            // those concurrent Add calls without locking. It may hold the same task more than
            // once, which the comparer-based Distinct at the end collapses.
            ConcurrentBag<TaskItem> lTaskList = new();
            // Drives the chunk loop as a small state machine: Projects, then Companies, then
            // Employees, then None, which ends the loop.
            TaskLoadType lType;
            DateTime lEarliestDate;
            // Index into the chunk list of the current phase. It counts dispatched chunks and is
            // reset to 0 on every phase change.
            int lChunkCount = 0;
            // Reused for each id list as the number of chunks that list splits into; it is not a
            // bag capacity for any of the bags.
            int lBagCapacity = 0;
            TaskItemStatus lCompletedStatus;
            Task[] lTasks = null;
            try
            {
                DateTime lStart = DateTime.Now;
                // Cut-off for every date filter in this load: the current time minus
                // TimeFrameInMonths months, truncated to midnight. A run at 14:30 with a time
                // frame of 3 gives midnight on the same day of the month three months earlier.
                lEarliestDate = lStart.AddMonths(aFilter.TimeFrameInMonths * -1);
                lEarliestDate = lEarliestDate.Date;
                //First we get TaskItems from db for Projects, Companies and Employees
                List<int> lAvailableProjectIds = new();
                // A null or empty project list leaves the local copy empty, so the project phase
                // produces no chunks and the loop moves straight on to companies.
                if (aAvailableProjectIds != null && aAvailableProjectIds.Any())
                {
                    lAvailableProjectIds = aAvailableProjectIds.ToList();
                }
                // Looked up by name. When LoadCompletedTasks is false, the workers read this
                // status's id, so the resources must contain a status named "StatusCompleted" in
                // that case.
                lCompletedStatus = aResources.Status.FirstOrDefault(s => s.Name == "StatusCompleted");
                if (aSetWaitFormTitle != null)
                {
                    // The progress callback gets a number when a phase starts and null for each
                    // unit of work after that. The callback is optional throughout, and every call
                    // is guarded by a null check.
                    _ = aSetWaitFormTitle(WaitFormCockpitSteps.GatheringTasks, 2);
                }
                lType = TaskLoadType.Projects;
                // Chunk count for the project ids: 0 ids give 0 chunks, 1000 ids give 1, and 1001
                // ids give 2.
                lBagCapacity = (int)Math.Ceiling(lAvailableProjectIds.Count / (double)_chunkSize);
                List<List<int>> lProjectIdChunks = new();

                if (lAvailableProjectIds.Any())
                {
                    for (int i = 0; i < lBagCapacity; i++)
                    {
                        // Skip and Take slice the list in its input order. Chunk i covers
                        // positions i*1000 to i*1000+999, and the last chunk can be shorter.
                        List<int> lInsert = lAvailableProjectIds.Skip(i * _chunkSize).Take(_chunkSize).ToList();
                        lProjectIdChunks.Add(lInsert);
                    }
                }

                lBagCapacity = (int)Math.Ceiling(aFilter.WatchedEmployeePDIdsForUserIsEntity.Count / (double)_chunkSize);
                List<List<int>> lEmployeeIdChunks = new();
                if (aFilter.WatchedEmployeePDIdsForUserIsEntity.Any())
                {
                    for (int i = 0; i < lBagCapacity; i++)
                    {
                        // Employee ids are sorted before slicing, so each chunk holds a contiguous
                        // range of ids. Project and company ids keep the order in which they were
                        // given.
                        List<int> lInsert = aFilter.WatchedEmployeePDIdsForUserIsEntity.OrderBy(s => s).Skip(i * _chunkSize).Take(_chunkSize).ToList();
                        lEmployeeIdChunks.Add(lInsert);
                    }
                }

                lBagCapacity = (int)Math.Ceiling(aFilter.WatchedCompanyPDIdsForUserIsEntity.Count / (double)_chunkSize);
                List<List<int>> lCompanyIdChunks = new();
                if (aFilter.WatchedCompanyPDIdsForUserIsEntity.Any())
                {
                    for (int i = 0; i < lBagCapacity; i++)
                    {
                        List<int> lInsert = aFilter.WatchedCompanyPDIdsForUserIsEntity.Skip(i * _chunkSize).Take(_chunkSize).ToList();
                        lCompanyIdChunks.Add(lInsert);
                    }
                }

                // One slot per available thread, which caps how many chunk workers run at once.
                // Slots are filled left to right and the whole array is awaited before any slot is
                // reused.
                lTasks = new Task[ThreadingTools.AvailableThreadCount];
                try
                {
                    // Ids of stored tasks already loaded by an earlier phase. Each worker's query
                    // excludes them, so the company and employee phases do not fetch tasks the
                    // project phase already returned. It is empty during the project phase.
                    ConcurrentBag<int> lReferenceIds = new ConcurrentBag<int>();
                    // Each pass of the outer loop fills up to one batch of slots with one chunk
                    // each, then waits for the whole batch. The loop ends once the employee phase
                    // runs out of chunks and sets the type to None.
                    while (lType != TaskLoadType.None)
                    {
                        for (int j = 0; j < lTasks.Length; j++)
                        {
                            // A fresh list is declared per slot, so each worker's closure captures
                            // its own chunk and not one shared variable.
                            List<int> lIdChunk = new List<int>();
                            if (lType == TaskLoadType.None)
                            {
                                lType = TaskLoadType.Projects;
                            }

                            // The three phase checks are separate ifs, not an else-if chain. When
                            // the projects run out, the same slot falls through into the company
                            // check and takes the first company chunk; with no company chunks it
                            // falls through again to employees. Before switching, the loop waits
                            // for the running project workers so the bag holds all project results
                            // when the exclusion ids are copied from it.
                            if (lType == TaskLoadType.Projects)
                            {
                                //Projects
                                if (lProjectIdChunks.Count == lChunkCount)
                                {
                                    await AwaitTasks(aPortalGetEntities, lTasks);
                                    lChunkCount = 0;
                                    lType = TaskLoadType.Companies;
                                    if (lTaskList.Any(s => s.TaskItemID > 0))
                                    {
                                        // The exclusion set is replaced with a fresh snapshot of
                                        // every loaded task id above zero. The workers have
                                        // already been awaited, so no running worker sees the
                                        // swap.
                                        lReferenceIds = new ConcurrentBag<int>(lTaskList.Where(s => s.TaskItemID > 0).Select(s => s.TaskItemID));
                                    }
                                }
                                else
                                {
                                    lIdChunk = lProjectIdChunks[lChunkCount];
                                }
                            }
                            // Works like the project step: once every company chunk has been
                            // dispatched, it waits, switches to employees and refreshes the
                            // exclusion ids. Otherwise it takes the next company chunk for this
                            // slot.
                            if (lType == TaskLoadType.Companies)
                            {
                                //Companies
                                if (lCompanyIdChunks.Count == lChunkCount)
                                {
                                    await AwaitTasks(aPortalGetEntities, lTasks);
                                    lChunkCount = 0;
                                    lType = TaskLoadType.Employees;
                                    if (lTaskList.Any(s => s.TaskItemID > 0))
                                    {
                                        lReferenceIds = new ConcurrentBag<int>(lTaskList.Where(s => s.TaskItemID > 0).Select(s => s.TaskItemID));
                                    }
                                }
                                else
                                {
                                    lIdChunk = lCompanyIdChunks[lChunkCount];
                                }
                            }
                            // Employees are the last phase. When their chunks run out, the type
                            // becomes None and the inner loop breaks, leaving any later slots
                            // holding tasks from the previous batch. Those tasks are already
                            // finished, so awaiting them again returns at once.
                            if (lType == TaskLoadType.Employees)
                            {
                                //Employees
                                if (lEmployeeIdChunks.Count == lChunkCount)
                                {
                                    lType = TaskLoadType.None;
                                    break;
                                }
                                lIdChunk = lEmployeeIdChunks[lChunkCount];
                            }
                            // Copies the phase into a local before building the closure. lType can
                            // change on the next slot, and the worker must query with the type
                            // that was current when it was dispatched.
                            TaskLoadType lLoadType = lType;
                            lTasks[j] = Task.Run(() =>
                            {
                                // When completed tasks are wanted, 0 is passed as the status to
                                // exclude, so the worker's filter against TaskItemStatusID is
                                // relaxed to excluding 0 instead of the completed status.
                                HandleTaskLoadingByType(aEnvironment, (int)lLoadType, lIdChunk, lEarliestDate, aFilter.LoadCompletedTasks ? 0 : lCompletedStatus.TaskItemStatusID, lTaskList, lReferenceIds, aPortalDbConnection, aPortalGetEntities);
                            });
                            // Advances once per dispatched slot. Because the index is shared
                            // across slots, a batch of 4 slots consumes chunks 0 to 3 of the
                            // current phase.
                            _ = lChunkCount++;
                        }
                        // Waits for the batch just dispatched. Nothing reads the result bag until
                        // all of its workers have finished.
                        await AwaitTasks(aPortalGetEntities, lTasks);
                    }
                    // A final wait over the same array; every non-null slot has already been
                    // awaited at this point, so it completes immediately.
                    if (lTasks != null && lTasks.Any(s => s != null))
                    {
                        await AwaitTasks(aPortalGetEntities, lTasks);
                    }
                }
                catch
                {
                    // Logs without the exception object and rethrows, so the original exception
                    // still reaches the caller.
                    aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(CreateTaskItemDataSourceByFilter), "Error while getting TaskItemChunks Async.", null);
                    throw;
                }
                finally
                {
                    #region Cleanup
                    // Only tasks that have completed are disposed; a slot still running when an
                    // exception escapes is left as it is.
                    if (lTasks != null)
                    {
                        if (lTasks.Any(s => s != null))
                        {
                            foreach (Task item in lTasks.Where(s => s != null && s.IsCompleted))
                            {
                                item.Dispose();
                            }
                        }
                    }
                    #endregion Cleanup
                }
                if (aSetWaitFormTitle != null)
                {
                    _ = aSetWaitFormTitle(WaitFormCockpitSteps.GatheringTasks, null);
                }
                if (aFilter != null)
                {
                    if (aSetWaitFormTitle != null)
                    {
                        // Starts the enrichment step with the number of loaded tasks plus one as
                        // its count.
                        _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingTasks, lTaskList.Count +1);
                    }
                    // A fresh slot array for enrichment, so none of the stored-task workers are
                    // awaited again.
                    lTasks = new Task[ThreadingTools.AvailableThreadCount];
                    try
                    {
                        int j = 0;
                        // Only tasks with at least one non-deleted involved entry are enriched.
                        // The bag is enumerated while this phase's workers change the task objects
                        // but add nothing to the bag. Slots are used in rotation: with 4 slots,
                        // items go to slots 0 to 3, the batch is awaited, and the index restarts
                        // at 0.
                        foreach (TaskItem lTaskItem in lTaskList.Where(s => s.TaskItemInvolvedEntities.Any(t => !t.IsDeleted)))
                        {
                            if (aSetWaitFormTitle != null)
                            {
                                _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingTasks, null);
                            }

                            // lTaskItem is the foreach variable, which C# gives a fresh binding on
                            // every iteration, so each worker enriches its own item.
                            lTasks[j] = Task.Run(() =>
                            {
                                LoadTaskItemData(aEnvironment, aFilter, aReminderSet, lTaskItem, aPortalDbConnection, aPortalGetEntities);
                            });
                            // After the last slot is filled, the batch is awaited and the slot
                            // index goes back to 0; otherwise the index simply advances.
                            if (lTasks != null && lTasks.Any(s => s != null) && j >= lTasks.Length - 1)
                            {
                                await AwaitTasks(aPortalGetEntities, lTasks);
                                j = 0;
                            }
                            else
                            {
                                j++;
                            }
                        }
                        // Waits for a final partial batch. Slots left over from an earlier full
                        // batch are already finished and return at once.
                        await AwaitTasks(aPortalGetEntities, lTasks);
                    }
                    catch
                    {
                        aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(CreateTaskItemDataSourceByFilter), "Error while Loading TaskData Async.", null);
                        throw;
                    }
                    finally
                    {
                        #region Cleanup
                        if (lTasks != null)
                        {
                            if (lTasks.Any(s => s != null))
                            {
                                foreach (Task item in lTasks.Where(s => s != null && s.IsCompleted))
                                {
                                    item.Dispose();
                                }
                            }
                        }
                        #endregion Cleanup
                    }

                    // The three priorities are looked up by name once and passed to every
                    // involved-entity worker, and the normal one to every attribute worker. Those
                    // workers read their ids, so the names must exist in the resources.
                    TaskItemPriority lPriorityNormal = aResources.Priorities.FirstOrDefault(s => s.Name == "PriorityNormal");
                    TaskItemPriority lPriorityHigh = aResources.Priorities.FirstOrDefault(s => s.Name == "PriorityHigh");
                    TaskItemPriority lPriorityImmediate = aResources.Priorities.FirstOrDefault(s => s.Name == "PriorityImmediate");
                    // The involved-entity phase runs only when the filter lists involved ids.
                    // Otherwise AvailableInvolved becomes an empty list and no tasks are created
                    // from involved rows.
                    if (aFilter.InvolvedEntityIds != null && aFilter.InvolvedEntityIds.Any())
                    {
                        if (aSetWaitFormTitle != null)
                        {
                            _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingItems, 2);
                        }
                        lTasks = new Task[ThreadingTools.AvailableThreadCount];
                        try
                        {
                            // Chunks the involved ids in their given order, using the same Ceiling
                            // rule as the other phases.
                            lBagCapacity = (int)Math.Ceiling(aFilter.InvolvedEntityIds.Count() / (double)_chunkSize);
                            List<List<int>> lIdChunks = new();
                            if (aFilter.InvolvedEntityIds.Any())
                            {
                                for (int i = 0; i < lBagCapacity; i++)
                                {
                                    List<int> lInsert = aFilter.InvolvedEntityIds.Skip(i * _chunkSize).Take(_chunkSize).ToList();
                                    lIdChunks.Add(lInsert);
                                }
                            }
                            // Collects the involved rows that pass the date and status filter, one
                            // chunk per worker.
                            ConcurrentBag<InvolvedEntity> lInvolvedBag = new();
                            int lTaskNumb1 = 0;
                            foreach (List<int> lIdChunk in lIdChunks)
                            {
                                if (aSetWaitFormTitle != null)
                                {
                                    _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingItems, null);
                                }

                                lTasks[lTaskNumb1] = Task.Run(() =>
                                {
                                    // Each worker keeps only rows dated on or after the cut-off
                                    // whose report item is neither canceled nor completed.
                                    LoadInitialInvolved(aEnvironment, lIdChunk, lEarliestDate, lInvolvedBag, aPortalDbConnection, aPortalGetEntities);
                                });
                                if (lTasks != null && lTasks.Any(s => s != null) && lTaskNumb1 >= lTasks.Length - 1)
                                {
                                    await AwaitTasks(aPortalGetEntities, lTasks);
                                    lTaskNumb1 = 0;
                                }
                                else
                                {
                                    lTaskNumb1++;
                                }
                            }
                            await AwaitTasks(aPortalGetEntities, lTasks);
                            // AvailableInvolved is replaced with the filtered rows. From here on
                            // it is the working list that the rights step trims.
                            aFilter.AvailableInvolved = lInvolvedBag.ToList();
                        }
                        catch
                        {
                            aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(CreateTaskItemDataSourceByFilter), "Error while Loading First set TaskInvolved Async.", null);
                            throw;
                        }
                        finally
                        {
                            #region Cleanup
                            if (lTasks != null)
                            {
                                if (lTasks.Any(s => s != null))
                                {
                                    foreach (Task item in lTasks.Where(s => s != null && s.IsCompleted))
                                    {
                                        item.Dispose();
                                    }
                                }
                            }
                            #endregion Cleanup
                        }

                        if (aSetWaitFormTitle != null)
                        {
                            _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingItems, null);
                        }
                        if (aFilter.AvailableInvolved.Any())
                        {
                            // Distinct report collection ids taken from the loaded rows. This
                            // relies on ReportItem.Report having been included by the initial
                            // load; the rights check then runs once per collection, not once per
                            // row.
                            HashSet<int> lReportCollectionIds = new HashSet<int>(aFilter.AvailableInvolved.Select(s => s.ReportItem.Report.ReportCollectionID).Distinct());
                            if (aSetWaitFormTitle != null)
                            {
                                _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingItems, lReportCollectionIds.Count + 1);
                            }
                            foreach (int lReportCollectionId in lReportCollectionIds)
                            {
                                if (aSetWaitFormTitle != null)
                                {
                                    _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingItems, null);
                                }

                                // Runs on the caller's context, one no-tracking query per
                                // collection. Folder is included so the project id can be read.
                                ReportCollection lCollection = aContext.ReportCollections.AsNoTracking().Include(s => s.Folder).FirstOrDefault(s => s.ReportCollectionID == lReportCollectionId);
                                int lProjectId = 0;
                                // A missing collection or folder leaves the project id at 0, and
                                // the next check treats that the same as having no right.
                                if (lCollection != null && lCollection.Folder != null)
                                {
                                    lProjectId = lCollection.Folder.ProjectID;
                                }
                                // If there is no project or the user lacks the IsEnabled right on
                                // the collection, the collection's rows are dropped, except rows
                                // for watched employees. Rows with no EmployeeProjectDataID are
                                // also kept. For example, collection 7 without the right loses a
                                // row whose employee id is not in the watched set, and keeps a row
                                // whose id is in it.
                                if (lProjectId == 0 || !RightsManager.GetCurrentUserRight(aEnvironment, lReportCollectionId, EntityForRights.ReportCollection, UserProjectRight.IsEnabled, lProjectId, null, LicenceRights.None, false, true, null))
                                {
                                    // The predicate builds the set of involved ids in this
                                    // collection that fall outside the watched employees, and
                                    // removes every row whose InvolvedEntityID is in that set.
                                    aFilter.AvailableInvolved.RemoveAll(s => aFilter.AvailableInvolved.Where(i => i.ReportItem.Report.ReportCollectionID == lReportCollectionId
                                    && i.EmployeeProjectDataID.HasValue && !aFilter.WatchedEmployeePDIdsForUserIsEntity.Contains(i.EmployeeProjectDataID.Value)).Select(i => i.InvolvedEntityID).Contains(s.InvolvedEntityID));
                                }
                            }
                            if (aFilter.AvailableInvolved.Any())
                            {
                                lTasks = new Task[ThreadingTools.AvailableThreadCount];

                                try
                                {
                                    // A lazy query over AvailableInvolved picking rows whose
                                    // report item has no parent. It is turned into chunk lists
                                    // right away, before AvailableInvolved is replaced further
                                    // down, so the chunks reflect the rights-filtered rows.
                                    IEnumerable<int> lParentIds = aFilter.AvailableInvolved.Where(s => !s.ReportItem.ParentReportItemID.HasValue).Select(s => s.InvolvedEntityID);
                                    lBagCapacity = (int)Math.Ceiling(lParentIds.Count() / (double)_chunkSize);
                                    List<List<int>> lIdParentChunks = new();
                                    if (lParentIds.Any())
                                    {
                                        for (int i = 0; i < lBagCapacity; i++)
                                        {
                                            List<int> lInsert = lParentIds.Skip(i * _chunkSize).Take(_chunkSize).ToList();
                                            lIdParentChunks.Add(lInsert);
                                        }
                                    }

                                    // The matching lazy query for rows whose report item has a
                                    // parent. Its chunks are also built before the list is
                                    // replaced, which keeps children from being lost when only
                                    // parents are stored back.
                                    IEnumerable<int> lChilldIds = aFilter.AvailableInvolved.Where(s => s.ReportItem.ParentReportItemID.HasValue).Select(s => s.InvolvedEntityID);
                                    lBagCapacity = (int)Math.Ceiling(lChilldIds.Count() / (double)_chunkSize);
                                    List<List<int>> lIdChildChunks = new();
                                    if (lChilldIds.Any())
                                    {
                                        for (int i = 0; i < lBagCapacity; i++)
                                        {
                                            List<int> lInsert = lChilldIds.Skip(i * _chunkSize).Take(_chunkSize).ToList();
                                            lIdChildChunks.Add(lInsert);
                                        }
                                    }

                                    // Receives the reloaded rows with their full related graph,
                                    // first for the parents and then, after a reset, for the
                                    // children.
                                    ConcurrentBag<InvolvedEntity> lInvolvedBag = new();
                                    int lTaskNumb1 = 0;
                                    foreach (List<int> lIdChunk in lIdParentChunks)
                                    {
                                        lTasks[lTaskNumb1] = Task.Run(() =>
                                        {
                                            // Each worker reloads its chunk's rows in its own
                                            // context with a wide Include graph and preloads their
                                            // functions and attribute values.
                                            LoadInvolvedParentsAndChilds(aEnvironment, lIdChunk, lInvolvedBag, aPortalDbConnection, aPortalGetEntities);
                                        });
                                        if (lTasks != null && lTasks.Any(s => s != null) && lTaskNumb1 >= lTasks.Length - 1)
                                        {
                                            await AwaitTasks(aPortalGetEntities, lTasks);
                                            lTaskNumb1 = 0;
                                        }
                                        else
                                        {
                                            lTaskNumb1++;
                                        }
                                    }
                                    await AwaitTasks(aPortalGetEntities, lTasks);
                                    // AvailableInvolved now holds only the reloaded parent rows.
                                    // The children are appended once their own batch finishes, so
                                    // the final list has parents first and children after them.
                                    aFilter.AvailableInvolved = lInvolvedBag.ToList();
                                    // A new bag, so the child batch does not add the parent rows a
                                    // second time.
                                    lInvolvedBag = new ConcurrentBag<InvolvedEntity>();
                                    lTaskNumb1 = 0;

                                    foreach (List<int> lIdChunk in lIdChildChunks)
                                    {
                                        lTasks[lTaskNumb1] = Task.Run(() =>
                                        {
                                            LoadInvolvedParentsAndChilds(aEnvironment, lIdChunk, lInvolvedBag, aPortalDbConnection, aPortalGetEntities);
                                        });
                                        if (lTasks != null && lTasks.Any(s => s != null) && lTaskNumb1 >= lTasks.Length - 1)
                                        {
                                            await AwaitTasks(aPortalGetEntities, lTasks);
                                            lTaskNumb1 = 0;
                                        }
                                        else
                                        {
                                            lTaskNumb1++;
                                        }
                                    }
                                    await AwaitTasks(aPortalGetEntities, lTasks);
                                    aFilter.AvailableInvolved.AddRange(lInvolvedBag);
                                }
                                catch
                                {
                                    aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(CreateTaskItemDataSourceByFilter), "Error while Loading Involved Parent And Childs Async.", null);
                                    throw;
                                }
                                finally
                                {
                                    #region Cleanup
                                    if (lTasks != null)
                                    {
                                        if (lTasks.Any(s => s != null))
                                        {
                                            foreach (Task item in lTasks.Where(s => s != null && s.IsCompleted))
                                            {
                                                item.Dispose();
                                            }
                                        }
                                    }
                                    #endregion Cleanup
                                }

                                // Every task built from an involved row gets this status. It is
                                // looked up by name, so the name must exist when such rows are
                                // processed.
                                TaskItemStatus lStatus = aResources.Status.FirstOrDefault(s => s.Name == "FromInvolvedDue");
                                // Filled only on a SQL Server connection, by running the
                                // historic-text query once for the whole phase. On other
                                // connections the table stays empty, and each worker instead
                                // queries historic text for its own report item.
                                System.Data.DataTable lHistoricTextDataTable = new();
                                if (aContext.Database.Connection is SqlConnection)
                                {
                                    SqlCommand lCommand = new SqlCommand(_historicTextCommand, (SqlConnection)aContext.Database.Connection);
                                    if (lCommand.Connection.State != System.Data.ConnectionState.Open)
                                    {
                                        // The query runs on the context's own connection, so it is
                                        // opened here when the context has not opened it yet.
                                        lCommand.Connection.Open();
                                    }
                                    lHistoricTextDataTable.Load(lCommand.ExecuteReader());
                                }

                                if (aSetWaitFormTitle != null)
                                {
                                    // Starts the task-building step with the number of available
                                    // involved rows plus one as its count.
                                    _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingItems, aFilter.AvailableInvolved.Count + 1);
                                }
                                lTasks = new Task[ThreadingTools.AvailableThreadCount];
                                try
                                {
                                    int j = 0;
                                    // Only rows with loaded EmployeeProjectData become tasks; the
                                    // worker reads the project from that data.
                                    foreach (InvolvedEntity lInvolved in aFilter.AvailableInvolved.Where(s => s.EmployeeProjectData != null))
                                    {
                                        if (aSetWaitFormTitle != null)
                                        {
                                            _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingItems, null);
                                        }
                                        System.Data.DataTable lHistoricTextDataTableCopy = null;
                                        // A worker receives a copy of the whole historic table
                                        // only when the table has a row for its report item;
                                        // otherwise it receives null and gets no historic text on
                                        // the SQL Server path. Each worker disposes its copy when
                                        // it finishes, which is why the shared table is never
                                        // handed to a worker.
                                        if (lHistoricTextDataTable != null && lInvolved != null && lHistoricTextDataTable.Select().Any(s => (int?)s["ReportItemID"] == lInvolved.ReportItemID))
                                        {
                                            lHistoricTextDataTableCopy = lHistoricTextDataTable.Copy();
                                        }
                                        lTasks[j] = Task.Run(() =>
                                        {
                                            // The worker builds one task per involved row, with
                                            // dates, priority, description and reminder flags, and
                                            // adds it to the shared result bag.
                                            LoadTaskByInvolvedData(aEnvironment, aFilter, aResources, aReminderSet, lTaskList, lPriorityNormal, lPriorityHigh, lPriorityImmediate, lStatus, lHistoricTextDataTableCopy, lInvolved, aPortalDbConnection, aPortalGetEntities);
                                        });
                                        if (lTasks != null && lTasks.Any(s => s != null) && j >= lTasks.Length - 1)
                                        {
                                            await AwaitTasks(aPortalGetEntities, lTasks);
                                            j = 0;
                                        }
                                        else
                                        {
                                            j++;
                                        }
                                    }
                                    await AwaitTasks(aPortalGetEntities, lTasks);
                                }
                                catch (Exception)
                                {
                                    aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(CreateTaskItemDataSourceByFilter), "Error while Loading TaskByInvolvedData Async.", null);
                                    throw;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no involved ids in the filter, the list is reset to empty so later
                        // readers never see rows from an earlier run.
                        aFilter.AvailableInvolved = new List<InvolvedEntity>();
                    }
                    // AttributesAndOptionsIds pairs each attribute id with the option ids that
                    // should produce a task.
                    if (aFilter.AttributesAndOptionsIds != null)
                    {
                        if (aFilter.AttributesAndOptionsIds.Any())
                        {
                            // Every task built from an attribute gets this status. It is looked up
                            // by name, so the name must exist in the resources.
                            TaskItemStatus lStatus = aResources.Status.FirstOrDefault(s => s.Name == "FromAttributeTask");
                            if (aSetWaitFormTitle != null)
                            {
                                _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingAttributes, aFilter.AttributesAndOptionsIds.Count() + 1);
                            }
                            List<ReportItemAttributeValue> lValues = new();
                            lTasks = new Task[ThreadingTools.AvailableThreadCount];
                            try
                            {
                                // Chunks the attribute and option pairs with the same
                                // 1000-per-chunk rule, so one worker handles up to 1000
                                // attributes.
                                lBagCapacity = (int)Math.Ceiling(aFilter.AttributesAndOptionsIds.Count() / (double)_chunkSize);
                                List<List<KeyValuePair<int, List<int>>>> lIdChunks = new();
                                if (aFilter.AttributesAndOptionsIds.Any())
                                {
                                    for (int i = 0; i < lBagCapacity; i++)
                                    {
                                        List<KeyValuePair<int, List<int>>> lInsert = aFilter.AttributesAndOptionsIds.Skip(i * _chunkSize).Take(_chunkSize).ToList();
                                        lIdChunks.Add(lInsert);
                                    }
                                }
                                ConcurrentBag<ReportItemAttributeValue> lAttributeValuedBag = new();
                                int lTaskNumb1 = 0;
                                foreach (List<KeyValuePair<int, List<int>>> lIdChunk in lIdChunks)
                                {
                                    if (aSetWaitFormTitle != null)
                                    {
                                        _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingAttributes, null);
                                    }
                                    lTasks[lTaskNumb1] = Task.Run(() =>
                                    {
                                        // Each worker adds every attribute value whose option is
                                        // in the listed options for its attribute.
                                        LoadViableAttributeValues(aEnvironment, lIdChunk, lAttributeValuedBag, aPortalDbConnection, aPortalGetEntities);
                                    });
                                    if (lTasks != null && lTasks.Any(s => s != null) && lTaskNumb1 >= lTasks.Length - 1)
                                    {
                                        await AwaitTasks(aPortalGetEntities, lTasks);
                                        lTaskNumb1 = 0;
                                    }
                                    else
                                    {
                                        lTaskNumb1++;
                                    }
                                }
                                await AwaitTasks(aPortalGetEntities, lTasks);
                                // Materialized once; the same list is then passed to every
                                // attribute-task worker for value matching.
                                lValues = lAttributeValuedBag.ToList();
                            }
                            catch
                            {
                                aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(CreateTaskItemDataSourceByFilter), "Error while getting viable AttributeValues Async.", null);
                                throw;
                            }
                            finally
                            {
                                #region Cleanup
                                if (lTasks != null)
                                {
                                    if (lTasks.Any(s => s != null))
                                    {
                                        foreach (Task item in lTasks.Where(s => s != null && s.IsCompleted))
                                        {
                                            item.Dispose();
                                        }
                                    }
                                }
                                #endregion Cleanup
                            }

                            // With no matching attribute values, no attribute tasks are created
                            // and this phase ends.
                            if (lValues.Any())
                            {
                                lTasks = new Task[ThreadingTools.AvailableThreadCount];
                                try
                                {
                                    // May contain the same report item id more than once when an
                                    // item has several matching values. The query below still
                                    // returns each report item once.
                                    List<int> lReportItemIds = lValues.Select(v => v.ReportItemID).ToList();
                                    List<ReportItem> lReportItems = new List<ReportItem>();
                                    // Runs on the caller's context. It keeps report items whose
                                    // report's meeting date, or its creation date when there is no
                                    // meeting date, is on or after the cut-off. These items only
                                    // decide which ids to dispatch; each worker loads its own
                                    // copy.
                                    lReportItems = aContext.ReportItems.Include(s => s.ReportItemAttributeValues).Where(s => lReportItemIds.Contains(s.ReportItemID)
                                    && ((s.Report.MeetingDate.HasValue && s.Report.MeetingDate >= lEarliestDate) || (!s.Report.MeetingDate.HasValue && s.Report.CreationDate >= lEarliestDate))).ToList();
                                    if (aSetWaitFormTitle != null)
                                    {
                                        _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingItemsForAttributes, lReportItemIds.Count() + 1);
                                    }
                                    int lTaskNumb1 = 0;
                                    foreach(ReportItem lReportItem in lReportItems)
                                    {
                                        if (aSetWaitFormTitle != null)
                                        {
                                            _ = aSetWaitFormTitle(WaitFormCockpitSteps.LoadingItemsForAttributes, null);
                                        }

                                        lTasks[lTaskNumb1] = Task.Run(() =>
                                        {
                                            // Each worker receives only the report item id and
                                            // reloads the item in its own context. lReportItem is
                                            // a foreach variable, so each closure captures its own
                                            // item.
                                            LoadTasksByAttributeValues(aEnvironment, aFilter, aResources, lPriorityNormal, lStatus, lEarliestDate, aReminderSet, lValues, lReportItem.ReportItemID, lTaskList, aPortalDbConnection, aPortalGetEntities);
                                        });
                                        if (lTasks != null && lTasks.Any(s => s != null) && lTaskNumb1 >= lTasks.Length - 1)
                                        {
                                            await AwaitTasks(aPortalGetEntities, lTasks);
                                            lTaskNumb1 = 0;
                                        }
                                        else
                                        {
                                            lTaskNumb1++;
                                        }
                                    }
                                    await AwaitTasks(aPortalGetEntities, lTasks);
                                }
                                catch (Exception)
                                {
                                    aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(CreateTaskItemDataSourceByFilter), "Error while Tasks by AttributeValues Async.", null);
                                    throw;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(CreateTaskItemDataSourceByFilter), "Error while getting TaskItem Datasource.", null);
                throw;
            }
            // Duplicates can arise when a task matches chunks from more than one phase, or more
            // than one chunk within a phase; TaskItemEqualityComparer collapses them. The order of
            // the result follows the bag's enumeration, which ConcurrentBag does not guarantee.
            return lTaskList.Distinct(new TaskItem.TaskItemEqualityComparer()).ToList();
        }

        /// <summary>
        /// Waits for every non-null slot. Without a portal context factory it awaits asynchronously
        /// with WhenAll, and awaiting rethrows the first worker exception. With a factory it blocks
        /// the calling thread with WaitAll, which throws an AggregateException. An array that is
        /// null or has only empty slots returns at once.
        /// </summary>
        private static async Task AwaitTasks(Func<SqlConnectionStringBuilder, Entities> aPortalGetEntities, Task[] lTasks)
        {
            if (lTasks != null)
            {
                if (lTasks.Any(s => s != null))
                {
                    if (aPortalGetEntities == null)
                    {
                        await Task.WhenAll(lTasks.Where(s => s != null));
                    }
                    else
                    {
                        Task.WaitAll(Array.FindAll(lTasks, s => s != null));
                    }
                }
            }
        }

        /// <summary>
        /// For each attribute and option-list pair in the chunk, it loads every value of that
        /// attribute that has an option id, with the attribute included, and keeps those whose
        /// option is in the list. For the pair (5, [2, 3]) it keeps the values of attribute 5 whose
        /// option is 2 or 3; an empty option list keeps nothing. A null or empty chunk does
        /// nothing.
        /// </summary>
        private static void LoadViableAttributeValues(CurrentUserEnvironment aEnvironment, List<KeyValuePair<int, List<int>>> aOptionsChunk, ConcurrentBag<ReportItemAttributeValue> aAttributeValueBag, SqlConnectionStringBuilder aPortalDbConnection, Func<SqlConnectionStringBuilder, Entities> aPortalGetEntities)
        {
            if (aOptionsChunk != null && aOptionsChunk.Any())
            {
                try
                {
                    // Opens the default context, or asks the portal factory for one built from the
                    // given connection. The using block disposes it when the chunk is done.
                    using (Entities lContext = aPortalGetEntities == null ? CurrentState.GetDefaultEntities(false) : aPortalGetEntities(aPortalDbConnection))
                    {
                        foreach (KeyValuePair<int, List<int>> lAttributeAndOptions in aOptionsChunk)
                        {
                            List<ReportItemAttributeValue> lControlValues = new List<ReportItemAttributeValue>();
                            // One query per attribute in the chunk. Values with no option id are
                            // filtered out in the database, which makes the Value access on the
                            // option id below safe.
                            foreach (ReportItemAttributeValue lValue in lContext.ReportItemAttributeValues.Include(s => s.Attribute).Where(s => s.AttributeID == lAttributeAndOptions.Key && s.AttributeOptionID.HasValue).ToList())
                            {
                                if (lValue.AttributeID == lAttributeAndOptions.Key)
                                {
                                    if (lAttributeAndOptions.Value.Contains(lValue.AttributeOptionID.Value))
                                    {
                                        aAttributeValueBag.Add(lValue);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(LoadViableAttributeValues), "Error loading viable AttributeValues.", ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Builds one all-day task for a report item. It loads the item in full, refreshes its
        /// attribute values, and dates the task at the report's meeting date, or its creation date
        /// when there is none. A task is added only when one of the item's values matches a value
        /// in the matching list and the filter can resolve a display name for them; otherwise
        /// nothing is added.
        /// </summary>
        private static void LoadTasksByAttributeValues(CurrentUserEnvironment aEnvironment, TaskSchedulerFilter aFilter, TaskItemResources aResources, TaskItemPriority aPriorityNormal, TaskItemStatus aStatus,
            DateTime aEarliestDate, SchedulerReminderSet aReminderSet, List<ReportItemAttributeValue> aValues, int aReportItemId, ConcurrentBag<TaskItem> aTaskList, SqlConnectionStringBuilder aPortalDbConnection, Func<SqlConnectionStringBuilder, Entities> aPortalGetEntities)
        {
            try
            {
                using (Entities lContext = aPortalGetEntities == null ? CurrentState.GetDefaultEntities(false) : aPortalGetEntities(aPortalDbConnection))
                {
                    ReportItem lReportItem = null;
                    // The item is loaded through this context so that the explicit loads that
                    // follow can reach its attribute values and status.
                    _ = XControllerDataLoad.LoadReportItemCodeComplete(aEnvironment, aReportItemId, lContext, true, out lReportItem);
                    lContext.Entry(lReportItem).Collection(c => c.ReportItemAttributeValues).Load();
                    lContext.Entry(lReportItem).Reference(c => c.ItemStatus).Load();

                    if (lReportItem.ReportItemAttributeValues.Any())
                    {
                        // Enumerable.Reverse buffers the collection before yielding, so reloading
                        // entries inside the loop does not change the sequence being enumerated.
                        foreach (ReportItemAttributeValue lAttribute in lReportItem.ReportItemAttributeValues.Reverse())
                        {
                            lContext.Entry(lAttribute).Reload();
                            // The reloaded value is used only when it is not deleted and already
                            // has its attribute; its attribute and that attribute's options are
                            // then loaded.
                            if (lAttribute != null && !lAttribute.IsDeleted && lAttribute.Attribute != null)
                            {
                                lContext.Entry(lAttribute).Reference(c => c.Attribute).Load();
                                if (lAttribute.Attribute != null)
                                {
                                    lContext.Entry(lAttribute.Attribute).Collection(c => c.AttributeOptions).Load();
                                }
                            }
                        }
                    }
                    TaskItem lTaskItem = new TaskItem();
                    lTaskItem.ReportItems.Add(lReportItem);
                    lTaskItem.AdditionalMappingEntity = lReportItem;
                    lTaskItem.AdditionalMappingID = lReportItem.ReportItemID;
                    lTaskItem.AdditionalMappingType = TaskItemEntityType.Attribute;
                    if (lReportItem.Report.MeetingDate.HasValue)
                    {
                        lTaskItem.StartDateTime = lReportItem.Report.MeetingDate.Value;
                    }
                    else
                    {
                        lTaskItem.StartDateTime = lReportItem.Report.CreationDate;
                    }

                    // Start and end are the same instant and the task is all-day, so it occupies
                    // one day in the scheduler.
                    lTaskItem.EndDateTime = lTaskItem.StartDateTime;
                    lTaskItem.IsAllDay = true;
                    // Loads the most recent historic content for the item into its dictionary when
                    // its own content is empty.
                    CheckContentAndLoadLastHistoricText(aEnvironment, lReportItem, lContext);
                    // Matches on the string Value of the values, not on value or option ids, so a
                    // value equal to any value in the matching list counts.
                    if (lReportItem.ReportItemAttributeValues.Any(s => aValues.Select(v => v.Value).Contains(s.Value)))
                    {
                        List<string> lRepItavIds = lReportItem.ReportItemAttributeValues.Where(s => aValues.Select(v => v.Value).Contains(s.Value)).Select(s => s.Value).ToList();
                        string lName = aFilter.GetNameOfAttributeAndOptionId(lContext, lRepItavIds);
                        if(lName != null)
                        {
                            lTaskItem.Subject = string.Format("{0}", lName);
                            int lCount = 100;
                            bool lHasDots = true;
                            // Preview length: content under 100 characters is shown whole without
                            // dots. Longer content is cut to 100 characters with "...", and
                            // content of exactly 100 characters also gets "...". Null content
                            // gives an empty preview followed by "...".
                            if (lReportItem.ReportItemContentText != null && lReportItem.ReportItemContentText.Length < 100)
                            {
                                lCount = lReportItem.ReportItemContentText.Length;
                                lHasDots = false;
                            }
                            // The description has the item's short text, the attribute name, a
                            // blank line, then the content preview.
                            lTaskItem.Description = string.Format("{0}\n{1}\n\n{2}{3}", lReportItem.ReportItemShort, lName, lReportItem.ReportItemContentText != null ? lReportItem.ReportItemContentText.Substring(0, lCount) : string.Empty, lHasDots ? "..." : string.Empty);
                            lTaskItem.TaskItemType = aResources.TypeAttribute;
                            lTaskItem.TaskItemTypeID = aResources.TypeAttribute.TaskItemTypeID;
                            lTaskItem.TaskItemStatus = aStatus;
                            lTaskItem.TaskItemStatusID = aStatus.TaskItemStatusID;
                            lTaskItem.ProjectID = lReportItem.Report.ReportCollection.Folder.ProjectID;
                            lTaskItem.BindingProject = lReportItem.Report.ReportCollection.Folder.Project;
                            lTaskItem.TaskItemPriorityID = aPriorityNormal.TaskItemPriorityID;
                            if (aReminderSet != null)
                            {
                                // For attribute tasks the mapping id is the report item id, so
                                // both the closed-reminder set and the alert dictionary are keyed
                                // by report item.
                                if (aReminderSet.PriorityRemindersAttributesClosed.Contains(lTaskItem.AdditionalMappingID.Value))
                                {
                                    lTaskItem.ResponsibleReminderDiscarded = true;
                                }
                            }
                            if (aReminderSet != null && aReminderSet.RemindersAttributesAlert.TryGetValue(lReportItem.ReportItemID, out var _lDateTime))
                            {
                                lTaskItem.PriorityReminderAlert = _lDateTime;
                            }

                            aTaskList.Add(lTaskItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(LoadTasksByAttributeValues), "Error loading Tasks by AttributeValue.", ex);
                throw;
            }
        }
        /// <summary>
        /// Reloads the involved rows of a chunk with their report, parent, root, project, status,
        /// chapter and employee graph. It then loads further related rows into the same context so
        /// that Entity Framework attaches them to the rows already tracked. The rows are added to
        /// the bag after that, so each carries the extra data.
        /// </summary>
        private static void LoadInvolvedParentsAndChilds(CurrentUserEnvironment aEnvironment, List<int> aInvolvedIdChunks, ConcurrentBag<InvolvedEntity> aInvolvedBag, SqlConnectionStringBuilder aPortalDbConnection, Func<SqlConnectionStringBuilder, Entities> aPortalGetEntities)
        {
            if (aInvolvedIdChunks != null)
            {
                if (aInvolvedIdChunks.Any())
                {
                    try
                    {
                        using (Entities lContext = aPortalGetEntities == null ? CurrentState.GetDefaultEntities(false) : aPortalGetEntities(aPortalDbConnection))
                        {
                            // The Include paths reach into parent and root report items so that
                            // the task-building step can use them without loading them later.
                            List<InvolvedEntity> lInvolveds = lContext.InvolvedEntities.Include(s => s.ReportItem.Root.Report)
                                .Include(s => s.ReportItem.ParentReportItem.Report)
                                .Include(s => s.ReportItem.ParentReportItem.Root.Report)
                                .Include(s => s.ReportItem.Report.ReportCollection.Folder.Project)
                                .Include(s => s.ReportItem.ItemStatus)
                                .Include(s => s.ReportItem.Chapter)
                                .Include(s => s.EmployeeProjectData.CompanyProjectData)
                                .Include(s => s.EmployeeProjectData.Employee.Company)
                                .Include(s => s.EmployeeProjectData.Project).Where(s => aInvolvedIdChunks.Contains(s.InvolvedEntityID)).ToList();
                            if (lInvolveds.Any())
                            {
                                //too bad Include cant Chain to levels deap.
                                List<int> lTargetIds = lInvolveds.Where(s => s.EmployeeProjectDataID.HasValue).Select(s => s.EmployeeProjectDataID.Value).ToList();
                                // Load() runs the query only for its side effect. The functions
                                // become tracked and attach to the matching employee project data
                                // already in the context.
                                lContext.EmployeeFunctions.Include(s => s.Function).Where(s => s.EmployeeProjectDataID.HasValue && lTargetIds.Contains(s.EmployeeProjectDataID.Value)).Load();

                                lTargetIds = lInvolveds.Where(s => s.EmployeeProjectData != null && s.EmployeeProjectData.EmployeeID.HasValue).Select(s => s.EmployeeProjectData.EmployeeID.Value).ToList();
                                // The same preload keyed by employee id, so the employee-level
                                // functions also attach to the tracked employees.
                                lContext.EmployeeFunctions.Include(s => s.Function).Where(s => s.EmployeeID.HasValue && lTargetIds.Contains(s.EmployeeID.Value)).Load();

                                lTargetIds = lInvolveds.Select(s => s.ReportItemID).ToList();
                                // Preloads attribute values with their attributes and options for
                                // every report item in the chunk; these attach to the tracked
                                // report items.
                                lContext.ReportItemAttributeValues.Include(s => s.Attribute.AttributeOptions).Where(s => lTargetIds.Contains(s.ReportItemID)).Load();
                            }
                            foreach (InvolvedEntity lInv in lInvolveds)
                            {
                                aInvolvedBag.Add(lInv);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(LoadInvolvedParentsAndChilds), "Error loading Parent and Child Items for Involved.", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the chunk's involved rows that are still open and recent, with their report and
        /// chapter. Their status and report graph are needed by the rights and parent/child steps
        /// that follow.
        /// </summary>
        private static void LoadInitialInvolved(CurrentUserEnvironment aEnvironment, List<int> aInvolvedIdChunks, DateTime lEarliestDate, ConcurrentBag<InvolvedEntity> aInvolvedBag, SqlConnectionStringBuilder aPortalDbConnection, Func<SqlConnectionStringBuilder, Entities> aPortalGetEntities)
        {
            if (aInvolvedIdChunks != null)
            {
                if (aInvolvedIdChunks.Any())
                {
                    try
                    {
                        using (Entities lContext = aPortalGetEntities == null ? CurrentState.GetDefaultEntities(false) : aPortalGetEntities(aPortalDbConnection))
                        {
                            // Date rule: use the due date when set; otherwise the report's meeting
                            // date; otherwise its creation date; it must be on or after the
                            // cut-off. Report items whose status type is Canceled or Completed are
                            // excluded.
                            List<InvolvedEntity> lInvolveds = lContext.InvolvedEntities.Include(s => s.ReportItem.Report)
                                .Include(s => s.ReportItem.Chapter)
                                .Where(s => ((s.DueDateIsToBe.HasValue && s.DueDateIsToBe >= lEarliestDate) || (!s.DueDateIsToBe.HasValue && ((s.ReportItem.Report.MeetingDate.HasValue && s.ReportItem.Report.MeetingDate >= lEarliestDate) || (!s.ReportItem.Report.MeetingDate.HasValue && s.ReportItem.Report.CreationDate >= lEarliestDate))))
                                && aInvolvedIdChunks.Contains(s.InvolvedEntityID) && (s.ReportItem.ItemStatus.StatusType != ReportItemStatusType.Canceled && s.ReportItem.ItemStatus.StatusType != ReportItemStatusType.Completed)
                                ).ToList();
                            foreach (InvolvedEntity lInv in lInvolveds)
                            {
                                aInvolvedBag.Add(lInv);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(LoadInitialInvolved), "Error loading Initial Involved.", ex);
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Turns one involved row into a task. It works out the dates, reminder offset, description
        /// preview, type, status, project and a priority based on how soon the task starts,
        /// attaches historic content, sets reminder flags and adds the task to the shared bag.
        /// </summary>
        private static void LoadTaskByInvolvedData(CurrentUserEnvironment aEnvironment, TaskSchedulerFilter aFilter, TaskItemResources aResources, SchedulerReminderSet aReminderSet, ConcurrentBag<TaskItem> aTaskList,
                TaskItemPriority aPriorityNormal, TaskItemPriority aPriorityHigh, TaskItemPriority aPriorityImmediate, TaskItemStatus aStatus, System.Data.DataTable aHistoricTextDataTable, InvolvedEntity aInvolved, SqlConnectionStringBuilder aPortalDbConnection, Func<SqlConnectionStringBuilder, Entities> aPortalGetEntities)
        {
            if (aInvolved != null)
            {
                try
                {
                    using (Entities lContext = aPortalGetEntities == null ? CurrentState.GetDefaultEntities(false) : aPortalGetEntities(aPortalDbConnection))
                    {
                        ReportItem lReportItem = aInvolved.ReportItem;
                        TaskItem lTaskItem = new TaskItem();
                        lTaskItem.ReportItems.Add(lReportItem);
                        lTaskItem.AdditionalMappingEntity = aInvolved;
                        lTaskItem.AdditionalMappingID = aInvolved.InvolvedEntityID;
                        lTaskItem.AdditionalMappingType = TaskItemEntityType.Involved;
                        // Date cases. A due date only gives an all-day task on the due date. Start
                        // and due with start earlier give a timed task ending at due plus
                        // 23:59:59. A start after the due date moves the end to the start and
                        // makes the task all-day. No due date puts both ends at DateTime.MinValue,
                        // even when a start date exists.
                        if (aInvolved.DueDateIsToBe.HasValue)
                        {
                            lTaskItem.EndDateTime = aInvolved.DueDateIsToBe.Value;
                            if (aInvolved.StartDateIsToBe.HasValue)
                            {
                                lTaskItem.StartDateTime = aInvolved.StartDateIsToBe.Value;
                            }
                            else
                            {
                                lTaskItem.StartDateTime = aInvolved.DueDateIsToBe.Value;
                            }
                            if (lTaskItem.EndDateTime < lTaskItem.StartDateTime)
                            {
                                lTaskItem.EndDateTime = lTaskItem.StartDateTime;
                                lTaskItem.IsAllDay = true;
                            }
                            else
                            {
                                lTaskItem.IsAllDay = lTaskItem.StartDateTime == lTaskItem.EndDateTime;
                                // For a task starting at midnight on day 1 and due at midnight on
                                // day 3, IsAllDay is false and the end becomes day 3 at 23:59:59,
                                // so the whole due day is covered.
                                lTaskItem.EndDateTime = lTaskItem.IsAllDay ? aInvolved.DueDateIsToBe.Value : aInvolved.DueDateIsToBe.Value.Add(new TimeSpan(23, 59, 59));
                            }

                            if (lTaskItem.EndDateTime < lTaskItem.StartDateTime)
                            {
                                lTaskItem.EndDateTime = lTaskItem.StartDateTime;
                                lTaskItem.IsAllDay = true;
                            }
                        }
                        else
                        {
                            lTaskItem.StartDateTime = DateTime.MinValue;
                            lTaskItem.EndDateTime = DateTime.MinValue;
                            lTaskItem.IsAllDay = true;
                        }

                        lTaskItem.Subject = string.Format("{0}", aInvolved.ReportItem.ReportItemShort);
                        if (aInvolved.ReminderDate.HasValue)
                        {
                            if (aInvolved.StartDateIsToBe.HasValue || aInvolved.DueDateIsToBe.HasValue)
                            {
                                // The offset is the anchor minus the reminder date, where the
                                // anchor is the start date or else the due date. It is then
                                // negated. A start at 10:00 with a reminder at 09:00 gives one
                                // hour, stored as minus one hour in ticks.
                                var x = aInvolved.StartDateIsToBe.HasValue ? aInvolved.StartDateIsToBe.Value - aInvolved.ReminderDate.Value : aInvolved.DueDateIsToBe.Value - aInvolved.ReminderDate.Value;
                                lTaskItem.ReminderTimeSpanTicks = (x.Negate()).Ticks;
                            }
                        }
                        int lCount = 100;
                        bool lHasDots = true;
                        string lText = string.Empty;
                        if (aInvolved.ReportItem.ReportItemContentText != null)
                        {
                            lText = aInvolved.ReportItem.ReportItemContentText;
                            if (lText.Length < 100)
                            {
                                lHasDots = false;
                            }
                        }

                        // Min keeps Substring within range: 40 characters of content give a
                        // 40-character preview, and null content gives an empty preview.
                        lCount = Math.Min(lText.Length, lCount);
                        lTaskItem.Description = string.Format("{0}\n\n{1}{2}", aInvolved.InvolvedShortName, lText.Substring(0, lCount), lHasDots ? "..." : string.Empty);
                        lTaskItem.TaskItemType = aResources.TypeInvolved;
                        lTaskItem.TaskItemTypeID = aResources.TypeInvolved.TaskItemTypeID;
                        lTaskItem.TaskItemStatus = aStatus;
                        lTaskItem.TaskItemStatusID = aStatus.TaskItemStatusID;
                        // Requires loaded EmployeeProjectData, which the caller ensures by passing
                        // only rows that have it.
                        lTaskItem.ProjectID = aInvolved.EmployeeProjectData.ProjectID;
                        lTaskItem.BindingProject = aInvolved.EmployeeProjectData.Project;
                        // On SQL Server, historic text comes from the prepared table copy. On
                        // other connections the method queries it per report item on this worker's
                        // context.
                        if (lContext.Database.Connection is SqlConnection)
                        {
                            aInvolved.ReportItem.HistoricContentTextByReportCode = new System.Collections.Generic.Dictionary<string, string>();
                            if (aHistoricTextDataTable != null)
                            {
                                // Takes the first row for the report item. The prepared query can
                                // return more than one row for an item when several items of its
                                // family share the same top report code.
                                System.Data.DataRow d = aHistoricTextDataTable.Select().FirstOrDefault(s => (int?)s["ReportItemID"] == aInvolved.ReportItemID);
                                if (d != null)
                                {
                                    _ = aInvolved.ReportItem.HistoricContentTextByReportCode.TryAdd(d["ReportCode"].ToString(), d["ReportItemContentText"].ToString());
                                }
                            }
                        }
                        else
                        {
                            CheckContentAndLoadLastHistoricText(aEnvironment, aInvolved.ReportItem, lContext);
                        }

                        int lPriorityId = 0;
                        // Priority depends on how soon the task starts. A start up to one day
                        // ahead is immediate, and that includes past starts and the
                        // DateTime.MinValue used when there is no due date. A start up to seven
                        // days ahead is high, and anything later is normal. A start three days
                        // ahead gives high.
                        if (lTaskItem.StartDateTime <= DateTime.Now.AddDays(1))
                        {
                            lPriorityId = aPriorityImmediate.TaskItemPriorityID;
                        }
                        else if (lTaskItem.StartDateTime <= DateTime.Now.AddDays(7))
                        {
                            lPriorityId = aPriorityHigh.TaskItemPriorityID;
                        }
                        else
                        {
                            lPriorityId = aPriorityNormal.TaskItemPriorityID;
                        }
                        lTaskItem.TaskItemPriorityID = lPriorityId;
                        lTaskItem.CurrentUserIsEntity = aFilter.CheckIfUserIsEntity(aEnvironment, lTaskItem);
                        // The stored reminder set is consulted only when the involved row has no
                        // reminder date of its own; lookups use the involved entity id.
                        if (!aInvolved.ReminderDate.HasValue)
                        {
                            if (aReminderSet != null)
                            {
                                if (aReminderSet.PriorityRemindersInvolvedClosed.Contains(lTaskItem.AdditionalMappingID.Value))
                                {
                                    lTaskItem.ResponsibleReminderDiscarded = true;
                                }
                            }
                            if (aReminderSet != null && aReminderSet.RemindersInvolvedAlert.TryGetValue(aInvolved.InvolvedEntityID, out DateTime _lDateTime))
                            {
                                lTaskItem.PriorityReminderAlert = _lDateTime;
                            }
                        }
                        aTaskList.Add(lTaskItem);
                        // Disposes the copy made for this worker; the shared table was never
                        // passed in.
                        if (aHistoricTextDataTable != null)
                        {
                            aHistoricTextDataTable.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(LoadTaskByInvolvedData), "Error loading Task by Involved.", ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Fills in the related data of a stored task that cannot be included up front. Only the
        /// first involved entry of the first kind present gets its data loaded, checking employee,
        /// then company, then group. The method then reloads attribute values, refreshes reminder
        /// flags, and works out whether a review request awaits action from the current user.
        /// </summary>
        private static void LoadTaskItemData(CurrentUserEnvironment aEnvironment, TaskSchedulerFilter aFilter, SchedulerReminderSet aReminderSet,
            TaskItem aTaskItem, SqlConnectionStringBuilder aPortalDbConnection, Func<SqlConnectionStringBuilder, Entities> aPortalGetEntities)
        {
            if (aTaskItem != null)
            {
                try
                {
                    using (Entities lContext = aPortalGetEntities == null ? CurrentState.GetDefaultEntities(false) : aPortalGetEntities(aPortalDbConnection))
                    {
                        // For an employee entry it loads the employee project data with its
                        // functions, the employee's functions and the company. It then loads the
                        // Function of both the project-level and the employee-level default
                        // function.
                        if (aTaskItem.TaskItemInvolvedEntities.Any(t => t.EmployeeProjectDataID.HasValue))
                        {
                            TaskItemInvolved lInvolved = aTaskItem.TaskItemInvolvedEntities.FirstOrDefault(t => t.EmployeeProjectDataID.HasValue);
                            lInvolved.EmployeeProjectData = lContext.EmployeeProjectData.Include(s => s.EmployeeProjectDataFunctions)
                                .Include(s => s.Employee.EmployeeFunctions).Include(s => s.CompanyProjectData.Company).Where(s => s.EmployeeProjectDataID == lInvolved.EmployeeProjectDataID).FirstOrDefault();
                            EmployeeFunction lEmployeeFunction = lInvolved.EmployeeProjectData.EmployeeProjectDataFunctions.FirstOrDefault(s => s.IsDefault);
                            if (lEmployeeFunction != null)
                            {
                                lContext.Entry(lEmployeeFunction).Reference(c => c.Function).Load();
                            }
                            if (lInvolved.EmployeeProjectData.Employee != null)
                            {
                                EmployeeFunction lEmplFunction = lInvolved.EmployeeProjectData.Employee.EmployeeFunctions.FirstOrDefault(s => s.IsDefault);
                                if (lEmplFunction != null)
                                {
                                    lContext.Entry(lEmplFunction).Reference(c => c.Function).Load();
                                }
                            }
                        }
                        else if (aTaskItem.TaskItemInvolvedEntities.Any(t => t.CompanyProjectDataID.HasValue))
                        {
                            // For a company entry it loads the company project data, then the
                            // function of its project-level default, then the company and that
                            // company's default function when a company id is set.
                            TaskItemInvolved lInvolved = aTaskItem.TaskItemInvolvedEntities.FirstOrDefault(t => t.CompanyProjectDataID.HasValue);


                            lInvolved.CompanyProjectData = lContext.CompanyProjectData.Include(s => s.CompanyProjectDataFunctions).Include(s => s.Company.CompanyFunctions)
                                .Where(s => s.CompanyProjectDataID == lInvolved.CompanyProjectDataID).FirstOrDefault();

                            if (lInvolved.CompanyProjectData != null)
                            {
                                lContext.Entry(lInvolved.CompanyProjectData).Collection(c => c.CompanyProjectDataFunctions).Load();
                                CompanyFunction lCompanyProjectFunction = lInvolved.CompanyProjectData.CompanyProjectDataFunctions.FirstOrDefault(s => s.IsDefault);
                                if (lCompanyProjectFunction != null)
                                {
                                    lContext.Entry(lCompanyProjectFunction).Reference(c => c.Function).Load();
                                }
                                if (lInvolved.CompanyProjectData.CompanyID.HasValue)
                                {
                                    lContext.Entry(lInvolved.CompanyProjectData).Reference(c => c.Company).Load();
                                    lContext.Entry(lInvolved.CompanyProjectData.Company).Collection(c => c.CompanyFunctions).Load();
                                    CompanyFunction lCompanyFunction = lInvolved.CompanyProjectData.Company.CompanyFunctions.FirstOrDefault(s => s.IsDefault);
                                    if (lCompanyFunction != null)
                                    {
                                        lContext.Entry(lCompanyFunction).Reference(c => c.Function).Load();
                                    }
                                }
                            }
                        }
                        else if (aTaskItem.TaskItemInvolvedEntities.Any(t => t.EmployeeProjectDataGroupID.HasValue))
                        {
                            // A group entry gets only its group row; no functions are loaded.
                            TaskItemInvolved lInvolved = aTaskItem.TaskItemInvolvedEntities.FirstOrDefault(t => t.EmployeeProjectDataGroupID.HasValue);

                            lInvolved.EmployeeProjectDataGroup = lContext.EmployeeProjectDataGroups.Where(s => s.EmployeeProjectDataGroupID == lInvolved.EmployeeProjectDataGroupID).FirstOrDefault();
                        }
                        // Attribute values are reloaded with their attributes and options only
                        // when the task already had some. A task with none is left untouched.
                        if (aTaskItem.TaskItemAttributeValues.Any())
                        {
                            aTaskItem.TaskItemAttributeValues.Clear();
                            aTaskItem.TaskItemAttributeValues = lContext.TaskItemAttributeValues.Include(s => s.Attribute.AttributeOptions).Where(s => s.TaskItemID == aTaskItem.TaskItemID).ToList();
                        }
                        // Reset first, so the flag reflects only the current reminder set and not
                        // an earlier value on the object.
                        aTaskItem.ResponsibleReminderDiscarded = false;
                        aTaskItem.CurrentUserIsEntity = aFilter.CheckIfUserIsEntity(aEnvironment, aTaskItem);
                        if (aReminderSet != null && aReminderSet.PriorityRemindersTaskItemsClosed.Contains(aTaskItem.TaskItemID))
                        {
                            aTaskItem.ResponsibleReminderDiscarded = true;
                        }
                        if (aReminderSet != null && aReminderSet.RemindersTaskItemsAlert.TryGetValue(aTaskItem.TaskItemID, out var _lDateTime))
                        {
                            aTaskItem.PriorityReminderAlert = _lDateTime;
                        }
                        // Deleted or null requests are removed first. The first request that is
                        // not completed then decides BindingReviewRequestPending.
                        if (aTaskItem.ReviewRequestPresent)
                        {
                            List<int> lRevIds = new List<int>();
                            if (aTaskItem.TaskItemReviewRequests.Any(s => !s.IsCompleted))
                            {
                                lRevIds = aTaskItem.TaskItemReviewRequests.Where(s => !s.IsCompleted).Select(s => s.TaskItemReviewRequestID).ToList();
                            }
                            foreach (int lIdToRefresh in lRevIds)
                            {
                                TaskItemReviewRequest lReviewRequest = aTaskItem.TaskItemReviewRequests.FirstOrDefault(s => s.TaskItemReviewRequestID == lIdToRefresh);
                                lReviewRequest = lContext.TaskItemReviewRequests.FirstOrDefault(s => s.TaskItemReviewRequestID == lReviewRequest.TaskItemReviewRequestID);
                            }
                            if (aTaskItem.TaskItemReviewRequests.Any(s => s == null || s.IsDeleted))
                            {
                                aTaskItem.TaskItemReviewRequests = aTaskItem.TaskItemReviewRequests.Where(s => s != null && !s.IsDeleted).ToList();
                            }
                            TaskItemReviewRequest lReq = aTaskItem.TaskItemReviewRequests.FirstOrDefault(s => !s.IsCompleted);
                            if (lReq != null)
                            {
                                // The first tuple item gates the check. Items two and three go to
                                // the requester check, and items four and five to the reviewer
                                // check.
                                Tuple<bool, int, bool, int, bool> lIds = lReq.GetRequesterAndReviewerIdAndType();
                                if (lIds.Item1)
                                {
                                    lReq.BindingUserIsRequester = aFilter.CheckIfUserIsCentralEntityByEntityID(aEnvironment, lIds.Item2, lIds.Item3);
                                    lReq.BindingUserIsReviewer = aFilter.CheckIfUserIsEntityByEntityProjectDataID(aEnvironment, lIds.Item4, lIds.Item5);
                                    // The request is pending for this user when they are the
                                    // requester and it is confirmed, or the reviewer and it is not
                                    // yet confirmed; otherwise it is not pending.
                                    if ((lReq.BindingUserIsRequester && lReq.IsConfirmed) || (lReq.BindingUserIsReviewer && !lReq.IsConfirmed))
                                    {
                                        aTaskItem.BindingReviewRequestPending = true;
                                    }
                                    else
                                    {
                                        aTaskItem.BindingReviewRequestPending = false;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(LoadTaskItemData), "Error loading Task Data.", ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Loads stored tasks for one id chunk with priority, status, type, involved entries,
        /// review requests, attribute values, logs and project included, and adds them to the
        /// shared bag. Each query skips already-loaded ids, tasks starting before the cut-off, and
        /// the excluded status. A null or empty chunk does nothing.
        /// </summary>
        private static void HandleTaskLoadingByType(CurrentUserEnvironment aEnvironment, int aTypeInt, List<int> aIdChunk, DateTime aEarliestDate, int aCompletedStatusId, ConcurrentBag<TaskItem> aTaskList, 
            ConcurrentBag<int> aReferenceIds, SqlConnectionStringBuilder aPortalDbConnection, Func<SqlConnectionStringBuilder, Entities> aPortalGetEntities)
        {
            if (aIdChunk != null)
            {
                if (aIdChunk.Any())
                {
                    try
                    {
                        // The phase arrives as an int and is cast back here. A value that matches
                        // no loading case falls through to the default, and nothing is loaded.
                        TaskLoadType lType = (TaskLoadType)aTypeInt;

                        using (Entities lContext = aPortalGetEntities == null ? CurrentState.GetDefaultEntities(false) : aPortalGetEntities(aPortalDbConnection))
                        {
                            IEnumerable<TaskItem> lTaskItems = null;
                            switch (lType)
                            {
                                // Project phase: tasks whose ProjectID is in the chunk.
                                case TaskLoadType.Projects:
                                    lTaskItems = lContext.TaskItems
                                        .Include(s => s.TaskItemPriority)
                                        .Include(s => s.TaskItemStatus)
                                        .Include(s => s.TaskItemType)
                                        .Include(s => s.TaskItemInvolvedEntities)
                                        .Include(s => s.TaskItemReviewRequests)
                                        .Include(s => s.TaskItemAttributeValues)
                                        .Include(s => s.TaskItemLogs)
                                        .Include(s => s.Project)
                                        .Where(s => !aReferenceIds.Contains(s.TaskItemID) && s.StartDateTime >= aEarliestDate && s.TaskItemStatusID != aCompletedStatusId && aIdChunk.Contains(s.ProjectID)).ToList();
                                    break;
                                // Company phase: tasks with any involved entry whose company
                                // project data id is in the chunk. A task involving companies from
                                // two chunks can be returned twice, which the final Distinct
                                // removes.
                                case TaskLoadType.Companies:
                                    lTaskItems = lContext.TaskItems
                                        .Include(s => s.TaskItemPriority)
                                        .Include(s => s.TaskItemStatus)
                                        .Include(s => s.TaskItemType)
                                        .Include(s => s.TaskItemInvolvedEntities)
                                        .Include(s => s.TaskItemReviewRequests)
                                        .Include(s => s.TaskItemAttributeValues)
                                        .Include(s => s.TaskItemLogs)
                                        .Include(s => s.Project)
                                        .Where(s => !aReferenceIds.Contains(s.TaskItemID) && s.StartDateTime >= aEarliestDate && s.TaskItemStatusID != aCompletedStatusId && s.TaskItemInvolvedEntities.Any(t => t.CompanyProjectDataID.HasValue && aIdChunk.Contains(t.CompanyProjectDataID.Value))).ToList();
                                    break;
                                // Employee phase: tasks with any involved entry whose employee
                                // project data id is in the chunk.
                                case TaskLoadType.Employees:
                                    lTaskItems = lContext.TaskItems
                                        .Include(s => s.TaskItemPriority)
                                        .Include(s => s.TaskItemStatus)
                                        .Include(s => s.TaskItemType)
                                        .Include(s => s.TaskItemInvolvedEntities)
                                        .Include(s => s.TaskItemReviewRequests)
                                        .Include(s => s.TaskItemAttributeValues)
                                        .Include(s => s.TaskItemLogs)
                                        .Include(s => s.Project)
                                        .Where(s => !aReferenceIds.Contains(s.TaskItemID) && s.StartDateTime >= aEarliestDate && s.TaskItemStatusID != aCompletedStatusId && s.TaskItemInvolvedEntities.Any(t => t.EmployeeProjectDataID.HasValue && aIdChunk.Contains(t.EmployeeProjectDataID.Value))).ToList();
                                    break;
                                case TaskLoadType.None:
                                    break;
                                default:
                                    break;
                            }
                            // Stays null for None or an unknown type, so nothing is added.
                            if (lTaskItems != null)
                            {
                                foreach (TaskItem lTaskItem in lTaskItems)
                                {
                                    aTaskList.Add(lTaskItem);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(HandleTaskLoadingByType), "Error while Async Loading Task by Type.", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the report item's historic-content dictionary with the newest earlier content of
        /// its root family, used when the item's own content is empty or whitespace. For an item
        /// with content the dictionary is only reset, so it ends up empty. A null item does
        /// nothing.
        /// </summary>
        private static void CheckContentAndLoadLastHistoricText(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, Entities aContext)
        {
            int lRootId;
            if (aReportItem != null)
            {
                try
                {
                    // Always replaced with a new dictionary, which clears any historic text set
                    // earlier for this item.
                    aReportItem.HistoricContentTextByReportCode = new System.Collections.Generic.Dictionary<string, string>();
                    if (string.IsNullOrWhiteSpace(aReportItem.ReportItemContentText))
                    {
                        // The family key is the item's own id when it is a root or has no RootID,
                        // and its RootID otherwise.
                        lRootId = aReportItem.ReportItemID;
                        if (!aReportItem.IsRoot)
                        {
                            if (aReportItem.RootID.HasValue)
                            {
                                lRootId = aReportItem.RootID.Value;
                            }
                        }
                        // Picks one family member, the root itself or any item under it, that has
                        // changes and non-null content and belongs to a different report. It takes
                        // the one with the highest ReportCode, compared as text in the database.
                        ReportItem lHistoricItem = aContext.ReportItems.Include(s => s.Report).Where(s => (s.RootID == lRootId || s.ReportItemID == lRootId) && s.ChangesWereMade && s.ReportID != aReportItem.ReportID
                        && s.ReportItemContentText != null).OrderByDescending(s => s.Report.ReportCode).FirstOrDefault();
                        if (lHistoricItem != null)
                        {
                            // Logs at Debug level with the report item id as the message when
                            // historic content was found.
                            aEnvironment.Log(ErrorLogLevel.Debug, nameof(TaskItemStaticMethods) + "." + nameof(CheckContentAndLoadLastHistoricText), aReportItem.ReportItemID, null);
                            if (aReportItem.HistoricContentTextByReportCode.TryGetValue(lHistoricItem.Report.ReportCode, out string lValue))
                            {
                                aReportItem.HistoricContentTextByReportCode[lHistoricItem.Report.ReportCode] = lHistoricItem.ReportItemContentText;
                            }
                            else
                            {
                                // The result is keyed by the historic item's report code, so the
                                // dictionary holds at most one entry.
                                _ = aReportItem.HistoricContentTextByReportCode.TryAdd(lHistoricItem.Report.ReportCode, lHistoricItem.ReportItemContentText);
                            }

                        }
                    }
                }
                catch (Exception)
                {
                    aEnvironment.Log(ErrorLogLevel.Fatal, nameof(TaskItemStaticMethods) + "." + nameof(CheckContentAndLoadLastHistoricText), "Error loading ReportItem historic Data.", null);
                    throw;
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns one row per non-root report item with null or blank content. The row carries the
        /// item's id, the highest report code among family members with non-blank content, and that
        /// member's content text. The family key is the item's root id, or the item's own id for
        /// roots. Rows come ordered by report item id, and the column names match those read in the
        /// task-building step.
        /// </summary>
        private const string _historicTextCommand = "select ri.ReportItemID as ReportItemID, rit.ReportCode as ReportCode, rit.ReportItemContentText as ReportItemContentText from \r\n" +
            "(select Reportitemid, rootid \r\n" +
            "from reportitems \r\n" +
            "where isroot = 0 and (ReportItemContentText is NULL or RTRIM(CAST(ReportItemContentText as varchar(max))) = '')\r\n" +
            ") as ri\r\n" +
            "inner join (\r\n" +
            "select RootId, max(ReportCode) as ReportCode from (\r\n" +
            "select reportitems.rootid as RootID, ReportCode \r\n" +
            "from reportitems \r\n" +
            "left join reports \r\n" +
            "on reportitems.reportid = reports.reportid \r\n" +
            "where ReportItemContentText is not NULL and RTRIM(CAST(ReportItemContentText as varchar(max))) <> '' and reportitems.rootid is not null \r\n" +
            "union\r\n" +
            "select reportitems.reportitemid as RootID, ReportCode \r\n" +
            "from reportitems \r\n" +
            "left join reports \r\n" +
            "on reportitems.reportid = reports.reportid \r\n" +
            "where ReportItemContentText is not NULL and RTRIM(CAST(ReportItemContentText as varchar(max))) <> '' and reportitems.rootid is null \r\n" +
            ") as ri1\r\n" +
            "group by ri1.RootID\r\n" +
            ") as rih\r\n" +
            "on ri.rootid = rih.RootID\r\n" +
            "left join (\r\n" +
            "select case when reportitems.RootID is null then reportitemid else reportitems.rootid end as RootId, ReportItemContentText, ReportCode from reportitems \r\n" +
            "left join reports on reportitems.reportid = reports.reportid\r\n" +
            ") as rit\r\n" +
            "on rit.RootId = rih.RootID and rit.ReportCode = rih.ReportCode\r\n" +
            "order by ri.ReportItemID;";
    }
}
