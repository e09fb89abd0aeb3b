using Gartetix.GartetixX.Localization;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Contains static methods for loading data from the GarteTix-X database.
    /// </summary>
    public static partial class XControllerDataLoad
    {
        /// <summary>
        /// Loads all chapters of a specified collection from the database and returns them as a ICollection of Chapter.
        /// </summary>
        /// <param name="aReportCollectionId">The ReportCollectionId of the collection.</param>
        /// <param name="aIncludeNullChapter">Indicator whether the Nullchapter should be included.</param>
        /// <returns>Returns true if the operation is successful, otherwise false. Out aChapters ICollection of Chapters.</returns>
        public static bool GetChapterListByCollection(CurrentUserEnvironment aEnvironment, int aReportCollectionId, Entities aContext, bool aIncludeNullChapter, out List<Chapter> aChapters, bool aLoadAdditionalChapterInfo = true)
        {
            // The out parameter must be assigned before the try block. The catch block replaces
            // this null with an empty list.
            aChapters = null;
            bool lReturnValue = true;

            try
            {
                // Chapters with the same SortingNumber are ordered by ChapterShort.
                aChapters = aContext.Chapters.Include(s => s.ParentChapter).Include(s => s.ChildChapters).Where(s => s.ReportCollectionID == aReportCollectionId).OrderBy(s => s.SortingNumber).ThenBy(s => s.ChapterShort).ToList();
                if (aLoadAdditionalChapterInfo)
                {
                    foreach (Chapter lChapter in aChapters)
                    {
                        lChapter.GetChapterLevel(aContext, null);
                        // This runs a separate query for each loaded chapter.
                        lChapter.ItemIdsInChapter = aContext.ReportItems.Where(s => s.ChapterID == lChapter.ChapterID).Select(s => s.ReportItemID).ToList();
                    }
                }
                if(aIncludeNullChapter)
                {
                    // The placeholder is inserted at index 0 after sorting, so it always comes
                    // first. It is added after the loop, so it gets no chapter level or item ids.
                    // All four display texts use the same localized resource.
                    aChapters.Insert(0, new Chapter() { ChapterShort = ProLocalization.resMan.GetString("NoChapterDisplayText"), ChapterLong = ProLocalization.resMan.GetString("NoChapterDisplayText"), NotMappedModifiedChapterShort = ProLocalization.resMan.GetString("NoChapterDisplayText"), NotMappedModifiedChapterLong = ProLocalization.resMan.GetString("NoChapterDisplayText"), BindingIsVisible = true });
                }
            }
            catch (Exception ex)
            {
                aEnvironment.Log(Log.ErrorLogLevel.Severe, "XControllerDataLoad.GetChapterListByCollection", "Error while loading ChapterList from CollectionID: " + aReportCollectionId.ToString() + " from database.", ex);
                // On failure the out list is empty rather than null, so callers can iterate it
                // even when false is returned.
                aChapters = new List<Chapter>();
                lReturnValue = false;
            }
            return lReturnValue;
        }

        /// <summary>
        /// Loads all Tasks of a selected project from the database and returns them as a ICollection of TaskItem.
        /// </summary>
        /// <param name="aProjectId">The projectId of the currently selected project.</param>
        /// <param name="aRemoveLockedTasks">Indicator, whether locked Tasks should be removed (false=locked Tasks are not removed)</param>
        /// <returns>Returns true if the operation is successful, otherwise false. Out aTaskItemList ICollection of TaskItems.</returns>
        public static bool GetTaskListByProject(CurrentUserEnvironment aEnvironment, int aProjectId, bool aRemoveLockedTasks, Entities aContext, out List<TaskItem> aTaskItemList, bool aIncludeProject = true)
        {
            bool lReturnValue = true;
            aTaskItemList = null;

            try
            {
                // The Project navigation is loaded eagerly only when aIncludeProject is true.
                // Otherwise the task filter is the same.
                if (aIncludeProject)
                {
                    aTaskItemList = aContext.TaskItems.Include(s => s.Project).Where(s => s.ProjectID == aProjectId).ToList();
                }
                else
                {
                    aTaskItemList = aContext.TaskItems.Where(s => s.ProjectID == aProjectId).ToList();
                }

                if (aRemoveLockedTasks)
                {
                    // The filter runs on the loaded list, after the query, and keeps only tasks
                    // whose CurrentUserHasRightsByLock is true.
                    aTaskItemList.RemoveAll(s => s.CurrentUserHasRightsByLock == false);
                }
            }
            catch (Exception ex)
            {
                aEnvironment.Log(Log.ErrorLogLevel.Severe, "XControllerDataLoad.GetTaskListByProject", "Error while loading TaskList from ProjectID: " + aProjectId.ToString() + " from database.", ex);
                // Empty list rather than null on failure, together with a false return.
                aTaskItemList = new List<TaskItem>();
                lReturnValue = false;
            }
            return lReturnValue;
        }

        /// <summary>
        /// Loads all StatusValues of a specified collection from the database and returns them as a ICollection of ReportItemStatus.
        /// </summary>
        /// <param name="aReportCollectionID">The ReportCollectionId of the current collection.</param>
        /// <param name="aIncludeDisabled">Indicator wether disabled itemstatus or folder should be included.</param>
        /// <param name="aIncludeStatusId">Additional Id witch should be loaded</param>
        /// <returns>Returns true if the operation is successful, otherwise false. Out aStatusList ICollection of ReportItemStatus.</returns>
        public static bool GetItemStatusListByCollection(CurrentUserEnvironment aEnvironment, int aReportCollectionID, Entities aContext,int aIncludeStatusId ,bool aHasSubRepItems, out List<ReportItemStatus> aStatusList, bool aIncludeDisabled = false)
        {
            aStatusList = null;
            bool lReturnValue = true;

            try
            {
                // An entry is loaded if it belongs to the collection and is enabled, or is
                // disabled while aIncludeDisabled is true. The entry with ItemStatusID equal to
                // aIncludeStatusId is always loaded, whatever its collection or disabled flag.
                // This lets a status already assigned to an item still appear in the list.
                aStatusList = aContext.ReportItemStatus.Include(s => s.ReportCollection.ReportCollectionSetting).Where(s => (s.ReportCollectionID == aReportCollectionID && ((s.StatusIsDisabled == false) || (s.StatusIsDisabled == aIncludeDisabled))) || (s.ItemStatusID == aIncludeStatusId)).OrderBy(s => s.ItemStatusName).ToList();
              

                // This runs after loading, so Deferred and Resubmission entries are dropped even
                // when they match aIncludeStatusId.
                if(aHasSubRepItems)
                    aStatusList.RemoveAll(sl => sl.StatusType == ReportItemStatusType.Deferred || sl.StatusType == ReportItemStatusType.Resubmission);
            }
            catch (Exception ex)
            {
                aEnvironment.Log(Log.ErrorLogLevel.Severe, "XControllerDataLoad.GetItemStatusListByCollection", "Error while loading ItemStatusList from CollectionID: " + aReportCollectionID.ToString() + " from database.", ex);
                // Empty list rather than null on failure, together with a false return.
                aStatusList = new List<ReportItemStatus>();
                lReturnValue = false;
            }
            return lReturnValue;
        }

        /// <summary>
        /// Loads all StatusValues of a specified collection from the database and returns them as a ICollection of ReportStatus.
        /// </summary>
        /// <param name="aReportCollectionID">The ReportCollectionId of the current collection.</param>
        /// <param name="aIncludeDisabled">Indicator wether disabled itemstatus or folder should be included.</param>
        /// <param name="aIncludeStatusId">Additional Id witch should be loaded</param>
        /// <returns>Returns true if the operation is successful, otherwise false. Out aStatusList ICollection of ReportStatus.</returns>
        public static bool GetReportStatusListByCollection(CurrentUserEnvironment aEnvironment, int aReportCollectionID, Entities aContext, int aIncludeStatusId, out List<ReportStatus> aStatusList, bool aIncludeDisabled = false)
        {
            aStatusList = null;
            bool lReturnValue = true;

            try
            {
                // Same rule as for item status: enabled entries of the collection, disabled ones
                // only when aIncludeDisabled is true, plus the entry matching aIncludeStatusId
                // regardless of collection or flag. Sorted by ItemStatusName.
                aStatusList = aContext.ReportStatus.Include(s => s.ReportCollection.ReportCollectionSetting).Where(s => (s.ReportCollectionID == aReportCollectionID && ((s.StatusIsDisabled == false) || (s.StatusIsDisabled == aIncludeDisabled))) || (s.ReportStatusID == aIncludeStatusId)).OrderBy(s => s.ItemStatusName).ToList();
            }
            catch (Exception ex)
            {
                aEnvironment.Log(Log.ErrorLogLevel.Severe, "XControllerDataLoad.GetReportStatusListByCollection", "Error while loading ReportStatusList from CollectionID: " + aReportCollectionID.ToString() + " from database.", ex);
                // Empty list rather than null on failure, together with a false return.
                aStatusList = new List<ReportStatus>();
                lReturnValue = false;
            }
            return lReturnValue;
        }

        /// <summary>
        /// Loads all ReportItems for of a specified report
        /// </summary>
        /// <param name="aEnvironment">The current working environment</param>
        /// <param name="aReportId">The ID of the report to view.</param>
        /// <param name="aSorting">The defines the sorting of the report on first level items</param>
        /// <param name="aIncludeHistory">If true, the complete history is loaded. If false, history is loaded depending on ReportSetting</param>
        /// <returns>Returns the loaded ReportItems for this report</returns>
        public static List<GartetixXmodel.ReportItem> LoadReportItemsForProtocoll_Basic(CurrentUserEnvironment aEnvironment, int aReportId, ItemSortingForReport aSorting, bool aIncludeHistory, bool aIncludeImageBinaries, bool aCheckForUnreadComments, bool aIncludeAddressbook, bool aLoadLinkedRootTask, Entities aContext, bool aIncludeInvolved = true, bool aIncludeImages = true, bool aIncludeDocuments = true, bool aIncludeAttributes = true, bool aIncludeCollectionAndFolder = false, DateTime? aDateTimeConstraint = null)
        {
            DateTime lConstraintDateTime;
            List<GartetixXmodel.ReportItem> lReturnValue = new List<GartetixXmodel.ReportItem>();
            try
            {
                if(aDateTimeConstraint.HasValue)
                {
                    lConstraintDateTime = aDateTimeConstraint.Value;
                }
                else
                {
                    // Without a constraint, the lowest database date is used, so the >= comparison
                    // lets every item of the report through. With a constraint, only items
                    // modified at or after that moment are loaded.
                    lConstraintDateTime = Constants.GartetixConstant.DateTimeDbMinValue;
                }

                HashSet<GartetixXmodel.ReportItem> lReportItems = null;
                // The Folder chain of the item, its root and its parent is loaded only on request.
                // Otherwise only the Report levels are included.
                if (aIncludeCollectionAndFolder)
                {
                    // The HashSet holds each loaded entity at most once.
                    lReportItems = new HashSet<GartetixXmodel.ReportItem>(aContext.ReportItems.Include(s => s.Chapter).Include(s => s.ItemStatus).Include(s => s.Report.ReportCollection.Folder)
                                                                            .Include(s => s.Root.Report.ReportCollection.Folder)
                                                                            .Include(s => s.ParentReportItem.Report.ReportCollection.Folder)
                                                                            .Include(s => s.ParentReportItem.Root.Report.ReportCollection.Folder).Where(s => s.ReportID == aReportId && s.LastModifiedDate.CompareTo(lConstraintDateTime) >= 0));
                }
                else
                {
                    lReportItems = new HashSet<GartetixXmodel.ReportItem>(aContext.ReportItems.Include(s => s.Chapter).Include(s => s.ItemStatus).Include(s => s.Report)
                                                                        .Include(s => s.Root.Report)
                                                                        .Include(s => s.ParentReportItem.Report)
                                                                        .Include(s => s.ParentReportItem.Root.Report).Where(s => s.ReportID == aReportId && s.LastModifiedDate.CompareTo(lConstraintDateTime) >= 0));
                }
                // The empty list is passed in and replaced by the result. If this call throws, the
                // assignment does not happen and the empty list is returned.
                lReturnValue = LoadReportItemsForProtocolView(aEnvironment, aReportId, aSorting, aIncludeHistory, aIncludeImageBinaries, aCheckForUnreadComments, aIncludeAddressbook, aLoadLinkedRootTask, aContext, aIncludeInvolved, aIncludeImages, aIncludeDocuments, aIncludeAttributes, lReturnValue, lReportItems);
            }
            catch (Exception ex)
            {
                // No status flag is returned. On failure the caller receives the initial empty
                // list, the same as when no items match.
                aEnvironment.Log(Log.ErrorLogLevel.Severe, "XControllerDataLoad.LoadReportItemsForProtocoll_Basic", "Error while fetching ReportItems.", ex);
            }
            
            return lReturnValue;
        }

        /// <summary>
        /// Loads all the given reportitems
        /// </summary>
        /// <param name="aEnvironment">The current working environment</param>
        /// <param name="aReportItemIds">The IDs of the reportitems to load.</param>
        /// <param name="aReportId">The ID of the report to view.</param>
        /// <param name="aSorting">The defines the sorting of the report on first level items</param>
        /// <param name="aIncludeHistory">If true, the complete history is loaded. If false, history is loaded depending on ReportSetting</param>
        /// <returns>Returns the loaded ReportItems for this report</returns>
        public static List<GartetixXmodel.ReportItem> LoadReportItemsForProtocoll_Basic(CurrentUserEnvironment aEnvironment, List<int> aReportItemIds, int aReportId, ItemSortingForReport aSorting, bool aIncludeHistory, bool aIncludeImageBinaries, bool aCheckForUnreadComments, bool aIncludeAddressbook, bool aLoadLinkedRootTask, Entities aContext, bool aIncludeInvolved = true, bool aIncludeImages = true, bool aIncludeDocuments = true, bool aIncludeAttributes = true)
        {
            List<GartetixXmodel.ReportItem> lReturnValue = new List<GartetixXmodel.ReportItem>();
            try
            {
                // Items are selected only by id, with no date constraint and no Folder includes.
                // aReportId is only passed on and does not filter here. An empty id list yields no
                // items.
                HashSet<GartetixXmodel.ReportItem> lReportItems = new HashSet<GartetixXmodel.ReportItem>(aContext.ReportItems.Include(s => s.Chapter).Include(s => s.ItemStatus).Include(s => s.Report)
                                                                       .Include(s => s.Root.Report)
                                                                       .Include(s => s.ParentReportItem.Report)
                                                                       .Include(s => s.ParentReportItem.Root.Report).Where(s => aReportItemIds.Contains(s.ReportItemID)));
                lReturnValue = LoadReportItemsForProtocolView(aEnvironment, aReportId, aSorting, aIncludeHistory, aIncludeImageBinaries, aCheckForUnreadComments, aIncludeAddressbook, aLoadLinkedRootTask, aContext, aIncludeInvolved, aIncludeImages, aIncludeDocuments, aIncludeAttributes, lReturnValue, lReportItems);
            }
            catch (Exception ex)
            {
                aEnvironment.Log(Log.ErrorLogLevel.Severe, "XControllerDataLoad.LoadReportItemsForProtocoll_Basic", "Error while fetching ReportItems.", ex);
            }
            return lReturnValue;
        }
    }
}
